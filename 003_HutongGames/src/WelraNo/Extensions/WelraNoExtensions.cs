using System;
using System.Globalization;
using UnityEngine;

namespace WelraNo.Extensions
{
    /// <summary>
    /// Conversions the game calls on colours, volumes, enums and characters.
    /// </summary>
    public static class WelraNoExtensions
    {
        /// <summary>
        /// Reads "RRGGBB", or "RRGGBBAA" when alpha is true; a leading # is allowed.
        /// </summary>
        public static Color HexToColor(this string hex, bool alpha)
        {
            hex = hex.TrimStart('#');
            Func<int, float> channel = i => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f;
            return new Color(channel(0), channel(2), channel(4), alpha ? channel(6) : 1f);
        }

        /// <summary>
        /// "RRGGBBAA" of the colour, as rich text colour tags take it.
        /// </summary>
        public static string ToHex(this Color color)
        {
            Func<float, string> channel = v => Mathf.RoundToInt(Mathf.Clamp01(v) * 255f).ToString("X2");
            return channel(color.r) + channel(color.g) + channel(color.b) + channel(color.a);
        }

        /// <summary>
        /// Linear volume 0..1 to the mixer's decibels; silence is -80 dB.
        /// </summary>
        public static float ToDecibel(this float linear)
        {
            return linear > 0.0001f ? 20f * (float)Math.Log10(linear) : -80f;
        }

        public static int ToInt(this Enum value)
        {
            return Convert.ToInt32(value);
        }

        public static string DumpCharType(this char c)
        {
            return char.GetUnicodeCategory(c).ToString();
        }
    }
}
