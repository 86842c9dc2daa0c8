using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Sound Manager Action?")]
    public class SoundManagerAction : FsmStateAction
    {
        public FsmString audioName;
        public FsmFloat delay;
        public FsmFloat volume;

        public override void Reset()
        {
            audioName = new FsmString() { UseVariable = true };
            delay = new FsmFloat() { UseVariable = true };
            volume = new FsmFloat() { UseVariable = true };
        }

        public override void OnEnter()
        {
            // All fields are ignored, and the action finishes at once.
            Finish();
        }
    }
}
