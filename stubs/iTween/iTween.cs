// Stand-in for iTween's path helpers (global class iTween): a Catmull-Rom curve through the given points, its
// length, a point at a fraction of it, and placing a transform there.
using UnityEngine;

public static class iTween
{
    public static float PathLength(Vector3[] path)
    {
        Vector3[] pts = ControlPoints(path);
        int steps = path.Length * 20;
        float length = 0f;
        Vector3 prev = Interp(pts, 0f);
        for (int i = 1; i <= steps; i++)
        {
            Vector3 p = Interp(pts, (float)i / steps);
            length += Vector3.Distance(prev, p);
            prev = p;
        }
        return length;
    }

    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        return Interp(ControlPoints(path), percent);
    }

    public static void PutOnPath(Transform target, Vector3[] path, float percent)
    {
        target.position = PointOnPath(path, percent);
    }

    /// <summary>The path with one extra point mirrored past each end, so the curve runs through every point.</summary>
    static Vector3[] ControlPoints(Vector3[] path)
    {
        var pts = new Vector3[path.Length + 2];
        System.Array.Copy(path, 0, pts, 1, path.Length);
        pts[0] = path[0] + (path[0] - path[1]);
        pts[pts.Length - 1] = path[path.Length - 1] + (path[path.Length - 1] - path[path.Length - 2]);
        return pts;
    }

    static Vector3 Interp(Vector3[] pts, float t)
    {
        int sections = pts.Length - 3;
        int current = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
        if (current < 0) current = 0;
        float u = t * sections - current;
        Vector3 a = pts[current], b = pts[current + 1], c = pts[current + 2], d = pts[current + 3];
        return .5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }
}
