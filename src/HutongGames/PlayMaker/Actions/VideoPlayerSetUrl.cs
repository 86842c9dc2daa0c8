/*
 * Sets the URL that the owner object's VideoPlayer will play, then finishes in the same frame.
 * OnEnter resolves the owner, caches its VideoPlayer and assigns url.Value to it before calling
 * Finish.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Video)]
    [Tooltip("Sets the url value of a VideoPlayer.")]
    public class VideoPlayerSetUrl : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject with a VideoPlayer component.")]
        [CheckForComponent(typeof(UnityEngine.Video.VideoPlayer))]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [Tooltip("The url Value")]
        public FsmString url;

        private GameObject go;
        private UnityEngine.Video.VideoPlayer _vp;

        public override void Reset()
        {
            gameObject = null;
            // Reset clears both fields, so the URL has to be assigned again in the editor.
            url = null;
        }

        public override void OnEnter()
        {
            GetVideoPlayer ();
            ExecuteAction ();
            Finish();
        }

        void ExecuteAction()
        {
            // When there is no owner or no VideoPlayer, the URL is left untouched and OnEnter
            // still finishes.
            if( _vp != null )
            {
                _vp.url = url.Value;
            }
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
