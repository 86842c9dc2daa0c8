// Stand-in for DOTween's TweenExtensions.Pause and Play: a paused tween holds where it is until it is played again; both
// take a null tween, as DOTween does.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
    }
}
