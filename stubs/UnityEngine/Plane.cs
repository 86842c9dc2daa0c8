// Stand-in for the engine's UnityEngine.Plane: a plane in 3D space by its normal and distance from the origin.
namespace UnityEngine
{
    public partial struct Plane
    {
        Vector3 n;
        float d;
        public Plane(Vector3 inNormal, Vector3 inPoint) { n = inNormal.normalized; d = -Vector3.Dot(n, inPoint); }
        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(n, point) + d; }
    }
}
