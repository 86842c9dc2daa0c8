// Stand-in for the engine's UnityEngine.RaycastHit: what a ray cast by Physics.Raycast struck.
namespace UnityEngine
{
    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }
}
