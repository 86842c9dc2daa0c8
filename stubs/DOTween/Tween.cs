// Stand-in for DOTween (DG.Tweening): Tween, Tweener, Ease and the settings chained on a tween. The tweens run
// each frame on TweenRunner with real easing curves, delays and callbacks.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    // The setter gives back the value it set, so that the game's `x => (v = x)` (a parenthesised assignment) converts.
    public delegate T DOSetter<T>(T value);

    public enum Ease { Linear, InOutSine, OutQuad, InCubic, OutCubic, InQuart, OutQuart, InBack, OutBack }

    public class Tween
    {
        internal float duration, delay, position;
        internal Ease ease = Ease.OutQuad;
        internal bool ignoreTimeScale, started, active = true, playing = true;
        internal object target;
        internal TweenCallback onStart, onUpdate, onComplete;

        internal Tween(float duration) { this.duration = duration; TweenRunner.Add(this); }

        public void Kill() { active = false; }

        /// <summary>Takes the start value when the tween starts (after its delay).</summary>
        internal virtual void Startup() { }
        internal virtual void Apply(float eased) { }

        /// <summary>Advances by dt; false once the tween is over.</summary>
        internal bool Step(float dt)
        {
            if (target is UnityEngine.Object o && o == null) active = false;
            if (!active) return false;
            if (!playing) return true;
            if (delay > 0f) { delay -= dt; if (delay > 0f) return true; dt = -delay; delay = 0f; }
            if (!started) { started = true; Startup(); onStart?.Invoke(); if (!active) return false; }
            position = Mathf.Min(position + dt, duration);
            bool done = position >= duration;
            Apply(Evaluate(ease, done ? 1f : position / duration));
            onUpdate?.Invoke();
            if (done && active) { active = false; onComplete?.Invoke(); }
            return active;
        }

        /// <summary>The easing curves (t from 0 to 1).</summary>
        public static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: t -= 1f; return 1f - t * t * t * t;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                default: return -t * (t - 2f); // OutQuad, the default ease
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration) { }
    }

    /// <summary>A tween of one value from its start to an end value, through a getter and a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T end;
        T start;

        internal ValueTweener(Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp) : base(duration)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.lerp = lerp;
        }

        internal override void Startup() { start = getter(); }
        internal override void Apply(float eased) { setter(lerp(start, end, eased)); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
