// Stand-in for the engine's NavMeshAgent.isOnNavMesh: the navigation mesh covers all space, so an enabled agent on an active
// object stands on it.
namespace UnityEngine.AI
{
    public partial class NavMeshAgent
    {
        public bool isOnNavMesh { get { return enabled && gameObject.activeInHierarchy; } }
    }
}
