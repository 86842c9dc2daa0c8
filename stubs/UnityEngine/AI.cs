// Stand-in for the engine's UnityEngine.AI: NavMesh and NavMeshAgent. The navigation mesh covers all space, so the
// nearest point on it is the point asked about; an agent warps where it is sent and keeps its velocity.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public partial class NavMeshAgent : Behaviour
    {
        public Vector3 velocity;

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            return true;
        }
    }
}
