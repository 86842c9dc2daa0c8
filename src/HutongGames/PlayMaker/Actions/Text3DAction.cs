/*
 * Writes contentString into the owner's TextMesh inside a rich-text color tag, then finishes. The
 * color string is inserted as it is, so the default "white" with content "Hi" gives
 * "<color=white>Hi</color>". With no TextMesh or no content, the text is left unchanged.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("3d Text Action")]
    public class Text3DAction : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject with the AudioSource component.")]
        public FsmOwnerDefault gameObject;
        public FsmString contentString;
        public string color;

        public override void Reset()
        {
            gameObject = null;
            contentString = new FsmString { UseVariable = true };
            color = "white";
        }

        public override void OnEnter()
        {
            TextMesh text = Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<TextMesh>();

            if(text != null && !contentString.IsNone)
            {
                text.text = "<color=" + color + ">" + contentString.Value + "</color>";
            }

            Finish();
        }
    }
}
