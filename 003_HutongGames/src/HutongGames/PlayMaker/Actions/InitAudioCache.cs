using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Add Star?")]
    public class InitAudioCache : FsmStateAction
    {
        /// <summary>
        /// Both fields are kept for the inspector. OnEnter reads neither and finishes at once.
        /// </summary>
        public FsmString aliasName;
        public FsmString audioFolder;

        public override void Reset()
        {
            aliasName = null;
            audioFolder = null;
        }
        
        public override void OnEnter()
        {
            Finish();
        }
    }
}
