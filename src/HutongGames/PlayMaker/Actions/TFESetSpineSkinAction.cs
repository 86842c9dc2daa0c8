/*
 * Copies the skin of the enclosing TFEGPObject onto this object's TFESpineSkeleton once, then
 * finishes.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFESetSpineSkinAction : FsmStateAction {

        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(TFESpineSkeleton))]
        public FsmOwnerDefault gameObject;

        private GameObject go;
        private TFESpineSkeleton skeleton;
        private TFEGPObject tfegpObject;

        public override void OnEnter() {
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!go) {
                Finish();
                return;
            }

            skeleton = go.GetComponent<TFESpineSkeleton>();
            // GetComponentInParent checks the object itself first and then walks up its ancestors,
            // so the nearest TFEGPObject supplies the skin.
            tfegpObject = go.GetComponentInParent<TFEGPObject>();
            skeleton.SetSkin(tfegpObject.objectSkin);
            
            Finish();
        }
    }
}
