/*
 * Sets an attachment or a color on one named slot of a Spine skeleton, either on entry or after a
 * delay. OnEnter resolves the target and caches its skeleton interface through Init, then calls Do
 * at once when delay is None or leaves OnUpdate to count it down. Do marks itself called, applies
 * the command and finishes the action.
 */
using Spine.Unity;
using UnityEngine;
using WelraNo.Spine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("Spine")]
    [Tooltip("")]
    public class SpineSlotAction : FsmStateAction {
        public enum CommandEnum {
            attachment,
            color
        }

        [RequiredField]
        [Tooltip("The GameObject with an AudioSource component.")]
        [CheckForComponent(typeof(ISkeletonAnimation))]
        public FsmOwnerDefault gameObject;

        [Tooltip("")]
        public CommandEnum command;

        [Tooltip("")]
        public string slotName;

        [Tooltip("")]
        public string attachmentName;

        [Tooltip("")]
        public FsmColor color;

        [Tooltip("")]
        public FsmFloat delay;

        public FsmBool enabled;

        /// <summary>
        /// called stops OnUpdate from running Do again once the delay has fired.
        /// </summary>
        bool called;
        float remainingDelay;
        GameObject go;

        GameObject lastGo;
        ISkeletonAnimation iSkeletonAnimation;

        void Init() {
            if (!go && lastGo != go) {
                return;
            }

            // The interfaces are fetched again on every entry, since OnEnter only gets here with a
            // live target.
            go.GetSpineInterfaces(out _, out iSkeletonAnimation, out _);

            lastGo = go;
        }

        public override void Reset() {
            slotName = "";
            attachmentName = "";
            delay = new FsmFloat { UseVariable = true };
            color = new FsmColor { UseVariable = true };
            enabled = new FsmBool { UseVariable = true };

            called = false;
            remainingDelay = 0;
        }

        public override void OnEnter() {
            go = Fsm.GetOwnerDefaultTarget(gameObject);

            if (!go) {
                Finish();
                return;
            }

            Init();

            called = false;

            if (delay.IsNone) {
                Do();
            } else {
                remainingDelay = delay.Value;
            }
        }

        public override void OnUpdate() {
            // Example: a delay of 0.5 with 0.2 second frames reaches -0.1 on the third update and
            // fires then; a delay of 0 still waits for the first update.
            if (!delay.IsNone && !called) {
                remainingDelay -= Time.deltaTime;
                if (remainingDelay <= 0) {
                    Do();
                }
            }
        }

        void Do() {
            called = true;

            if (iSkeletonAnimation!=null && iSkeletonAnimation.Skeleton!=null) {
                switch (command) {
                    case CommandEnum.attachment:
                        // An unset enabled always shows the attachment; false clears the slot by
                        // passing null.
                        if (enabled.IsNone) {
                            iSkeletonAnimation.Skeleton.SetAttachment(slotName, attachmentName);
                        } else {
                            if (enabled.Value) {
                                iSkeletonAnimation.Skeleton.SetAttachment(slotName, attachmentName);
                            } else {
                                iSkeletonAnimation.Skeleton.SetAttachment(slotName, null);
                            }
                        }
                        break;
                    case CommandEnum.color:
                        // An unknown slot name leaves the color untouched and logs no error.
                        var slot = iSkeletonAnimation.Skeleton.FindSlot(slotName);
                        if(slot!=null) {
                            slot.SetColor(color.Value);
                        }
                        break;
                }
            } else {
                Debug.LogError("No SkeletonAnimation component found!");
            }

            // Every path reaches this, so a missing skeleton logs an error and still ends the
            // action.
            Finish();
        }
    }
}
