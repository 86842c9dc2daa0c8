using UnityEngine;

namespace WelraNo.Extensions
{
    /// <summary>
    /// Positions in screen pixels of the main (orthographic) camera. In world space x and y are the
    /// screen point; in self space they are the local position in pixels. z stays in world units.
    /// </summary>
    public static class TransformExtensions
    {
        static float PixelsPerUnit()
        {
            return Screen.height / (2f * Camera.main.orthographicSize);
        }

        public static Vector3 GetPixelPosition(this Transform transform, Space space)
        {
            if (space == Space.Self) return new Vector3(transform.localPosition.x * PixelsPerUnit(), transform.localPosition.y * PixelsPerUnit(), transform.localPosition.z);

            Vector3 p = Camera.main.WorldToScreenPoint(transform.position);
            return new Vector3(p.x, p.y, transform.position.z);
        }

        public static void SetPixelPosition(this Transform transform, Vector2 pixelPosition, float z, Space space)
        {
            if (space == Space.Self)
            {
                transform.localPosition = new Vector3(pixelPosition.x / PixelsPerUnit(), pixelPosition.y / PixelsPerUnit(), z);
                return;
            }

            Camera cam = Camera.main;
            Vector3 p = cam.ScreenToWorldPoint(new Vector3(pixelPosition.x, pixelPosition.y, z - cam.transform.position.z));
            transform.position = new Vector3(p.x, p.y, z);
        }

        /// <summary>
        /// Puts the object on the nearest whole screen pixel.
        /// </summary>
        public static void CorrectPixelPosition(this Transform transform)
        {
            Vector3 p = transform.GetPixelPosition(Space.World);
            transform.SetPixelPosition(new Vector2(Mathf.Round(p.x), Mathf.Round(p.y)), p.z, Space.World);
        }
    }
}
