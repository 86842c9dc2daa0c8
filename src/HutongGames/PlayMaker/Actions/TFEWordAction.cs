/*
 * Sets the state of the TFEGPWord on the target object to stateToSet, then finishes.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFEWordAction : FsmStateAction {

        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(TFEGPWord))]
        public FsmOwnerDefault gameObject;

        private GameObject go;
        private TFEGPWord word;

        public global::TFE.WordState stateToSet;

        public override void Reset() {
        }

        public override void OnEnter() {
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!go) {
                Finish();
                return;
            }

            word = go.GetComponent<TFEGPWord>();

            // The field is assigned directly, in OnEnter, before the action finishes.
            word.state = stateToSet;
            
            Finish();
        }
    }
}
