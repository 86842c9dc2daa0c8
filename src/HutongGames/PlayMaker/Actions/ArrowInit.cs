/*
 * Copies the inspector's default audio clip and volume into the static fields of Arrow, then
 * finishes in the same frame. Because those fields are static, the values hold for every reader of
 * Arrow until another ArrowInit overwrites them.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Turns a Game Object on/off in a regular repeating pattern.")]
    public class ArrowInit : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault owner;
        [ActionSection("Init")]
        public AudioClip defaultAudioClip;
        public float defaultAudioVolume;

        public override void Reset()
        {
            defaultAudioClip = null;
            defaultAudioVolume = 1;
        }

        public override void OnEnter()
        {
            Arrow._defaultAudioClip = defaultAudioClip;
            Arrow._defaultAudioVolume = defaultAudioVolume;

            Finish();
        }

    }
}
