/*
 * Calls SpeechBubblePROCanvasPool.Init with a canvas, a settings asset and a pool name, stores the
 * returned pool in a PlayMaker variable, and finishes within OnEnter.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Localization")]
    [Tooltip("Init a SpeechBubblePRO Engine. Call this only once, when the scene starts or if you need to load a new languge font or change default settings for Speech Bubble Action.")]
    public class SpeechBubblePROInit : FsmStateAction
    {		
        [RequiredField]
        public FsmOwnerDefault owner;

        [RequiredField]
        [ObjectType(typeof(Canvas))]        
        public FsmObject canvas;

        [RequiredField]
        [ObjectType(typeof(SpeechBubblePROSettings))]        
        public FsmObject settings;

        [RequiredField]      
        public FsmString poolName;

        [UIHint (UIHint.Variable)]
        [ObjectType(typeof(SpeechBubblePROCanvasPool))]
        [RequiredField]
        public FsmObject pool;

        #region Reset
        public override void Reset()
        {
            owner = null;
            canvas = null;
            settings = null;
            poolName = null;
            pool = null;
        }
        #endregion

        #region Actions
        public override void OnEnter()
        {
            // A none pool name falls back to "SBPro". Canvas and settings are cast with as, so
            // objects of another type arrive at Init as null.
            pool.Value = SpeechBubblePROCanvasPool.Init(canvas.Value as Canvas, settings.Value as SpeechBubblePROSettings, poolName.IsNone?"SBPro":poolName.Value);
            Finish();
        }
        #endregion
    }
}
