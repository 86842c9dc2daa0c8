/*
 * Pauses or resumes speech bubbles from a state machine. On entering the state it picks one pool
 * or every registered pool, then passes the paused flag to the whole pool or only to bubbles with
 * the given id, and finishes at once. Nothing is undone on exit, so the paused state outlives the
 * state that set it.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Localization")]
    [Tooltip("Speech Bubble Pause Action.")]
    public class SpeechBubblePROPause : FsmStateAction
    {		
        [ObjectType(typeof(SpeechBubblePROCanvasPool))]
        [Tooltip("If 'pool == IsNone' the action will operate on all pools")]
        public FsmObject pool;

        [Tooltip("If 'bubbleId == IsNone' the action will operate on all bubbles")]
        public FsmString bubbleId;

        /// <summary>
        /// Its value is read without an IsNone check, so it must be set.
        /// </summary>
        [RequiredField]
        public FsmBool paused;

        public override void Reset()
        {
            pool = new FsmObject{UseVariable = true};
            bubbleId = new FsmString{UseVariable = true};
            // A fresh action pauses, and setting this to false resumes.
            paused = true;
        }
        #region Actions
        /// <summary>
        /// Pool and bubble selection work as in the kill action. The paused value is applied to
        /// every selected pool or bubble, so false resumes them.
        /// </summary>
        public override void OnEnter()
        {
            // As in the kill action, a non-pool value becomes null here and selects every
            // registered pool.
            SpeechBubblePROCanvasPool selectedPool = (pool.IsNone || pool.Value == null)?null:pool.Value as SpeechBubblePROCanvasPool;
            if(bubbleId.IsNone)
            {
                if(selectedPool)
                {
                    selectedPool.Pause(paused.Value);
                }
                else
                {
                    foreach(SpeechBubblePROCanvasPool registeredPool in SpeechBubblePROCanvasPool.pools)
                    {
                        registeredPool.Pause(paused.Value);
                    }
                }
            }
            else
            {
                if(selectedPool)
                {
                    selectedPool.PauseBubble(bubbleId.Value,paused.Value);
                }
                else
                {
                    foreach(SpeechBubblePROCanvasPool registeredPool in SpeechBubblePROCanvasPool.pools)
                    {
                        registeredPool.PauseBubble(bubbleId.Value,paused.Value);
                    }
                }
            }
            Finish();
        }
        #endregion
    }
}
