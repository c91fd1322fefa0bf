/*
 * Converts the screen mouse position to a world point on the z = 0 plane using a cached main
 * camera; the static entry returns Vector3.zero when there is no instance or no camera.
 */
using UnityEngine;

namespace Assets.Scripts.MonoBehaviours
{
    public class MousePosition2D : Singleton<MousePosition2D>
    {
        private Camera mainCamera;

        public static Vector3 GetMouseWorldPosition()
        {
            return Instance?.GetMouseWorldPosition_Instance() ?? Vector3.zero;
        }

        private Vector3 GetMouseWorldPosition_Instance()
        {
            var cam = GetMainCamera();

            if (cam == null)
            {
                Debug.LogWarning("Camera null in Mouse2D!");
                return Vector3.zero;
            }

            Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0f;
            return pos;
        }

        private Camera GetMainCamera()
        {
            // Re-fetched whenever the cache compares null, such as after the camera is destroyed.
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            return mainCamera;
        }
    }
}
