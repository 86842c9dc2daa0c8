/*
 * Finishes the action a set number of frames after entry, using a coroutine that yields once per
 * frame. A count of zero or less finishes at once.
 */
using System.Collections;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.StateMachine)]
    [Tooltip("Delays a State from finishing by the specified frames. NOTE: Other actions continue, but FINISHED can't happen before Frames.")]
    public class WaitForFramesAction : FsmStateAction
    {
        [RequiredField]
        public FsmInt frames;

        public FsmEvent finishEvent;

        public override void Reset()
        {
            frames = 1;
            finishEvent = null;
        }

        public override void OnEnter()
        {
            if(frames.Value > 0)
            {
                StartCoroutine(WaitForFrames(frames.Value));
            }
            else
            {
                Finish();
            }
        }

        IEnumerator WaitForFrames(int framesLeft)
        {
            // A count of 2 yields twice (2 to 1, then 1 to 0) and then finishes. The do-while is
            // enough here because OnEnter already rules out counts below 1.
            do
            {
                framesLeft--;
                yield return null;
            }
            while(framesLeft > 0);

            Finish();
        }
    }
}
