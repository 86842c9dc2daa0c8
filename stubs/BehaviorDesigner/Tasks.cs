// Stand-in for Behavior Designer's stock tasks (BehaviorDesigner.Runtime.Tasks): BehaviorTreeReference runs the trees of its external
// behaviours one after another inside the owning tree; StartFSM (the PlayMaker bridge) sends an event to a PlayMakerFSM and waits until
// a ResumeBehaviorTree action in it reports Success or Failure.

namespace BehaviorDesigner.Runtime.Tasks
{
    public class BehaviorTreeReference : Task
    {
        public ExternalBehavior[] externalBehaviors;
        Task child;
        int index;

        public override void OnStart()
        {
            index = 0;
            StartChild();
        }

        public override TaskStatus OnUpdate()
        {
            if (child == null) return TaskStatus.Success;
            TaskStatus status = child.OnUpdate();
            if (status == TaskStatus.Running) return status;
            EndChild();
            if (status == TaskStatus.Failure) return status;
            index++;
            StartChild();
            return child == null ? TaskStatus.Success : TaskStatus.Running;
        }

        public override void OnEnd() { EndChild(); }

        // The referenced tree's variables join the owning tree's unless it already has one of that name.
        void StartChild()
        {
            if (externalBehaviors == null || index >= externalBehaviors.Length || externalBehaviors[index] == null) return;
            BehaviorSource referenced = externalBehaviors[index].BehaviorSource;
            foreach (var v in referenced.Variables)
                if (Owner.source.GetVariable(v.Name) == null) Owner.source.Variables.Add(v.Copy());
            if (referenced.RootTask == null) return;
            child = referenced.RootTask.Copy();
            child.Bind(Owner);
            child.OnAwake();
            child.OnStart();
        }

        void EndChild()
        {
            if (child == null) return;
            Task ending = child;
            child = null;
            ending.OnEnd();
        }
    }

    public class StartFSM : Task
    {
        public PlayMakerFSM fsm;
        public string eventName;
        internal TaskStatus status;

        public override void OnStart()
        {
            status = TaskStatus.Running;
            BehaviorManager.instance.waitingFsms[fsm.Fsm] = this;
            fsm.SendEvent(eventName);
        }

        public override TaskStatus OnUpdate() { return status; }

        public override void OnEnd() { if (BehaviorManager.instance != null) BehaviorManager.instance.waitingFsms.Remove(fsm.Fsm); }
    }
}
