using UnityEngine;

/// <summary>
/// Provides global access to another <see cref="MonoBehaviour"/> singleton instance.
/// </summary>
public abstract class Singleton<T> : StaticInstance<T> where T : MonoBehaviour
{
    /// <summary>
    /// Validates and applies the instance.
    /// </summary>
    protected override void Awake()
    {
        // Validate
        if (Instance != null)
        {
            // A later duplicate destroys itself and returns before base.Awake, so the first
            // instance keeps Instance.
            Destroy(gameObject);
            return;
        }

        // Apply
        base.Awake();
    }
}
