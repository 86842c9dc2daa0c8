using UnityEngine;

namespace WelraNo.Extensions
{
    /// <summary>
    /// Points of the camera's view the game places objects at.
    /// </summary>
    public static class CameraExtensions
    {
        /// <summary>
        /// World point of the view's edge or corner named by anchor, distance in front of the camera.
        /// </summary>
        public static Vector3 EdgePosition(this Camera camera, TextAnchor anchor, float distance)
        {
            int i = (int)anchor;
            return camera.ViewportToWorldPoint(new Vector3((i % 3) * 0.5f, 1f - (i / 3) * 0.5f, distance));
        }
    }
}
