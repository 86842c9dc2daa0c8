/*
 * Colours the skeleton slots whose names match a regular expression, writing the colour again on
 * each Update while runtime is on, or otherwise only after the colour changes. Start waits for the
 * Spine skeleton, then collects the matching slots and applies the colour. DoColor animates the
 * colour field with a DOTween tween, and Update carries each step onto the slots.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using WelraNo;
using WelraNo.Spine;
using WelraNo.Extensions;
using Spine.Unity;
using UnityEngine;
using Spine;

/// <summary>
/// With ExecuteInEditMode, Update also runs in the editor; execution order 100 makes this Update
/// run after scripts with lower order values.
/// </summary>
[ExecuteInEditMode, DefaultExecutionOrder(100)]
public class SpineColorSlotsRegEx : MonoBehaviour
{
    public Color color = Color.white;
    public string regexPattern = "";
    List<Slot> slots = new();
    public bool runtime = true;
    public bool followAlpha = true;
    private ISkeletonAnimation iSkeletonAnimation;
    private IAnimationStateComponent iAnimationState;
    /// <summary>
    /// Nullable so the first Update always applies, since null never equals a colour.
    /// </summary>
    private Color? _color;
    private string _regexPattern;

    void Init()
    {
        this.GetSpineInterfaces(out iAnimationState, out iSkeletonAnimation, out var iSkeletonComponent);
    }

    void Awake()
    {
        Init();
    }

    IEnumerator Start()
    {
        // Both waits are needed: the interface may still be missing, and so may its skeleton.
        yield return new WaitWhile(() => iSkeletonAnimation == null);
        yield return new WaitWhile(() => iSkeletonAnimation.Skeleton == null);
        
        ApplyRegex(regexPattern);
        ApplyColor();
    }

    private Tweener tweener;

    public void DoColor(Color endValue, float duration, Ease ease = Ease.InOutSine)
    {
        // Killing the running tween stops two tweens writing color at once.
        tweener?.Kill();
        tweener = DOColorInternal(endValue, duration, ease);
    }

    Tweener DOColorInternal(Color endValue, float duration, Ease ease = Ease.InOutSine)
    {
        return DOTween.To(() => color, x => color = x, endValue, duration)
            .SetTarget(this)
            .SetEase(ease);
    }

    void Update()
    {
        if (iSkeletonAnimation == null)
        {
            // Retries the lookup, for example in edit mode, where the interfaces may not have been
            // found yet.
            Init();
        }
        
        if (_color != color || runtime)
        {
            ApplyColor();
        }
    }

    public void ApplyRegex(string pattern)
    {
        _regexPattern = pattern;
        // Cleared first, so a missing skeleton leaves no slots and ApplyColor does nothing.
        slots.Clear();

        if (iSkeletonAnimation != null)
        {
            if (iSkeletonAnimation.Skeleton != null)
            {
                foreach (Slot slot in iSkeletonAnimation.Skeleton.Slots)
                {
                    // The match is unanchored: pattern arm matches left_arm_c, while arm$ would
                    // not.
                    if (Regex.IsMatch(slot.Data.Name, pattern))
                    {
                        slots.Add(slot);
                    }
                }
            }
        }
    }
    
    public void ApplyColor()
    {
        // With followAlpha, each slot keeps its own current alpha and only takes the RGB part of
        // color.
        slots.ForEach(s => s.SetColor(followAlpha ? color.A(s.GetColor().a) : color));
        _color = color;
    }
}
