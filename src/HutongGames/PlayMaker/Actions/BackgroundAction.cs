/*
 * Hands a texture name, a time value and a texture to PlaneBackground.SetTexture, then finishes in
 * the same frame. Unset inputs become defaults: an empty name, a time of 1 and a null texture. A
 * texture that is not a Texture2D also becomes null through the cast.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Change Background")]
    
    public class BackgroundAction : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject to position.")]
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.FsmString)]
        public FsmString textureName;

        [UIHint(UIHint.FsmTexture)]
        public FsmTexture texture;

        [UIHint(UIHint.FsmFloat)]
        public FsmFloat time;

        public override void Reset()
        {
            gameObject = null;
            textureName = new FsmString() { UseVariable = true };
            time = new FsmFloat { UseVariable = true };
            texture = new FsmTexture() { UseVariable = true };
        }

        public override void OnEnter()
        {
            PlaneBackground.SetTexture(textureName.IsNone ? string.Empty : textureName.Value, time.IsNone ? 1 : time.Value, texture.IsNone ? null : texture.Value as Texture2D);

            Finish();
        }
    }
}
