/*
 * Sends one of two FSM events based on the running platform, then finishes in the same frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("")]
    public class GetPlatformAction : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmEvent win;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmEvent osx;

        public override void Reset()
        {
            win = null;
            osx = null;
        }

        public override void OnEnter()
        {
            // osx is sent on macOS (its player or the editor), win elsewhere.
            if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                Fsm.Event(osx);
            }
            else if(win != null)
            {
                // When win is unset, no event is sent on other platforms and the action just
                // finishes.
                Fsm.Event(win);
            }

            Finish();
        }
    }
}
