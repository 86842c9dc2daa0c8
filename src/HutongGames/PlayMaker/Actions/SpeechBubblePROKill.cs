/*
 * Kills speech bubbles from a state machine. On entering the state it picks one pool or every
 * registered pool, clears either all of their bubbles or only those with the given id, and
 * finishes in the same step. Infinite bubbles from the show action stay on screen until they are
 * killed this way by their bubbleId.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Localization")]
    [Tooltip("Speech Bubble Kill Action.")]
    public class SpeechBubblePROKill : FsmStateAction
    {		
        [ObjectType(typeof(SpeechBubblePROCanvasPool))]
        [Tooltip("If 'pool == IsNone' the action will operate on all pools")]
        public FsmObject pool;

        [Tooltip("If 'bubbleId == IsNone' the action will operate on all bubbles")]
        public FsmString bubbleId;

        public override void Reset()
        {
            // Both fields default to None, so a fresh action kills every bubble in every pool.
            pool = new FsmObject{UseVariable = true};
            bubbleId = new FsmString{UseVariable = true};
        }
        #region Actions
        /// <summary>
        /// An unset pool means every registered pool. An unset bubbleId kills all bubbles instead
        /// of only the matching ones.
        /// </summary>
        public override void OnEnter()
        {
            // A value that is not a pool also gives null through the as cast, so the action falls
            // back to all registered pools.
            SpeechBubblePROCanvasPool selectedPool = (pool.IsNone || pool.Value == null)?null:pool.Value as  SpeechBubblePROCanvasPool;
            if(bubbleId.IsNone)
            {
                if(selectedPool)
                {
                    selectedPool.Kill();
                }
                else
                {
                    foreach(SpeechBubblePROCanvasPool registeredPool in SpeechBubblePROCanvasPool.pools)
                    {
                        registeredPool.Kill();
                    }
                }
            }
            else
            {
                if(selectedPool)
                {
                    selectedPool.KillBubble(bubbleId.Value);
                }
                else
                {
                    foreach(SpeechBubblePROCanvasPool registeredPool in SpeechBubblePROCanvasPool.pools)
                    {
                        registeredPool.KillBubble(bubbleId.Value);
                    }
                }
            }
            Finish();
        }
        #endregion
    }
}
