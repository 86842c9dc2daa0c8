/*
 * Steps a VideoPlayer on the FSM's target object forward by one frame when the state is entered.
 * GetVideoPlayer resolves the target and caches its VideoPlayer in _vp, and OnEnter steps it when
 * one is found. The action finishes in the same frame either way.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Video)]
    [Tooltip("Advances the current time by one frame immediately of a VideoPlayer.")]
    public class VideoPlayerStepForward : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject with as VideoPlayer component.")]
        [CheckForComponent(typeof(UnityEngine.Video.VideoPlayer))]
        public FsmOwnerDefault gameObject;

        private GameObject go;
        private UnityEngine.Video.VideoPlayer _vp;

        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            GetVideoPlayer ();

            // Steps one frame on entry, then finishes.
            if( _vp != null )
            {
                _vp.StepForward();
                Finish();
            }
            else
            {
                Finish();
            }
        }

        /// <summary>
        /// When the target is null, _vp keeps whatever an earlier entry cached.
        /// </summary>
        void GetVideoPlayer()
        {
            go = Fsm.GetOwnerDefaultTarget( gameObject );
            if( go != null )
            {
                _vp = go.GetComponent<UnityEngine.Video.VideoPlayer>();
            }
        }
    }
}
