// Stand-in for PlayMaker's FsmStateAction (HutongGames.PlayMaker): the base of every action; the FSM calls OnEnter, OnUpdate until
// Finish, and OnExit; coroutines run on the owning PlayMakerFSM.
using System.Collections;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        internal bool finished;

        public Fsm Fsm { get; internal set; }
        public GameObject Owner { get { return Fsm?.GameObject; } }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }

        public void Finish() { finished = true; }

        public Coroutine StartCoroutine(IEnumerator routine) { return Fsm.owner.StartCoroutine(routine); }
        public void StopCoroutine(Coroutine routine) { Fsm.owner.StopCoroutine(routine); }
    }
}
