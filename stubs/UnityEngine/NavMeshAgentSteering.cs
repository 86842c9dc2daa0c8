// Stand-in for the engine's navigation steering (UnityEngine.AI.NavMeshAgent): an agent given a destination moves straight
// towards it at its speed, on the whole-space navigation mesh. The engine moves agents itself; here the BehaviorManager, whose
// movement tasks are what set destinations, steps them once a frame.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public partial class NavMeshAgent
    {
        static readonly List<NavMeshAgent> steering = new List<NavMeshAgent>();
        bool hasPath;

        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }
        public Vector3 destination { get; private set; }
        public bool pathPending { get { return false; } }
        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, destination) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            if (!steering.Contains(this)) steering.Add(this);
            return true;
        }

        internal static void SteerAll(float deltaTime)
        {
            steering.RemoveAll(a => a == null);
            foreach (var agent in steering.ToArray())
            {
                if (!agent.enabled || !agent.gameObject.activeInHierarchy || agent.isStopped || !agent.hasPath) { agent.velocity = Vector3.zero; continue; }
                Vector3 from = agent.transform.position;
                agent.transform.position = Vector3.MoveTowards(from, agent.destination, agent.speed * deltaTime);
                agent.velocity = deltaTime > 0f ? (agent.transform.position - from) / deltaTime : Vector3.zero;
            }
        }
    }
}
