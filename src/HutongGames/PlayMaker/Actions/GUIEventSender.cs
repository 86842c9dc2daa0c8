/*
 * Sends a string id to every GUIEventListener, either on entering the state or once a delay has
 * counted down in OnUpdate. Each send first raises the static OnGUIEventSent event with the id and
 * this sender, then passes the id to GUIEventListener.CallEvent, then finishes the action.
 */
using WelraNo;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Send a GUI Event.")]
    public class GUIEventSender : FsmStateAction
    {

        public delegate void GUIEventDelegate(string anEventName, GUIEventSender aGUIEventSender);
        /// <summary>
        /// The event is static, so one subscription hears every sender in every FSM and gets the
        /// sending action along with the id.
        /// </summary>
        public static event GUIEventDelegate OnGUIEventSent;

        [Tooltip("Event ID.")]
        [RequiredField]
        public FsmString id;

        [Tooltip("Delay")]
        public FsmFloat delay;

        [UIHint(UIHint.Variable)]
        public FsmVector2 storeVector2;

        [UIHint(UIHint.Variable)]
        public FsmVector3 storeVector3;

        [UIHint(UIHint.Variable)]
        public FsmColor storeColor;

        [UIHint(UIHint.Variable)]
        public FsmString storeString;

        [UIHint(UIHint.Variable)]
        public FsmInt storeInt;

        [UIHint(UIHint.Variable)]
        public FsmFloat storeFloat;

        /// <summary>
        /// Seconds still to wait before sending. OnEnter sets it from delay.Value and OnUpdate
        /// lowers it.
        /// </summary>
        private float delayRemaining;

        public override void Reset()
        {
            id = new FsmString { UseVariable = false };
            delay = new FsmFloat { UseVariable = true };
            storeVector2 = new FsmVector2 { UseVariable = true };
            storeVector3 = new FsmVector3 { UseVariable = true };
            storeColor = new FsmColor { UseVariable = true };
            storeInt = new FsmInt { UseVariable = true };
            storeFloat = new FsmFloat { UseVariable = true };
            storeString = new FsmString { UseVariable = true };
        }

        public override void OnEnter()
        {
            if(delay.IsNone)
            {
                // Sender subscribers are notified before the listeners. A listener may change
                // state during CallEvent.
                CallEventSent();
                GUIEventListener.CallEvent(id.Value);

                Finish();
            }
            else
            {
                // With a delay of 0.5 at 60 frames per second, the send happens after about 30
                // frames.
                delayRemaining = delay.Value;
            }
        }

        public override void OnUpdate()
        {
            if(!delay.IsNone)
            {
                // Finish stops OnUpdate, so the event is sent only once after the delay.
                delayRemaining -= Time.deltaTime;

                // A delay of zero or less still sends on the first OnUpdate and not in OnEnter.
                if(delayRemaining <= 0.0f)
                {
                    CallEventSent();
                    GUIEventListener.CallEvent(id.Value);
                    Finish();
                }
            }
        }

        void CallEventSent()
        {
            if(Foriero.debug) Debug.Log("GUIEventSender : " + id.Value);

            // The null check means nothing is raised when no one has subscribed.
            if(OnGUIEventSent != null) OnGUIEventSent(id.Value, this);
        }

    }
}
