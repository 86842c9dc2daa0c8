/*
 * Delivers a named event to one behavior tree on a target object within a single frame, choosing
 * the tree by group when the object carries several.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace HutongGames.PlayMaker.Action
{
	[ActionCategory("Behavior Designer")]
	[Tooltip("Sends an event to the specified behavior tree.")]
	public class SendEvent : FsmStateAction
	{
		[Tooltip("The GameObject that contains the behavior tree component")]
		public FsmOwnerDefault gameObject;
		[Tooltip("The group of the behavior tree")]
		public FsmInt group = 0;
		[Tooltip("The name of the event")]
		public FsmString eventName;

		private BehaviorTree behaviorTree;

		public override void Reset()
		{
			gameObject = null;
			group = 0;
			eventName = "";
		}

		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			// The first component is the default, and the group is compared only when there are
			// several; if none matches, the first one still receives the event.
			var behaviors = go.GetComponents<BehaviorTree>();
			behaviorTree = null;
			if (behaviors != null && behaviors.Length > 0) {
				behaviorTree = behaviors[0];
				if (behaviors.Length > 1) {
					for (int i = 0; i < behaviors.Length; ++i) {
						if (behaviors[i].Group == group.Value) {
							behaviorTree = behaviors[i];
							break;
						}
					}
				}
			}
			if (behaviorTree != null) behaviorTree.SendEvent(eventName.Value);
			Finish();
		}
	}
}
