/*
 * Loads an AudioClip from a Resources path and assigns it to the owner's AudioSource without
 * playing it, then finishes in the same frame. A path that yields no clip only logs a message and
 * leaves the source's clip unchanged.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Audio Resource Loader.")]
    public class ResourceLoadAudioAction : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmOwnerDefault gameObject;

        [Tooltip("Resource Path")]
        [RequiredField]
        public FsmString id;

        public override void Reset()
        {
            id = new FsmString { UseVariable = false };
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // Resources.Load returns null for a missing path or an asset that is not an AudioClip.
            AudioClip clip = Resources.Load(id.Value, typeof(AudioClip)) as AudioClip;

            if(clip != null)
            {
                // A missing AudioSource throws here.
                go.GetComponent<AudioSource>().clip = clip;
            }
            else
            {
                Debug.Log("NOT FOUND RESOURCE AUDIO : " + id);
            }

            Finish();
        }
    }
}
