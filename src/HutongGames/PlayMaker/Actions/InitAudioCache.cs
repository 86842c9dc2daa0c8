using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Add Star?")]
    public class InitAudioCache : FsmStateAction
    {
        /// <summary>
        /// OnEnter loads the clips of the Resources folder audioFolder into SM's cache under aliasName.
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
            SM.InitCache(aliasName.Value, audioFolder.Value);
            Finish();
        }
    }
}
