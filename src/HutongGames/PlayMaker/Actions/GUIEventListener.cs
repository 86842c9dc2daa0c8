/*
 * Lets state machines wait for string IDs that other code broadcasts through the static CallEvent.
 * Each active instance adds its handler to one static event in OnEnter and removes it in OnExit,
 * so a broadcast reaches every listener whose state is active at that moment. Each listener
 * compares the ID with its own id, as an exact string or as a regular expression, and sends
 * trueEvent or falseEvent. An optional timeout sends timeoutEvent.
 */
using System.Text.RegularExpressions;
using WelraNo;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Listen to a GUI Event.")]
    public class GUIEventListener : FsmStateAction
    {

        private delegate void GUIEventHandler(string anID);
        /// <summary>
        /// Static, so shared by all instances; a handler left subscribed after its state ends would
        /// keep firing events, which is why OnExit removes it.
        /// </summary>
        private static event GUIEventHandler OnGUIEvent;

        [Tooltip("Regular Expresion")]
        public bool regex;

        [Tooltip("Event ID")]
        [RequiredField]
        public FsmString id;

        [Tooltip("True")]
        public FsmEvent trueEvent;

        [Tooltip("False")]
        public FsmEvent falseEvent;

        [Tooltip("Timeout")]
        public FsmFloat timeout;

        [Tooltip("Timeout Event")]
        public FsmEvent timeoutEvent;

        private float timeoutRemaining;

        public static void CallEvent(string anID)
        {
            if(Foriero.debug) Debug.Log("GUIEventListener : " + anID);

            // Calls every subscribed handler in turn; with none subscribed, the ID is dropped.
            if(OnGUIEvent != null) OnGUIEvent(anID);
        }

        private void OnGUIEventListener(string anID)
        {
            if(regex)
            {
                // id.Value is the pattern and anID the input. The match need not cover the whole
                // ID, so "btn" matches "menu_btn_play" unless the pattern is anchored as "^btn$".
                if(Regex.IsMatch(anID, id.Value))
                {
                    if(trueEvent != null)
                    {
                        Fsm.Event(trueEvent);
                    }
                    else
                    {
                        // With no trueEvent, a match only finishes the action; a miss with no
                        // falseEvent keeps it waiting.
                        Finish();
                    }
                }
                else if(falseEvent != null)
                {
                    Fsm.Event(falseEvent);
                }
            }
            else
            {
                // Exact, case-sensitive string comparison.
                if(id.Value == anID)
                {
                    if(trueEvent != null)
                    {
                        Fsm.Event(trueEvent);
                    }
                    else
                    {
                        Finish();
                    }
                }
                else if(falseEvent != null)
                {
                    Fsm.Event(falseEvent);
                }
            }
        }

        public override void Reset()
        {
            id = new FsmString { UseVariable = false };
            falseEvent = null;
            trueEvent = null;
            timeout = new FsmFloat { UseVariable = true };
            timeoutEvent = null;
            regex = false;
        }

        public override void OnEnter()
        {
            OnGUIEvent += OnGUIEventListener;

            // An unset timeout never counts down; once a set one reaches zero, timeoutEvent is
            // sent if assigned.
            timeoutRemaining = timeout.IsNone ? 0.0f : timeout.Value;
        }

        public override void OnExit()
        {
            OnGUIEvent -= OnGUIEventListener;
        }

        public override void OnUpdate()
        {
            if(!timeout.IsNone)
            {
                timeoutRemaining -= Time.deltaTime;

                if(timeoutRemaining <= 0.0f)
                {
                    if(timeoutEvent != null)
                    {
                        Fsm.Event(timeoutEvent);
                    }
                }
            }
        }

    }
}
