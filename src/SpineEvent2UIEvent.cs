/*
 * Bridges skeleton events to UnityEvents set up in the Inspector. Awake fetches the
 * animation-state interface, Start waits on the subscription, each fired event is checked against
 * every entry in events, and OnDestroy unsubscribes the same handler.
 */
using System.Collections;
using System.Collections.Generic;
using WelraNo;
using WelraNo.Spine;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the UnityEvents whose spineEvent text equals the fired event's ToString().
/// </summary>
public class SpineEvent2UIEvent : MonoBehaviour
{
    public bool logEvents;
    private ISkeletonAnimation iSkeletonAnimation;
    private IAnimationStateComponent iAnimationState;

    public Spine2UI[] events;

    [System.Serializable]
    public class Spine2UI
    {
        public string spineEvent;
        public Button.ButtonClickedEvent uiEvent;
    }

    void Awake()
    {
        this.GetSpineInterfaces(out iAnimationState, out iSkeletonAnimation, out var iSkeletonComponent);
    }

    void OnDestroy()
    {
        // Passes the same OnStateEvent delegate that Start subscribed, so that handler is the one
        // removed.
        iAnimationState.UnsubscribeEvents(null, OnStateEvent);
    }

    IEnumerator Start()
    {
        yield return iAnimationState.SubscribeEvents(null, OnStateEvent);
    }

    void OnStateEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (logEvents)
        {
            // Logs the same text the loop compares against, so the log shows exactly what to type
            // into spineEvent.
            Debug.Log(e.ToString());
        }

        for (var i = 0; i < events.Length; i++)
        {
            var e2ui = events[i];
            // All matching entries fire, so duplicate names trigger multiple actions.
            if (e2ui.spineEvent == e.ToString())
            {
                e2ui.uiEvent.Invoke();
            }
        }
    }
}
