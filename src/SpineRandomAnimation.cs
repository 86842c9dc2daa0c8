/*
 * Plays Spine animations in three roles: idle animations chosen when a track entry starts, a
 * one-shot random animation fired after a timed delay, and an on-tap animation on touch-down.
 * Start waits for the animation-state event subscription, then seeds or applies the idle set, and
 * HandleStart keeps idles going afterwards. The randomFired flag is shared by Update, the touch
 * handler and HandleStart. Setting it stops the timer from firing, and InitRandomTime clears it.
 * isDown makes a held finger count as one tap.
 */
using System.Collections;
using WelraNo.Spine;
using HedgehogTeam.EasyTouch;
using Spine;
using Spine.Unity;
using UnityEngine;
using Component = UnityEngine.Component;
using Random = UnityEngine.Random;

// ReSharper disable ForCanBeConvertedToForeach

public class SpineRandomAnimation : MonoBehaviour
{
    /// <summary>
    /// Candidate items for each role, picked from according to the matching PickupItemEnum setting
    /// below.
    /// </summary>
    [HideInInspector] public SpineAnimationItem[] idleAnimationItems;
    [HideInInspector] public SpineAnimationItem[] randomAnimationItems;
    [HideInInspector] public SpineAnimationItem[] onClickAnimationItems;
    public PickupItemEnum    idlePickupItem      = PickupItemEnum.RandomNoRepeat;
    public PickupItemEnum    randomPickupItem    = PickupItemEnum.RandomNoRepeat;
    /// <summary>
    /// Bounds in seconds of the delay before the random animation; with 5 and 10, each wait is
    /// drawn between 5 and 10 seconds.
    /// </summary>
    public float             randomMinTime       = 5;
    public float             randomMaxTime       = 10;
    public PickupItemEnum    onClickPickupItem   = PickupItemEnum.RandomNoRepeat;
    
    SpineAnimationItem lastIdleAnimation;
    SpineAnimationItem lastRandomAnimation;
    SpineAnimationItem lastOnClickAnimation;
    
    
    private ISkeletonAnimation iSkeletonAnimation = null;
    private IAnimationStateComponent iAnimationState = null;
    private ISkeletonComponent iSkeletonComponent = null;

    /// <summary>
    /// Seconds left before the random animation; Update keeps counting it down even after it has
    /// fired.
    /// </summary>
    float randomTime;
    bool randomFired;
    private bool isDown = false;

    /// <summary>
    /// Starts a new countdown and re-arms the random animation; called after the first idle in
    /// Start and from HandleStart once a random or tap animation has fired.
    /// </summary>
    void InitRandomTime()
    {
        randomTime    = Random.Range(randomMinTime, randomMaxTime);
        randomFired   = false;   
    }
        
    void Update()
    {
        randomTime -= Time.deltaTime;
        // The flag is set before the pick, so an empty pick also waits until HandleStart re-arms
        // the timer.
        if (randomTime <= 0 && !randomFired)
        {
            randomFired = true;
            var item = randomAnimationItems.GetRandomItem(randomPickupItem);
            if (item == null)
                return;
            iAnimationState.AnimationState.ApplySpineAnimationItem(item);
        }
    }

    private void Awake()
    {
        // Resolved in Awake so Start and the handlers can use the interfaces.
        this.GetSpineInterfaces(out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);
    }
    
    private IEnumerator Start()
    {
        // Waits for the event subscription before reading track 0, so HandleStart is hooked up
        // before any idle is applied.
        yield return iAnimationState.SubscribeEvents(HandleStart, null, HandleComplete, HandleEnd);

        TrackEntry entry = iAnimationState.AnimationState.GetCurrent(0);
        if (entry == null && idleAnimationItems.Length == 0)
            yield break;

        // With no idle items set, the animation already on track 0 becomes the only idle item,
        // copying its name and loop flag, so HandleStart can return to it.
        if (idleAnimationItems.Length == 0)
        {
            idleAnimationItems = new SpineAnimationItem[]
            {
                new SpineAnimationItem { animation = entry.Animation.Name, alpha = 1, track = 0, timeScale = 1.0f, loopType = entry.Loop ? SpineAnimationItem.LoopEnum.Loop : SpineAnimationItem.LoopEnum.None, loopCount = 1, loopCountMIN = 1, loopCountMAX = 1}
            };
        }
        else
        {
            var item = lastIdleAnimation = idleAnimationItems.GetRandomItem(idlePickupItem);
            if (item != null)
            {
                iAnimationState.AnimationState.ApplySpineAnimationItem(item);
                InitRandomTime();
            }
        }
    }

