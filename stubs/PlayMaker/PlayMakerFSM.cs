// Stand-in for PlayMaker's PlayMakerFSM component: hosts one Fsm, starts it, runs it each frame and takes events by name.
// Graphs are editor data, so the host builds them in code: AddState (the first added is the start state unless StartState says
// otherwise), AddTransition, AddGlobalTransition; variables come from FsmVariables.GetFsmX(name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    static readonly ConditionalWeakTable<Dictionary<string, FsmState>, PlayMakerFSM> builders = new ConditionalWeakTable<Dictionary<string, FsmState>, PlayMakerFSM>();
    Fsm fsm = new Fsm();

    public PlayMakerFSM() { fsm.owner = this; }

    public Fsm Fsm { get { return Own(); } }
    public FsmVariables FsmVariables { get { return Own().Variables; } }
    public string ActiveStateName { get { return Own().ActiveStateName; } }
    public string StartState { get { return Own().startState; } set { Own().startState = value; } }

    public void SendEvent(string eventName) { Own().Event(eventName); }

    public FsmState AddState(string name, params FsmStateAction[] actions)
    {
        Own().states.Add(name, new FsmState(name, actions, new Dictionary<string, string>()));
        builders.AddOrUpdate(fsm.states, this);
        if (fsm.startState == null) fsm.startState = name;
        return fsm.states[name];
    }

    public void AddTransition(string fromState, string eventName, string toState) { Own().states[fromState].transitions[eventName] = Known(toState); }

    public void AddGlobalTransition(string eventName, string toState) { Own().globalTransitions[eventName] = Known(toState); }

    string Known(string state)
    {
        if (!fsm.states.ContainsKey(state)) throw new ArgumentException("No state named " + state);
        return state;
    }

    void Start() { Own().Start(); }

    void Update() { Own().Update(); }

    // Instantiate copies the graph's data, but the states stay those of the FSM it came from; before its first use the copy takes
    // its own actions, as the engine would rebuild them from their saved fields: variables of the FSM become the copy's
    // variables of the same name, and objects in the source's hierarchy become their counterparts in the copy.
    Fsm Own()
    {
        if (fsm.owner == this) return fsm;
        fsm.owner = this;
        if (!builders.TryGetValue(fsm.states, out PlayMakerFSM source)) return fsm;
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [source] = this, [source.fsm] = fsm };
        foreach (NamedVariable v in source.fsm.Variables.variables)
            map[v] = fsm.Variables.variables.First(c => c.Name == v.Name && c.GetType() == v.GetType());
        Transform from = source.transform, to = transform;
        while (from.parent != null && to.parent != null) { from = from.parent; to = to.parent; }
        Pair(from, to, map);
        var states = new Dictionary<string, FsmState>();
        foreach (FsmState state in fsm.states.Values)
            states[state.Name] = new FsmState(state.Name, state.Actions.Select(a => Copy(a, map)).ToArray(), state.transitions);
        fsm.states = states;
        builders.AddOrUpdate(states, this);
        return fsm;
    }

    static FsmStateAction Copy(FsmStateAction action, Dictionary<object, object> map)
    {
        var copy = (FsmStateAction)Activator.CreateInstance(action.GetType(), true);
        Cloner.CopyFields(action, copy, map);
        return copy;
    }

    static void Pair(Transform from, Transform to, Dictionary<object, object> map)
    {
        map[from.gameObject] = to.gameObject;
        Component[] a = from.GetComponents<Component>(), b = to.GetComponents<Component>();
        for (int i = 0; i < Math.Min(a.Length, b.Length); i++) map[a[i]] = b[i];
        for (int i = 0; i < Math.Min(from.childCount, to.childCount); i++) Pair(from.GetChild(i), to.GetChild(i), map);
    }
}
