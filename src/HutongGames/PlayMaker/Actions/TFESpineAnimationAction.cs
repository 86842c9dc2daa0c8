/*
 * Drives a TFESpineAnimation on the target object once and finishes. It either sets a regular
 * animation state or plays an antiradar state, depending on the chosen Action.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    public class TFESpineAnimationAction : FsmStateAction {

        public enum Action {
            Animation,
            Antiradar
        }

        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(TFESpineAnimation))]
        public FsmOwnerDefault gameObject;

        public Action action;

        private GameObject go;
        private TFESpineAnimation spineAnimation;

        // animation
        public global::TFESpineAnimation.AnimationState stateToPlay;

        // Antiradar
        public global::TFESpineAnimation.AntiradarState antiradarState;

        public override void Reset() {
        }

        public override void OnEnter() {
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!go) {
                Finish();
                return;
            }

            // The component must be on the target object itself, because GetComponent does not
            // search children.
            spineAnimation = go.GetComponent<TFESpineAnimation>();

            switch (action) {
                case Action.Animation:

                    // The animation is requested with the Set command.
                    spineAnimation.PlayAnimation(stateToPlay, global::TFESpineAnimation.SpineCommand.Set);

                    break;
                case Action.Antiradar:

                    // Only antiradarState is used on this path; stateToPlay is ignored.
                    spineAnimation.PlayAntiradar(antiradarState);

                    break;
            }


            Finish();
        }
    }
}
