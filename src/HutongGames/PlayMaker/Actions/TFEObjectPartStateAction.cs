/*
 * Branches an FSM on whether a TFEGPObjectPart's partState equals targetState. It fires the equal
 * event on a match, and the different event otherwise. The check happens once in OnEnter, after
 * which the action finishes.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFEObjectPartStateAction : FsmStateAction {

        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(TFEGPObjectPart))]
        public FsmOwnerDefault gameObject;

        private GameObject go;
        private TFEGPObjectPart part;

        public global::TFE.EnemyState targetState;

        public FsmEvent equal;
        public FsmEvent different;

        public override void Reset() {
            equal = null;
            different = null;
        }

        public override void OnEnter() {
            // Returns the owner or the object set in the inspector; a missing object ends the
            // action without firing either event.
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!go) {
                Finish();
                return;
            }

            part = go.GetComponent<TFEGPObjectPart>();

            // Exactly one of the two events is fired for each entry into the state.
            if(part.partState == targetState) {
                Fsm.Event(equal);

            }
            else {
                Fsm.Event(different);

            }

            Finish();
        }
    }
}
