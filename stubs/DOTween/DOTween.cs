// Stand-in for DOTween (DG.Tweening): DOTween.To, DOVirtual and the hidden object whose Update runs every live
// tween once a frame (scaled time, or unscaled where the tween ignores the time scale).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>
        /// Only float and Color values can be tweened here, while DOTween's own To also has
        /// overloads for other types, such as Vector3 and int.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(() => getter(), v => setter(v), endValue, duration, TweenRunner.Lerp);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new ValueTweener<Color>(() => getter(), v => setter(v), endValue, duration, TweenRunner.Lerp);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = new Tween(0f).SetDelay(delay).OnComplete(callback);
            t.ignoreTimeScale = ignoreTimeScale;
            return t;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new ValueTweener<float>(() => from, v => onVirtualUpdate(v), to, duration, TweenRunner.Lerp);
        }

        public static Tweener Color(UnityEngine.Color from, UnityEngine.Color to, float duration, TweenCallback<UnityEngine.Color> onVirtualUpdate)
        {
            return new ValueTweener<UnityEngine.Color>(() => from, v => onVirtualUpdate(v), to, duration, TweenRunner.Lerp);
        }
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner runner;
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (runner == null)
            {
                // The engine was reset (or this is the first tween): tweens of the old world end with it.
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
        }

        internal static void Kill(object target)
        {
            foreach (var t in tweens) if (Equals(t.target, target)) t.Kill();
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
                if (!t.Step(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)) tweens.Remove(t);
        }

        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t)); }
        internal static Color Lerp(Color a, Color b, float t) { return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t)); }
    }
}
