// Stand-in for the engine's Camera and Ray. A camera looks along its transform's forward (+z local) and maps
// world to screen with a plain projection: orthographic (orthographicSize is half the view height) or perspective
// (fieldOfView is the vertical angle) onto the Screen's pixels.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var c in allCameras) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) list.Add(c);
                return list.ToArray();
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // Half the view's height in world units at depth z in front of the camera.
        private float HalfHeight(float z)
        {
            return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float h = HalfHeight(local.z);
            return new Vector3(
                Screen.width * 0.5f * (1f + local.x / (h * aspect)),
                Screen.height * 0.5f * (1f + local.y / h),
                local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            return transform.TransformPoint(new Vector3(
                (position.x / (Screen.width * 0.5f) - 1f) * h * aspect,
                (position.y / (Screen.height * 0.5f) - 1f) * h,
                position.z));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, orthographic ? 0f : 1f));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 2f));
            return new Ray(orthographic ? near : transform.position, far - near);
        }
    }
}
