using UnityEngine;

namespace WelraNo.Extensions
{
    /// <summary>
    /// Colour helpers the fades and pulses call.
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// The same colour with another alpha.
        /// </summary>
        public static Color Alfa(this Color color, float alpha)
        {
            return color.A(alpha);
        }

        public static Color SetAlpha(this Color color, float alpha)
        {
            return color.A(alpha);
        }
    }
}