    void OnEnable()
    {
        SubscribeEvents();
    }
        
    void OnDisable()
    {
        UnsubscribeEvents();
        // Cleared because touch-ups are not received while disabled, and a stale true would block
        // later taps.
        isDown = false;
    }

    
    private void OnDestroy()
    {
        // Animation-state events are dropped only here, while touch events follow OnEnable and
        // OnDisable.
        iAnimationState.UnsubscribeEvents(HandleStart, null, HandleComplete, HandleEnd);
        UnsubscribeEvents();
    }

    void SubscribeEvents()
    {
        EasyTouch.On_TouchDown += EasyTouch_On_TouchDown;
        EasyTouch.On_TouchUp += EasyTouch_On_TouchUp;
    }
        
    void UnsubscribeEvents()
    {
        EasyTouch.On_TouchDown -= EasyTouch_On_TouchDown;
        EasyTouch.On_TouchUp -= EasyTouch_On_TouchUp;
    }
    
    
    void EasyTouch_On_TouchUp(Gesture gesture)
    {
        if (!enabled) return;
        // A touch-up anywhere ends the press that a touch-down on this object began.
        if(!isDown)
            return;

        isDown = false;
    }

    void EasyTouch_On_TouchDown(Gesture gesture)
    {
        if (!enabled) return;
        
        if (gesture.pickedObject != gameObject) return;
        
        // Ignores repeated touch-downs until the next touch-up, so holding a finger on the
        // object triggers only one on-tap animation.
        if(isDown)
            return;
        isDown = true;
        
        if (onClickAnimationItems.Length == 0)
        {
            Debug.LogWarning("No onClick animations. You need to have at least one idle animation set.");
            return;
        }

        var newItem = lastOnClickAnimation = onClickAnimationItems.GetRandomItem(onClickPickupItem);
        if (newItem == null)
            return;
        
        iAnimationState.AnimationState.ApplySpineAnimationItem(newItem);
        // Keeps a pending random animation from firing over the tap; HandleStart restarts the
        // timer when the next idle begins.
        randomFired = true;
        
    }

    void HandleEnd(TrackEntry trackEntry)
    {
        
    }
        
    void HandleComplete(TrackEntry trackEntry)
    {
        
    }
        
    void HandleStart(TrackEntry trackEntry)
    {        
        if (!enabled) return;
        
        if (idleAnimationItems.Length == 0)
        {
            Debug.LogWarning("No idle animations. You need to have at least one idle animation set.");
            return;
        }
        
        if(iAnimationState == null)
        {
            Debug.LogError("SkeletonAnimation is null");
            return;
        }
        if(iAnimationState.AnimationState==null)
        {
            Debug.LogError("SkeletonAnimation.state is null");
            return;
        }

        // A queued next entry means another animation follows, so no idle is chosen now.
        if (trackEntry.Next != null)
        {
            return;
        }
        
        if (randomFired)
        {
            InitRandomTime();
        }
        
        var item = lastIdleAnimation = idleAnimationItems.GetRandomItem(idlePickupItem);

        if (item != null)
        {
            var currentTrackEntry = iAnimationState.AnimationState.GetCurrent(item.track);
            if (currentTrackEntry == null)
            {
                iAnimationState.AnimationState.ApplySpineAnimationItem(item);
                return;
            }

            // Leaves an already looping copy of the chosen idle playing instead of restarting it.
            if (currentTrackEntry != null && currentTrackEntry.Loop && currentTrackEntry.Animation.Name == item.animation)
            {
                return;
            }
        
            iAnimationState.AnimationState.ApplySpineAnimationItem(item);
        }
    }
}
