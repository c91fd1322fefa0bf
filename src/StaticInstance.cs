using UnityEngine;

/// <summary>
/// Provides global access to another <see cref="MonoBehaviour"/> instance.
/// </summary>
public abstract class StaticInstance<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Global access the <see cref="MonoBehaviour"/>.
    /// </summary>
    public static T Instance { get; private set; }

    /// <summary>
    /// Applies the instance. Call base method first.
    /// </summary>
    protected virtual void Awake()
    {
        // The last instance to run Awake wins; this base class does not reject duplicates.
        Instance = this as T;
    }

    protected virtual void OnApplicationQuit()
    {
        // Clears the static reference so no caller reaches a destroyed object after quitting.
        Instance = null;
        Destroy(gameObject);
    }
}
