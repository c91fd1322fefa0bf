using UnityEngine;

/// <summary>
/// Provides global access to another <see cref="MonoBehaviour"/> singleton instance that will not be destroyed by the scene manager.
/// </summary>
public abstract class PersistentSingleton<T> : Singleton<T> where T : MonoBehaviour
{
    /// <summary>
    /// Applies the instance and makes this <see cref="GameObject"/> persistent.
    /// </summary>
    protected override void Awake()
    {
        // Must run first: a rejected duplicate has already been destroyed and is not made
        // persistent.
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }
}
