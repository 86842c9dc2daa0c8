/*
 * Sets the VideoPlayer's waitForFirstFrame flag from an FSM bool on entry, then finishes.
 * GetVideoPlayer finds and caches the component on the owner object, and ExecuteAction then writes
 * the flag. The two must run in that order.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Video)]
    [Tooltip("Set whether the player will wait for the first frame to be loaded into the texture before starting playback when VideoPlayer.playOnAwake is on")]
    public class VideoPlayerSetWaitForFirstFrame : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject with as VideoPlayer component.")]
        [CheckForComponent(typeof(UnityEngine.Video.VideoPlayer))]
        public FsmOwnerDefault gameObject;

        [Tooltip("The Value")]
        [UIHint(UIHint.Checkbox)]
        public FsmBool waitForFirstFrame;

        private GameObject go;
        private UnityEngine.Video.VideoPlayer _vp;

        public override void Reset()
        {
            gameObject = null;
            // Reset clears both fields, so the flag has to be reassigned in the editor before the
            // action reads it.
            waitForFirstFrame = null;
        }

        public override void OnEnter()
        {
            GetVideoPlayer ();
            ExecuteAction ();
            Finish();
        }

        void ExecuteAction()
        {
            // When there is no owner or no VideoPlayer, nothing is written, but OnEnter still
            // calls Finish.
            if( _vp == null )
            {
                return;
            }
            _vp.waitForFirstFrame = waitForFirstFrame.Value;
        }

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
