using UnityEngine;

namespace WelraNo.Extensions
{
    /// <summary>
    /// Vector and number helpers of the pixel tools.
    /// </summary>
    public static class VectorExtensions
    {
        /// <summary>
        /// Each axis to the nearest multiple of the grid's step on that axis.
        /// </summary>
        public static Vector2 SnapCalculate(this Vector2 value, Vector2 grid)
        {
            return new Vector2(Mathf.Round(value.x / grid.x) * grid.x, Mathf.Round(value.y / grid.y) * grid.y);
        }

        public static Vector2 ToVector2(this Vector3 value)
        {
            return new Vector2(value.x, value.y);
        }

        public static int ToInt(this float value)
        {
            return Mathf.RoundToInt(value);
        }
    }
}
