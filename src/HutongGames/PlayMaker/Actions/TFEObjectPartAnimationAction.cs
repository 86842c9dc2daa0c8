/*
 * Plays the chosen Spine animation state on the TFEGPObjectPart of the target object and finishes
 * in the same OnEnter. If no target resolves, it finishes without doing anything.
 */
namespace HutongGames.PlayMaker.Actions {
    using UnityEngine;

    [ActionCategory("TFE")]
    [Tooltip("")]
    public class TFEObjectPartAnimationAction : FsmStateAction {

        [RequiredField]
        [Tooltip("")]
        [CheckForComponent(typeof(TFEGPObjectPart))]
        public FsmOwnerDefault gameObject;

        public TFESpineAnimation.AnimationState animation;

        private GameObject go;

        // state
        private TFEGPObjectPart objectPart;
        private float delayCountdown;

        private bool fired;

        public override void Reset() {

        }

        public override void OnEnter() {
            // Resolves either the FSM owner or the object picked in the inspector.
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            // Unity's bool conversion treats a null or destroyed GameObject as false.
            if (!go) {
                Finish();
                return;
            }

            objectPart = go.GetComponent<TFEGPObjectPart>();
            // The part needs to be on the target object itself, because GetComponent does not
            // search children.
            objectPart.PlayAnimation(animation);

            Finish();
        }

        public override void OnUpdate() { }

        public override void OnExit() {}
    }
}
