/*
 * Assigns a VideoClip to the owner object's VideoPlayer on entry and finishes at once.
 * GetVideoPlayer caches the component, and OnEnter skips the assignment when none is found.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Video)]
    [Tooltip("Sets the VideoClip of a VideoPlayer.")]
    public class VideoPlayerSetVideoClip : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject with a VideoPlayer component.")]
        [CheckForComponent(typeof(UnityEngine.Video.VideoPlayer))]
        public FsmOwnerDefault gameObject;

        [ObjectType(typeof(UnityEngine.Video.VideoClip))]
        [Tooltip("The VideoClip.")]
        public FsmObject videoClip;

        private GameObject go;
        private UnityEngine.Video.VideoPlayer _vp;

        public override void Reset()
        {
            // Only the target is cleared here; videoClip keeps its value across Reset.
            gameObject = null;
        }

        public override void OnEnter()
        {
            GetVideoPlayer ();

            if( _vp != null )
            {
                // The 'as' cast yields null when the object is empty or not a VideoClip, which
                // leaves the player with no clip.
                _vp.clip = videoClip.Value as UnityEngine.Video.VideoClip;
            }
            Finish();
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
