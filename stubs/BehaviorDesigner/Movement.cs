// Stand-in for Behavior Designer's movement and formation packs: NavMeshMovement steers the object's NavMeshAgent towards a
// destination; NavMeshFormationGroup keeps a group in formation: the tree whose Leader is empty leads (index 0), every tree naming it
// as Leader follows in the order it started, and each agent heads for its TargetPosition one second of speed ahead.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Movement;
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    public abstract class NavMeshMovement : Task
    {
        public SharedFloat speed = 10;
        public SharedFloat arriveDistance = 0.2f;
        protected NavMeshAgent navMeshAgent;

        public override void OnAwake() { navMeshAgent = gameObject.GetComponent<NavMeshAgent>(); }

        public override void OnStart()
        {
            navMeshAgent.speed = speed.Value;
            navMeshAgent.isStopped = false;
        }

        protected bool SetDestination(Vector3 destination)
        {
            navMeshAgent.isStopped = false;
            return navMeshAgent.SetDestination(destination);
        }

        protected bool HasArrived() { return !navMeshAgent.pathPending && navMeshAgent.remainingDistance <= arriveDistance.Value; }

        public override void OnEnd() { if (navMeshAgent != null && navMeshAgent.enabled) navMeshAgent.isStopped = true; }

        public override void OnReset()
        {
            speed = 10;
            arriveDistance = 0.2f;
        }
    }
}

namespace BehaviorDesigner.Runtime.Formations.Tasks
{
    public abstract class NavMeshFormationGroup : NavMeshMovement
    {
        static readonly Dictionary<GameObject, List<NavMeshFormationGroup>> groups = new Dictionary<GameObject, List<NavMeshFormationGroup>>();
        public SharedGameObject leader;
        GameObject joined;

        protected abstract Vector3 TargetPosition(int index, float zLookAhead);

        public override void OnStart()
        {
            base.OnStart();
            joined = leader.Value;
            if (joined == null) return;
            if (!groups.TryGetValue(joined, out var members)) groups[joined] = members = new List<NavMeshFormationGroup>();
            members.Add(this);
        }

        public override TaskStatus OnUpdate()
        {
            int index = joined != null ? groups[joined].IndexOf(this) + 1 : 0;
            SetDestination(TargetPosition(index, speed.Value));
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            if (joined != null && groups.TryGetValue(joined, out var members) && members.Remove(this) && members.Count == 0) groups.Remove(joined);
            joined = null;
        }

        public override void OnReset()
        {
            base.OnReset();
            leader = null;
        }
    }
}
