/*
 * Watches the target object's Spine callbacks and sends conditionEvent, then finishes, when a
 * callback of the kind chosen by eventType passes every filter that is set. OnEnter resets the
 * loop counter, resolves the target and starts Init, which fetches the animation-state interface
 * and subscribes all four handlers. Each handler returns at once unless its kind matches
 * eventType. An empty string or a None variable switches a filter off, so with nothing set the
 * first callback of that kind fires. OnExit stops Init and unsubscribes the stored delegates.
 */
using System.Collections;
using System.Collections.Generic;
using WelraNo.Spine;
using UnityEngine;
using Spine.Unity;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Spine")]
    [Tooltip("")]
    [HelpUrl("http://en.esotericsoftware.com/spine-unity-events")]
    public class SpineEventConditionAction : FsmStateAction
    {
        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(IAnimationStateComponent))]
        public FsmOwnerDefault gameObject;

        /// <summary>
        /// In spite of the tooltip this is a filter: when it is non-empty, only callbacks from the
        /// animation with exactly this name count.
        /// </summary>
        [Tooltip("Stores to what animation name called event belogs.")]
        [SpineAnimation]
        public string animationName;

        public enum EventType
        {
            Start,
            End,
            Complete,
            Events,
        }

        [Tooltip("See help...")]
        public EventType eventType = EventType.Start;

        /// <summary>
        /// Also a filter, used only by EventType.Events: when it is non-empty, the Spine event's
        /// name must match it exactly.
        /// </summary>
        [Tooltip("Stores what event name was called.")]
        [SpineEvent]
        public string eventName;

        /// <summary>
        /// Optional payload filters, used only by EventType.Events; each one that is not None must
        /// equal the event data's Float, Int or String.
        /// </summary>
        public FsmFloat eventFloat;
        public FsmInt eventInt;
        public FsmString eventString;

        /// <summary>
        /// Number of Complete callbacks to count before firing; for example 3 waits for the third
        /// completion.
        /// </summary>
        [Tooltip("Stores loops count.")]
        public FsmInt loopCount;

        /// <summary>
        /// Event sent when the condition holds; if it is null the action only finishes.
        /// </summary>
        [Tooltip("Stores loops count.")]
        public FsmEvent conditionEvent;

        private GameObject go;
        private GameObject lastGo;
        /// <summary>
        /// Complete callbacks counted since OnEnter for the chosen animation.
        /// </summary>
        private int loop;
        private IAnimationStateComponent iAnimationState;

        private Spine.AnimationState.TrackEntryDelegate onStartDelegate;
        private Spine.AnimationState.TrackEntryEventDelegate onEventDelegate;
        private Spine.AnimationState.TrackEntryDelegate onCompleteDelegate;
        private Spine.AnimationState.TrackEntryDelegate onEndDelegate;
        private Coroutine routine;

        private IEnumerator Init()
        {
            if (!go && lastGo != go) yield break;
            go.GetSpineInterfaces(out iAnimationState, out _, out _);
            if(iAnimationState == null) Debug.LogError("Something is wrong iAnimationState is NULL!!!");
            onStartDelegate = HandleStart;
            onEventDelegate = HandleEvent;
            onCompleteDelegate = HandleComplete;
            onEndDelegate = HandleEnd;
            yield return iAnimationState?.SubscribeEvents(onStartDelegate, onEventDelegate, onCompleteDelegate, onEndDelegate);
            lastGo = go;
        }

        public override void Reset()
        {
            gameObject = null;

            animationName = "";

            eventType = EventType.Start;
            eventName = "";

            eventFloat = new FsmFloat { UseVariable = true };
            eventInt = new FsmInt { UseVariable = true };
            eventString = new FsmString { UseVariable = true };

            // loopCount starts variable-bound with value 1, and the payload filters start as None.
            loopCount = new FsmInt { UseVariable = true, Value = 1 };
            this.conditionEvent = null;

            this.go = null;
            this.lastGo = null;
            this.loop = 0;
            this.iAnimationState = null;
            this.onStartDelegate = null;
            this.onEventDelegate = null;
            this.onCompleteDelegate = null;
            this.onEndDelegate = null;
            this.routine = null;
        }

        public override void OnEnter()
        {
            // The counter restarts on each entry, so loops are counted per visit to the state.
            loop = 0;
            go = Fsm.GetOwnerDefaultTarget(gameObject);

            if (!go)
            {
                Finish();
                return;
            }

            routine = StartCoroutine(Init());
        }

        private void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            if (eventType != EventType.Events) return;
            bool success = true;
            // Every filter that is set must match; any single mismatch clears success.
            if (!string.IsNullOrEmpty(animationName) && animationName != trackEntry.Animation.Name) success = false;
            if (!string.IsNullOrEmpty(eventName) && eventName != e.Data.Name) success = false;
            // Floats are compared with Mathf.Approximately, so tiny rounding differences still
            // count as a match.
            if (!eventFloat.IsNone && !Mathf.Approximately(eventFloat.Value, e.Data.Float)) success = false;
            if (!eventInt.IsNone && eventInt.Value != e.Data.Int) success = false;
            if (!eventString.IsNone && eventString.Value != e.Data.String) success = false;
            if(success) FireConditionEvent();
        }

        private void HandleStart(Spine.TrackEntry trackEntry)
        {
            if (eventType != EventType.Start) return;

            bool success = true;
            if (!string.IsNullOrEmpty(animationName) && animationName != trackEntry.Animation.Name) success = false;
            if (success) FireConditionEvent();
        }

        private void HandleEnd(Spine.TrackEntry trackEntry)
        {
            if (eventType != EventType.End) return;

            bool success = true;
            if (!string.IsNullOrEmpty(animationName) && animationName != trackEntry.Animation.Name) success = false;
            if (success) FireConditionEvent();
        }

        private void HandleComplete(Spine.TrackEntry trackEntry)
        {
            if (eventType != EventType.Complete) return;
            // Completions of other animations neither count nor fire.
            if (!string.IsNullOrEmpty(animationName) && animationName != trackEntry.Animation.Name) return;
            loop++;
            // With loopCount 3, the first and second completions leave loop at 1 and 2, both below
            // 3, and return; the third reaches FireConditionEvent. With loopCount None the first
            // completion fires.
            if (!loopCount.IsNone && loop < loopCount.Value) return;
            FireConditionEvent();
        }

        public override void OnExit()
        {
            StopCoroutine(routine);
            iAnimationState?.UnsubscribeEvents(onStartDelegate, onEventDelegate, onCompleteDelegate, onEndDelegate);
            onStartDelegate = null;
            onEventDelegate = null;
            onCompleteDelegate = null;
            onEndDelegate = null;
        }

        private void FireConditionEvent()
        {
            // Finish runs whether or not an event was sent.
            if(conditionEvent != null) Fsm.Event(conditionEvent);
            Finish();
        }
    }
}
