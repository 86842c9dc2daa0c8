// Stand-in for Behavior Designer's trees (BehaviorDesigner.Runtime): BehaviorSource (root task and variables), the ExternalBehavior
// asset, and the Behavior/BehaviorTree component that runs a copy of its root task each frame, through the BehaviorManager, until it
// returns Success or Failure. A tree is built in code: a BehaviorSource with RootTask and Variables, given by SetBehaviorSource or an
// ExternalBehavior.
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public class BehaviorSource
    {
        public Task RootTask { get; set; }
        public List<SharedVariable> Variables { get; private set; } = new List<SharedVariable>();

        public SharedVariable GetVariable(string name) { return Variables.Find(v => v.Name == name); }

        public void SetVariable(string name, SharedVariable item)
        {
            item.Name = name;
            int i = Variables.FindIndex(v => v.Name == name);
            if (i >= 0) Variables[i] = item; else Variables.Add(item);
        }

        internal BehaviorSource Copy()
        {
            var copy = new BehaviorSource { RootTask = RootTask?.Copy() };
            foreach (var v in Variables) copy.Variables.Add(v.Copy());
            return copy;
        }
    }

    public abstract class ExternalBehavior : ScriptableObject
    {
        public BehaviorSource BehaviorSource { get; set; } = new BehaviorSource();
        public void SetVariable(string name, SharedVariable item) { BehaviorSource.SetVariable(name, item); }
    }

    public class ExternalBehaviorTree : ExternalBehavior { }

    public abstract class Behavior : MonoBehaviour
    {
        internal BehaviorSource source = new BehaviorSource();
        ExternalBehavior externalBehavior;
        [NonSerialized] Task running;
        readonly Dictionary<string, List<System.Action>> events = new Dictionary<string, List<System.Action>>();

        public bool StartWhenEnabled { get; set; } = true;
        public int Group { get; set; }

        // The tree takes its own copy of the asset's tasks and variables.
        public ExternalBehavior ExternalBehavior
        {
            get { return externalBehavior; }
            set { externalBehavior = value; source = value != null ? value.BehaviorSource.Copy() : new BehaviorSource(); }
        }

        public void SetBehaviorSource(BehaviorSource behaviorSource) { source = behaviorSource; }

        public void SetVariableValue(string name, object value)
        {
            var variable = source.GetVariable(name);
            if (variable != null) variable.SetValue(value is SharedVariable shared ? shared.GetValue() : value);
            else if (value is SharedVariable item) source.SetVariable(name, item);
            else Debug.LogError("The behavior tree " + this.name + " has no variable named " + name);
        }

        /// <summary>
        /// In this stub only the root task is checked, so a task of type T anywhere below the root
        /// gives null; Behavior Designer's FindTask searches every task of the tree and returns the
        /// first of that type.
        /// </summary>
        public T FindTask<T>() where T : Task { return source.RootTask as T; }

        public void RegisterEvent(string name, System.Action handler)
        {
            if (!events.TryGetValue(name, out var handlers)) events[name] = handlers = new List<System.Action>();
            handlers.Add(handler);
        }

        public void SendEvent(string name)
        {
            if (events.TryGetValue(name, out var handlers))
                foreach (var handler in handlers.ToArray()) handler();
        }

        public void EnableBehavior()
        {
            if (running != null || source.RootTask == null) return;
            running = source.RootTask.Copy();
            running.Bind(this);
            BehaviorManager.Add(this);
            running.OnAwake();
            running.OnStart();
        }

        public void DisableBehavior()
        {
            if (running == null) return;
            Task ending = running;
            running = null;
            BehaviorManager.Remove(this);
            ending.OnEnd();
        }

        public void Start() { if (StartWhenEnabled) EnableBehavior(); }

        void OnEnable() { if (StartWhenEnabled) EnableBehavior(); }

        void OnDisable() { DisableBehavior(); }

        void OnDestroy() { DisableBehavior(); }

        internal void Tick()
        {
            if (running == null || running.OnUpdate() == TaskStatus.Running) return;
            DisableBehavior();
        }
    }

    public class BehaviorTree : Behavior { }

    // Runs every enabled tree once a frame, then steps the navigation agents; made when the first tree starts.
    public class BehaviorManager : MonoBehaviour
    {
        public static BehaviorManager instance;
        readonly List<Behavior> trees = new List<Behavior>();
        internal readonly Dictionary<HutongGames.PlayMaker.Fsm, StartFSM> waitingFsms = new Dictionary<HutongGames.PlayMaker.Fsm, StartFSM>();

        internal static void Add(Behavior tree)
        {
            if (instance == null) instance = new GameObject("Behavior Manager").AddComponent<BehaviorManager>();
            instance.trees.Add(tree);
        }

        internal static void Remove(Behavior tree) { if (instance != null) instance.trees.Remove(tree); }

        void Update()
        {
            foreach (var tree in trees.ToArray())
                if (trees.Contains(tree)) tree.Tick();
            UnityEngine.AI.NavMeshAgent.SteerAll(Time.deltaTime);
        }
    }

    // Stand-in for the PlayMaker bridge: a ResumeBehaviorTree action hands its FSM's outcome to the StartFSM task waiting on it.
    public static class BehaviorManager_PlayMaker
    {
        public static void PlayMakerFinished(BehaviorManager manager, HutongGames.PlayMaker.Fsm fsm, TaskStatus status)
        {
            if (manager != null && manager.waitingFsms.TryGetValue(fsm, out var task)) task.status = status;
        }
    }
}
