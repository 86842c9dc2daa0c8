/*
 * Drives an on-screen hand cursor through a Spine animation state. DoShow and DoHide each play a
 * one-shot animation with a sound and set the visible flag, and DoToggle chooses between them.
 * While the hand is visible, Update turns left mouse press and release into click animations, each
 * followed by a looping idle. Awake fills the animation-state interface that every other method
 * uses, so it must run before any of them, and it publishes the instance in the static singleton.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using static WelraNo.Spine.SpineExtensions;


public class ForieroHand : MonoBehaviour, ForieroSettings.IForieroHand
{
    /// <summary>
    /// Set in Awake and cleared on disable or destroy, so callers must null-check it before use.
    /// </summary>
    public static ForieroHand singleton;

    [HideInInspector]
    [System.NonSerialized]
    public bool visible = false;

    [Spine.Unity.SpineAnimation]
    public string clickDown;
    [Spine.Unity.SpineAnimation]
    public string downIdle;
    [Spine.Unity.SpineAnimation]
    public string clickUp;
    [Spine.Unity.SpineAnimation]
    public string upIdle;
    [Spine.Unity.SpineAnimation]
    public string show;
    [Spine.Unity.SpineAnimation]
    public string hide;

    ISkeletonAnimation iSkeletonAnimation;
    IAnimationStateComponent iAnimationState;

    public MouseFollow2D mouseFollow2D;

    public void DoShow()
    {
        iAnimationState.AnimationState.SetAnimation(0, show, false);
        SM.PlayFX("hand_show");
        visible = true;
        // Snaps the follower to the current position so the hand appears where it belongs instead
        // of sliding in from an old spot.
        mouseFollow2D.SetCurrentPosition();
    }

    public void DoHide()
    {
        iAnimationState.AnimationState.SetAnimation(0, hide, false);
        SM.PlayFX("hand_hide");
        visible = false;
    }


    public bool DoToggle()
    {
        if (visible)
        {
            DoHide();
        }
        else
        {
            DoShow();
        }

        // Returns the state after the switch: true means the hand was just shown, false means it
        // was just hidden.
        return visible;
    }

    void Awake()
    {
        ISkeletonComponent iSkeletonComponent = null;

        this.GetSpineInterfaces(out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);

        singleton = this;
    }

    void OnDisable()
    {
        singleton = null;
        // Clearing visible means a re-enabled hand ignores clicks until DoShow runs again.
        visible = false;
    }


    void OnDestroy()
    {
        singleton = null;
        visible = false;
    }

    void Update()
    {
        if (visible)
        {
            // The press is tested first, so a press and a release in the same frame play only the
            // press animations.
            if (Input.GetMouseButtonDown(0))
            {
                // Track 0 is replaced by the click animation, and the looping idle is queued
                // behind it with no extra delay.
                iAnimationState.AnimationState.SetAnimation(0, clickDown, false);
                iAnimationState.AnimationState.AddAnimation(0, downIdle, true, 0.0f);
                SM.PlayFX("hand_click");
            }
            else
            if (Input.GetMouseButtonUp(0))
            {
                iAnimationState.AnimationState.SetAnimation(0, clickUp, false);
                iAnimationState.AnimationState.AddAnimation(0, upIdle, true, 0.0f);
            }
        }
    }
}
