/*
 * Stops the VideoPlayer on the owner object within a single frame. OnEnter looks up and caches the
 * component, stops it when present and calls Finish either way.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Video)]
    [Tooltip("Stops playback of a VideoPlayer. Pauses the playback and sets the current time to 0.")]
    public class VideoPlayerStop : FsmStateAction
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

            if( _vp != null )
            {
                _vp.Stop();
            }
            Finish();
        }

        void GetVideoPlayer()
        {
            go = Fsm.GetOwnerDefaultTarget( gameObject );
            // GetComponent gives null when the object has no VideoPlayer, and the check in OnEnter
            // handles that. When there is no owner at all, _vp is not reassigned.
            if( go != null )
            {
                _vp = go.GetComponent<UnityEngine.Video.VideoPlayer>();
            }
        }
    }
}
