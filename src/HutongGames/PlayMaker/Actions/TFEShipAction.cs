/*
 * Applies a ship command to the TFEGPShip on the target object and finishes. Destroy is the only
 * command.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFEShipAction : FsmStateAction {
        public enum Action {
            Destroy
        }

        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(TFEGPShip))]
        public FsmOwnerDefault gameObject;

        private GameObject go;
        private TFEGPShip ship;

        public Action action;

        public override void Reset() {
        }

        public override void OnEnter() {
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!go) {
                Finish();
                return;
            }

            ship = go.GetComponent<TFEGPShip>();

            switch(action) {
                case Action.Destroy:

                    // Destroy passes false to DestroyObject.
                    ship.DestroyObject(false);

                    break;
            }

            Finish();
        }
    }
}
