/*
 * Relays Spine animation callbacks on the target object to the FSM while the state is active.
 * OnEnter resolves the target and starts the Init coroutine, which fetches the animation-state
 * interface, binds the four handlers to delegate fields and subscribes them. OnExit stops that
 * coroutine and unsubscribes the same delegate instances. Start, End and Complete each store the
 * animation name and a fixed label before sending their own FSM event, while a custom Spine event
 * sends the event of every entry in events whose name matches. Once the target is found nothing in
 * the action calls Finish, so it keeps listening until the state exits.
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
    public class SpineEventAction : FsmStateAction
    {
        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(IAnimationStateComponent))]
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.Variable)]
        [Tooltip("Stores to what animation name called event belogs.")]
        public FsmString animationName;

        [UIHint(UIHint.Variable)]
        [Tooltip("Stores what event name was called.")]
        public FsmString eventName;

        [Tooltip("Stores loops count.")]
        public FsmInt loopCount;

        [Tooltip("")]
        public FsmEvent animationStart;

        [Tooltip("")]
        public FsmEvent animationEnd;

        [Tooltip("")]
        public FsmEvent animationComplete;


        [HideInInspector]
        [CompoundArray("Float Switches", "Less Than", "Send Event")]
        
        public FsmString[] spineEventName;
        public FsmEvent[] sendEventName;

        /// <summary>
        /// Each entry sends its FSM event when a Spine event of the same name fires.
        /// </summary>
        public List<AnimEvent> events;

        private GameObject go;
        private GameObject lastGo;
        private IAnimationStateComponent iAnimationState;

        /// <summary>
        /// Handlers are kept in fields so OnExit can pass the same instances it subscribed.
        /// </summary>
        private Spine.AnimationState.TrackEntryDelegate onStartDelegate;
        private Spine.AnimationState.TrackEntryEventDelegate onEventDelegate;
        private Spine.AnimationState.TrackEntryDelegate onCompleteDelegate;
        private Spine.AnimationState.TrackEntryDelegate onEndDelegate;
        /// <summary>
        /// Handle from StartCoroutine, so OnExit can stop Init.
        /// </summary>
        private Coroutine coroutine;

        [System.Serializable]
        public class AnimEvent
        {
            public FsmEvent fsmEvent;

            public bool exists = true;
            /// <summary>
            /// Created here, so HandleEvent can read its Value without checking for null.
            /// </summary>
            public FsmString spineEventName = new FsmString();
        }
        private IEnumerator Init()
        {
            if (!go && lastGo != go) yield break;
            go.GetSpineInterfaces(out iAnimationState, out _, out _);
            // A missing interface is only logged; the ?. below then yields null and no handlers
            // are subscribed.
            if (iAnimationState == null) Debug.LogError("Something is wrong iAnimationState is NULL!!!");
            onStartDelegate = HandleStart;
            onEventDelegate = HandleEvent;
            onCompleteDelegate = HandleComplete;
            onEndDelegate = HandleEnd;
            // Init yields whatever SubscribeEvents returns and records lastGo only after that
            // resumes.
            yield return iAnimationState?.SubscribeEvents(onStartDelegate, onEventDelegate, onCompleteDelegate, onEndDelegate);
            lastGo = go;
        }

        public override void Reset()
        {
            animationName = null;
            eventName = null;
            loopCount = null;
            animationStart = null;
            animationEnd = null;
            animationComplete = null;
            // events gets an empty list, so the loop in HandleEvent always has a list to walk.
            events = new List<AnimEvent>();
            spineEventName = null;
            sendEventName = null;
            
            iAnimationState = null;
            onStartDelegate = null;
            onEventDelegate = null;
            onCompleteDelegate = null;
            onEndDelegate = null;
            coroutine = null;
        }

        public override void OnEnter()
        {
            go = Fsm.GetOwnerDefaultTarget(gameObject);

            if (!go)
            {
                Finish();
                return;
            }

            coroutine = StartCoroutine(Init());
        }

        private void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            // The null checks let each output variable be left unassigned in the inspector.
            if(animationName != null) animationName.Value = trackEntry.Animation.Name;
            if(eventName != null) eventName.Value = e.Data.Name;

            foreach (var animEvent in events)
            {
                // Names are compared exactly and case-sensitively, and every matching entry fires,
                // so two entries with the same Spine name send both events.
                if(animEvent.fsmEvent != null && animEvent.spineEventName.Value == e.Data.Name) Fsm.Event(animEvent.fsmEvent);
            }
        }

        private void HandleStart(Spine.TrackEntry trackEntry)
        {
            if (animationName != null) animationName.Value = trackEntry.Animation.Name;
            // A fixed label stands in for an event name, so a single eventName variable also tells
            // apart start, end and complete.
            if(eventName != null) eventName.Value = "Animation Start";
            if (animationStart != null) Fsm.Event(animationStart);
        }

        private void HandleEnd(Spine.TrackEntry trackEntry)
        {
            if (animationName != null) animationName.Value = trackEntry.Animation.Name;
            if (eventName != null) eventName.Value = "Animation End";
            if (animationEnd != null) Fsm.Event(animationEnd);
        }

        private void HandleComplete(Spine.TrackEntry trackEntry)
        {
            if (animationName != null) animationName.Value = trackEntry.Animation.Name;
            if (eventName != null) eventName.Value = "Animation Complete";
            // Whole number of times the track time has passed the animation's length. For example,
            // 7.5 / 2.5 = 3.
            if (loopCount != null) loopCount.Value = (int)(trackEntry.TrackTime / (trackEntry.AnimationEnd - trackEntry.AnimationStart));
            if (animationComplete != null) Fsm.Event(animationComplete);
        }

        public override void OnExit()
        {
            // Init is stopped before unsubscribing, and the delegate fields are then cleared so
            // the next OnEnter binds fresh ones.
            StopCoroutine(coroutine);
            iAnimationState?.UnsubscribeEvents(onStartDelegate, onEventDelegate, onCompleteDelegate, onEndDelegate);
            onStartDelegate = null;
            onEventDelegate = null;
            onCompleteDelegate = null;
            onEndDelegate = null;
        }
    }
}
