// Stand-in for PlayMaker's Fsm and FsmState (HutongGames.PlayMaker): the state machine that a PlayMakerFSM runs: named states holding
// actions, transitions by event name (from one state or from any), named variables; OnEnter on entry, OnUpdate each frame until an
// action finishes, OnExit on leaving; when every action of a state has finished, the FINISHED event is sent.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmState
    {
        internal FsmState(string name, FsmStateAction[] actions)
        {
            Name = name;
            Actions = actions;
        }
        public string Name { get; private set; }
        public FsmStateAction[] Actions { get; internal set; }
        internal Dictionary<string, string> transitions = new Dictionary<string, string>();
    }

    [Serializable]
    public class Fsm
    {
        // Instantiate copies the fields an FSM's data lives in (its actions excepted: PlayMakerFSM copies those) and leaves out the
        // run-time ones.
        internal Dictionary<string, FsmState> states = new Dictionary<string, FsmState>();
        internal Dictionary<string, string> globalTransitions = new Dictionary<string, string>();
        internal string startState;
        [NonSerialized] internal PlayMakerFSM owner;
        [NonSerialized] FsmState active;
        [NonSerialized] int entries;
        [NonSerialized] bool started;

        public string Name { get; set; } = "FSM";
        public FsmVariables Variables { get; private set; } = new FsmVariables();
        public GameObject GameObject { get { return owner != null ? owner.gameObject : null; } }
        public string ActiveStateName { get { return active?.Name; } }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null) return null;
            return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null) Event(fsmEvent.Name);
        }

        public void Event(string eventName)
        {
            if (!started) Start();
            string target;
            if (active == null || eventName == null) return;
            if (!active.transitions.TryGetValue(eventName, out target) && !globalTransitions.TryGetValue(eventName, out target)) return;
            int entry = entries;
            foreach (var action in active.Actions) action.OnExit();
            if (entry == entries) Enter(states[target]);
        }

        internal void Start()
        {
            if (started) return;
            started = true;
            foreach (var state in states.Values)
                foreach (var action in state.Actions) Prepare(action);
            if (startState != null) Enter(states[startState]);
        }

        // A disabled FSM leaves its state; enabled again, it starts over from the start state.
        internal void Stop()
        {
            if (!started) return;
            started = false;
            FsmState leaving = active;
            active = null;
            entries++;
            if (leaving != null) foreach (var action in leaving.Actions) action.OnExit();
        }

        internal void Update()
        {
            if (!started) Start();
            if (active == null) return;
            int entry = entries;
            foreach (var action in active.Actions)
            {
                if (action.finished) continue;
                action.OnUpdate();
                if (entry != entries) return;
            }
            CheckFinished(entry);
        }

        // Each entry into a state is numbered, so a transition made by an action (even back into the same state) ends the loop that
        // was running the state left behind.
        void Enter(FsmState state)
        {
            active = state;
            int entry = ++entries;
            foreach (var action in state.Actions) action.finished = false;
            foreach (var action in state.Actions)
            {
                action.OnEnter();
                if (entry != entries) return;
            }
            CheckFinished(entry);
        }

        void CheckFinished(int entry)
        {
            foreach (var action in active.Actions)
                if (!action.finished) return;
            if (entry == entries) Event("FINISHED");
        }

        // The engine never leaves a serialized field of these types empty, so an action built in code gets blank ones too; a
        // variable-only field ([UIHint(UIHint.Variable)]) left unset names no variable, so it is None.
        void Prepare(FsmStateAction action)
        {
            action.Fsm = this;
            for (Type t = action.GetType(); t != typeof(FsmStateAction); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = field.FieldType;
                    bool blank = typeof(NamedVariable).IsAssignableFrom(ft) || ft == typeof(FsmOwnerDefault) || ft == typeof(FsmAnimationCurve);
                    if (!blank || ft.IsAbstract || field.GetValue(action) != null) continue;
                    object made = Activator.CreateInstance(ft);
                    if (made is NamedVariable v) v.UseVariable = field.GetCustomAttribute<UIHintAttribute>()?.Hint == UIHint.Variable;
                    field.SetValue(action, made);
                }
        }
    }
}
