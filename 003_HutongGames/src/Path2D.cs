using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class Path2D : MonoBehaviour
{
    public Spline2D spline2D = new Spline2D();

    private void Awake()
    {
        // Also runs in edit mode; ensures spline2D is never null afterwards.
        if (spline2D == null)
        {
            spline2D = new Spline2D();
        }
    }

    public List<Vector3> NormalizePath(List<Vector3> points)
    {
        List<Vector3> result = new List<Vector3>();
        float minLength = 1000;
        float pathLength = 0;
        for (int i = 0; i < points.Count - 1; i++)
        {
            float tmp = Vector3.Distance(points[i], points[i + 1]);
            pathLength += tmp;
            if (tmp < minLength)
            {
                minLength = tmp;
            }
        }
        return result;
    }
}
