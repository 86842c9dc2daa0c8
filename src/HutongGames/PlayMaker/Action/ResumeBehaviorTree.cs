/*
 * Hands the FSM's outcome back to the behavior tree waiting on it: the success flag becomes
 * Success or Failure for the Behavior Designer manager, and the action finishes at once.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace HutongGames.PlayMaker.Action
{
	[ActionCategory("Behavior Designer")]
	[Tooltip("Resumes an already executing behavior tree.")]
	public class ResumeBehaviorTree : FsmStateAction
	{
		[Tooltip("Was the FSM a success?")]
		[RequiredField]
		public FsmBool success;
		
		public override void Reset()
		{
			success = false;
		}

		public override void OnEnter()
		{
			BehaviorManager_PlayMaker.PlayMakerFinished(BehaviorManager.instance, this.Fsm, (success.Value ? TaskStatus.Success : TaskStatus.Failure));
			Finish();
		}
	}
}
