// Stand-in for DOTween's TweenExtensions.Pause and Play: a paused tween holds where it is until it is played again; both
// take a null tween, as DOTween does.
using System.Runtime.CompilerServices;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        sealed class Held { public float delay; }

        static readonly ConditionalWeakTable<Tween, Held> held = new ConditionalWeakTable<Tween, Held>();

        // The runner waits out a tween's delay before it moves it, so an endless delay holds it.
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t == null || held.TryGetValue(t, out _)) return t;
            held.Add(t, new Held { delay = t.delay });
            t.delay = float.PositiveInfinity;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && held.TryGetValue(t, out var h))
            {
                t.delay = h.delay;
                held.Remove(t);
            }
            return t;
        }
    }
}
