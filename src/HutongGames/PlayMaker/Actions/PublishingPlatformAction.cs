/*
 * Sends the steam event when Publishing.Steam reports a Steam build, then finishes in the same
 * frame.
 */
using WelraNo;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("")]
    public class PublishingPlatformAction : FsmStateAction
    {

        [RequiredField]
        public FsmEvent steam;

        public override void Reset()
        {
            steam = null;
        }

        public override void OnEnter()
        {
            // On non-Steam builds, the action just finishes with no event.
            if(Publishing.Steam.IsSteam())
            {
                // An unset steam event skips the send.
                if(steam != null)
                {
                    Fsm.Event(steam);
                }
            }

            Finish();
        }
    }
}
