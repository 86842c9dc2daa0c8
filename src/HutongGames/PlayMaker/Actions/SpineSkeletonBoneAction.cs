/*
 * Writes chosen settings onto the SkeletonUtilityBone of a target object once and finishes in the
 * same frame. Each setting is applied only when its variable is not None, so fields left unset
 * keep the bone's current values.
 */
using Spine.Unity;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("Spine")]
    [Tooltip("")]
    public class SpineSkeletonBoneAction : FsmStateAction {
        [RequiredField]
        [CheckForComponent(typeof(SkeletonUtilityBone))]
        [Tooltip("")]
        public FsmOwnerDefault gameObject;

        public FsmBool setMode;
        public SkeletonUtilityBone.Mode mode;
        public FsmBool position;
        public FsmBool zPosition;
        public FsmBool rotation;
        public FsmBool scale;
        public FsmFloat overrideAlpha;

        SkeletonUtilityBone skeletonUtilityBone;
        GameObject go;

        public override void Reset() {
            // Marking each field as using a variable, with none chosen, makes it None, which
            // OnEnter reads as leaving that setting unchanged.
            setMode = new FsmBool { UseVariable = true };
            position = new FsmBool { UseVariable = true };
            zPosition = new FsmBool { UseVariable = true };
            rotation = new FsmBool { UseVariable = true };
            scale = new FsmBool { UseVariable = true };
            overrideAlpha = new FsmFloat { UseVariable = true };
        }

        public override void OnEnter() {
            go = Fsm.GetOwnerDefaultTarget(gameObject);

            // A missing target skips every setter, but the action still finishes.
            if (go) {
                skeletonUtilityBone = go.GetComponent<SkeletonUtilityBone>();
                // Set properties
                if (!setMode.IsNone && setMode.Value) {
                    skeletonUtilityBone.mode = mode;
                }
                if (!position.IsNone) {
                    skeletonUtilityBone.position = position.Value;
                }
                if (!zPosition.IsNone) {
                    skeletonUtilityBone.zPosition = zPosition.Value;
                }
                if (!rotation.IsNone) {
                    skeletonUtilityBone.rotation = rotation.Value;
                }
                if (!scale.IsNone) {
                    skeletonUtilityBone.scale = scale.Value;
                }
                if (!overrideAlpha.IsNone) {
                    skeletonUtilityBone.overrideAlpha = overrideAlpha.Value;
                }
            }

            Finish();
        }
    }
}
