/*
 * Colours the skeleton slots whose names end with a given suffix, writing the colour on each
 * Update while runtime is on, or otherwise only when the colour changes. Awake collects the
 * matching slots once and Start applies the first colour after the skeleton exists. DoColor tweens
 * the colour field through DOTween and Update carries it onto the slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WelraNo;
using WelraNo.Spine;
using WelraNo.Extensions;
using Spine.Unity;
using UnityEngine;
using Spine;

[ExecuteInEditMode]
public class SpineColorSlotsThatEndWith : MonoBehaviour
{
    public Color color = Color.white;
    public string colorSlotThatEndsWith = "_c";
    List<Slot> slots = new List<Slot>();
    public bool runtime = true;
    public bool followAlpha = true;
    private ISkeletonAnimation iSkeletonAnimation;
    private IAnimationStateComponent iAnimationState;
    private Color? _color;

    void Awake()
    {
        this.GetSpineInterfaces(out iAnimationState, out iSkeletonAnimation, out var iSkeletonComponent);

        // Reads the skeleton directly, so it must already exist at Awake; the slot list is built
        // only here, so later suffix edits do not re-scan.
        foreach (Slot slot in iSkeletonAnimation.Skeleton.Slots)
        {
            // Culture-invariant suffix test, e.g. the suffix _c matches hair_c but not hair_cb.
            if(slot.Data.Name.EndsWith(colorSlotThatEndsWith,StringComparison.InvariantCulture))
            {
                slots.Add(slot);
            }
        }
    }

    IEnumerator Start()
    {
        yield return new WaitWhile(() => iSkeletonAnimation.Skeleton == null);
        ApplyColor();
    }
    
    private Tweener tweener;

    public void DoColor(Color endValue, float duration, Ease ease = Ease.InOutSine)
    {
        // Replaces any running colour tween instead of stacking a second one.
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
            this.GetSpineInterfaces(out iAnimationState, out iSkeletonAnimation, out var iSkeletonComponent);
        }
        
        // _color starts null, so the first Update applies even with runtime off.
        if (_color != color || runtime)
        {
            ApplyColor();
        }
    }

    public void ApplyColor()
    {
        slots.ForEach(s => s.SetColor(followAlpha ? color.A(s.GetColor().a) : color));
        _color = color;
    }
}
