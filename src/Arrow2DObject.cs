/*
 * Drives a Spine-skeleton arrow. Start waits one frame, then tints the background slot with color,
 * and DoColor stores a new tint but applies it only once a skeleton exists. HideShadow clears the
 * shadow slot's attachment. DoCreate places the arrow and grows it from zero to full scale in 0.3
 * s. DoDestroy shrinks it and destroys the object when that tween completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using DG.Tweening;

public class Arrow2DObject : MonoBehaviour {

    public SkeletonAnimation skeletonAnimation;
    public SkeletonUtility skeletonUtility;
    public Color color;
    [SpineSlot]
    public string background;
    [SpineSlot]
    public string shadow;
    IEnumerator Start () {
        yield return null;
        skeletonAnimation.skeleton.FindSlot (background).SetColor (color);
    }

    public void DoColor (Color color) {
        this.color = color;
        if (skeletonAnimation!=null && skeletonAnimation.skeleton != null)
        skeletonAnimation.skeleton.FindSlot (background).SetColor (color);
    }

    public void HideShadow () {
        skeletonAnimation?.skeleton?.SetAttachment (shadow, null);
    }

    public void DoCreate (Vector3 worldPosition) {
        transform.position = worldPosition;
        transform.localScale = Vector3.zero;
        transform.DOScale (Vector3.one, 0.300f);
    }

    public void DoDestroy () {
        transform.DOScale (Vector3.zero, 0.300f).OnComplete (() => {
            Destroy (gameObject);
        });
    }
}
