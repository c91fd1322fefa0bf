using UnityEngine;

/// <summary>
/// Extensions on <see cref="Transform"/>.
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// Instantly destroys all of the children below the given transform.
    /// </summary>
    /// <param name="transform">Transform to start at.</param>
    public static void DestroyChildren(this Transform transform)
    {
        foreach (Transform child in transform)
        {
            // Destroy is deferred to the end of the frame, so the children are still enumerable
            // and still counted during this frame.
            Object.Destroy(child.gameObject);
        }
    }
}
