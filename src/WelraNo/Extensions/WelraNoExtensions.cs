using System;
using System.Globalization;
using UnityEngine;

namespace WelraNo.Extensions
{
    /// <summary>
    /// Conversions and lookups the game calls on colours, volumes, enums, characters, objects and
    /// rect sizes.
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

        public static Color A(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }

        public static T GetInterfaceComponent<T>(this GameObject go) where T : class
        {
            return go.GetComponent<T>();
        }

        /// <summary>
        /// Looks on the object, then in its children, then in its parents.
        /// </summary>
        public static T GetComponentUltimate<T>(this GameObject go) where T : class
        {
            return go.GetComponent<T>() ?? go.GetComponentInChildren<T>() ?? go.GetComponentInParent<T>();
        }

        public static Vector2 GetSize(this RectTransform rt)
        {
            return rt.rect.size;
        }

        public static void SetSize(this RectTransform rt, Vector2 size)
        {
            rt.sizeDelta = size;
        }
    }
}
