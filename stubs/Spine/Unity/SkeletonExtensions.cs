// Stand-in for spine-unity's SkeletonExtensions: a slot's colour as an engine Color.
using UnityEngine;

namespace Spine.Unity
{
    public static class SkeletonExtensions
    {
        public static Color GetColor(this Slot s) { return new Color(s.R, s.G, s.B, s.A); }

        public static void SetColor(this Slot slot, Color color)
        {
            slot.R = color.r; slot.G = color.g; slot.B = color.b; slot.A = color.a;
        }
    }
}
