/*
 * On entry, asks Publishing.Steam.IsValid about the app id from SteamSettings and sends either
 * valid or invalid. It never calls Finish, so the chosen event is what moves the state on.
 */
using WelraNo;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("")]
    public class SteamValidAction : FsmStateAction
    {

        [RequiredField]
        public FsmEvent valid;

        [RequiredField]
        public FsmEvent invalid;

        public override void Reset()
        {
            valid = null;
            invalid = null;
        }

        public override void OnEnter()
        {
            if(Publishing.Steam.IsValid(SteamSettings.SteamAppId))
            {
                Fsm.Event(valid);
            }
            else
            {
                Fsm.Event(invalid);
            }
        }
    }
}
