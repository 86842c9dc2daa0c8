// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO* tweens on engine objects that the game calls.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only the few shortcuts below exist in this stub, while DOTween's ShortcutExtensions offers
    /// many others, among them DORotate and DOFade.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }

        public static Tweener DOColor(this Material target, Color endValue, int propertyID, float duration)
        {
            return DOTween.To(() => target.GetColor(propertyID), c => { target.SetColor(propertyID, c); return c; }, endValue, duration).SetTarget(target);
        }

        /// <summary>Kills every tween whose target is this component.</summary>
        public static void DOKill(this Component target) { TweenRunner.Kill(target); }

        static Tweener Vector(Object target, System.Func<Vector3> getter, System.Action<Vector3> setter, Vector3 end, float duration, bool snapping)
        {
            System.Action<Vector3> set = snapping ? v => setter(new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z))) : setter;
            return new ValueTweener<Vector3>(getter, set, end, duration, TweenRunner.Lerp).SetTarget(target);
        }
    }
}
