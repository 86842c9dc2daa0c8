/*
 * Drives an AnimateSprite component on the owner from a state machine. On entry it subscribes to
 * the component's state-change event and issues one Play, Stop or Pause command. While the state
 * is active, Play, Pause and Complete reports become the assigned FSM events. The action never
 * calls Finish, so the state is left only through one of those events or another transition.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Narrator")]
    [Tooltip("Set narrator's languages.")]
    public class AnimateSpriteAction : FsmStateAction
    {
        public enum CommandEnum
        {
            Play,
            Stop,
            Pause
        }

        [RequiredField]
        [Tooltip("The GameObject.")]
        public FsmOwnerDefault gameObject;

        public CommandEnum command;

        public FsmEvent OnPlay;

        public FsmEvent OnPause;

        public FsmEvent OnComplete;

        /// <summary>
        /// Cached in OnEnter so that OnExit removes the same handler from the same component.
        /// </summary>
        private AnimateSprite animateSprite;
        private GameObject go;

        public override void Reset()
        {
            OnPlay = null;
            OnPause = null;
            OnComplete = null;
        }

        public override void OnEnter()
        {
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            animateSprite = go.GetComponent<AnimateSprite>();

            if(animateSprite)
            {
                // Subscribing before the command means a state change reported while the command
                // runs still reaches the handler. OnExit removes it so that a later report cannot
                // fire events into a state that is no longer active.
                animateSprite.OnStateChanged += OnStateChanged;

                switch(command)
                {
                    case CommandEnum.Play:
                        animateSprite.Play();
                        break;
                    case CommandEnum.Stop:
                        animateSprite.Stop();
                        break;
                    case CommandEnum.Pause:
                        animateSprite.Pause();
                        break;
                }
            }
            else
                Debug.LogWarning("AnimateSprite NOT FOUND");
        }

        public override void OnExit()
        {
            if(animateSprite)
            {
                animateSprite.OnStateChanged -= OnStateChanged;
            }
            else
                Debug.LogWarning("AnimateSprite NOT FOUND");
        }

        /// <summary>
        /// Reports other than Play, Pause and Complete fall through the switch and are ignored, and
        /// a report whose event is unassigned is skipped.
        /// </summary>
        void OnStateChanged(AnimateSprite.AnimateState animateSpriteState)
        {
            switch(animateSpriteState)
            {
                case AnimateSprite.AnimateState.Play:

                    if(OnPlay != null)
                    {
                        Fsm.Event(OnPlay);
                    }

                    break;

                case AnimateSprite.AnimateState.Pause:

                    if(OnPause != null)
                    {
                        Fsm.Event(OnPause);
                    }

                    break;

                case AnimateSprite.AnimateState.Complete:

                     if(OnComplete != null) Fsm.Event(OnComplete);

                    break;
            }
        }
    }
}
