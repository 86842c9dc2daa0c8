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
            // Only win is ever sent, whatever the platform, and osx is never used.
            if(win != null)
            {
                Fsm.Event(win);
            }

            Finish();
        }
    }
}
