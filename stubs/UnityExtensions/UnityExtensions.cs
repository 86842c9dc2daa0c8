// Stand-in for the UnityExtensions easing helpers: ease types with their curves, and coroutines that ease a
// transform's scale or position from its current value to a target over time.
using System;
using System.Collections;
using UnityEngine;

public static class UnityExtensions
{
    public enum EaseType { easeInOutSine, easeInBack, easeOutBack }

    public enum LoopType { None }

    public delegate float EasingFunction(float t);

    public static EasingFunction GetEasingFunction(EaseType type)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case EaseType.easeInBack: return t => t * t * ((s + 1f) * t - s);
            case EaseType.easeOutBack: return t => { t -= 1f; return t * t * ((s + 1f) * t + s) + 1f; };
            default: return t => -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
        }
    }

    /// <summary>Eases localScale to 'to'; onUpdate runs each frame, onComplete at the end. The tags only name the run.</summary>
    public static IEnumerator EaseScale(Transform transform, float duration, float delay, Vector3 to, EasingFunction ease,
        Action onUpdate, Action onComplete, LoopType loopType, bool realTime, string id, string group)
    {
        return Run(duration, delay, realTime, () => transform.localScale, v => transform.localScale = v, to, ease, onUpdate, onComplete);
    }

    /// <summary>Eases the position (local for Space.Self, world otherwise) to 'to'.</summary>
    public static IEnumerator EasePosition(Transform transform, float duration, float delay, Vector3 to, Space space, EasingFunction ease,
        Action onUpdate, Action onComplete, LoopType loopType, bool realTime, string id, string group)
    {
        if (space == Space.Self)
            return Run(duration, delay, realTime, () => transform.localPosition, v => transform.localPosition = v, to, ease, onUpdate, onComplete);
        return Run(duration, delay, realTime, () => transform.position, v => transform.position = v, to, ease, onUpdate, onComplete);
    }

    static IEnumerator Run(float duration, float delay, bool realTime, Func<Vector3> get, Action<Vector3> set, Vector3 to,
        EasingFunction ease, Action onUpdate, Action onComplete)
    {
        if (delay > 0f) yield return realTime ? (object)new WaitForSecondsRealtime(delay) : new WaitForSeconds(delay);
        Vector3 from = get();
        float time = 0f;
        while (true)
        {
            float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            set(from + (to - from) * ease(t));
            onUpdate?.Invoke();
            if (t >= 1f) break;
            yield return null;
            time += realTime ? Time.unscaledDeltaTime : Time.deltaTime;
        }
        onComplete?.Invoke();
    }
}
