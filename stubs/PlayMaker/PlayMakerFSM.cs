// Stand-in for PlayMaker's PlayMakerFSM component: hosts one Fsm, starts it, runs it each frame and takes events by name; disabled,
// it stops, and it starts over when it runs again.
// Graphs are editor data, so the host builds them in code: AddState (the first added is the start state), AddTransition,
// AddGlobalTransition; variables come from FsmVariables.GetFsmX(name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    static readonly ConditionalWeakTable<FsmStateAction, PlayMakerFSM> builders = new ConditionalWeakTable<FsmStateAction, PlayMakerFSM>();
    Fsm fsm = new Fsm();

    public PlayMakerFSM() { fsm.owner = this; }

    public Fsm Fsm { get { return Own(); } }
    public FsmVariables FsmVariables { get { return Own().Variables; } }
    public string ActiveStateName { get { return Own().ActiveStateName; } }

    public void SendEvent(string eventName) { Own().Event(eventName); }

    public FsmState AddState(string name, params FsmStateAction[] actions)
    {
        Own().states.Add(name, new FsmState(name, actions));
        foreach (var action in actions) builders.AddOrUpdate(action, this);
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

    void OnDisable() { Own().Stop(); }

    // Instantiate copies the graph's data but not the actions (objects of the game's own types), so the copy's states still hold
    // the actions of the FSM it came from; before its first use the copy takes its own, as the engine would rebuild them from their
    // saved fields: variables of the FSM become the copy's variables of the same name, and objects in the source's hierarchy their
    // counterparts in the copy.
    Fsm Own()
    {
        if (fsm.owner == this) return fsm;
        fsm.owner = this;
        FsmStateAction first = fsm.states.Values.SelectMany(s => s.Actions).FirstOrDefault();
        if (first == null || !builders.TryGetValue(first, out PlayMakerFSM source) || source == this) return fsm;
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [source] = this, [source.fsm] = fsm };
        foreach (NamedVariable v in source.fsm.Variables.variables)
            map[v] = fsm.Variables.variables.First(c => c.Name == v.Name && c.GetType() == v.GetType());
        Transform from = source.transform, to = transform;
        while (from.parent != null && to.parent != null) { from = from.parent; to = to.parent; }
        Pair(from, to, map);
        foreach (FsmState state in fsm.states.Values)
        {
            state.Actions = state.Actions.Select(a => Copy(a, map)).ToArray();
            foreach (var action in state.Actions) builders.AddOrUpdate(action, this);
        }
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
