/*
 * Keeps a Spline2D on a component that also runs in edit mode, and resamples a polyline at even
 * steps along its length.
 */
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
        // The step is the shortest segment's length, capped at 1000.
        float minLength = 1000;
        float pathLength = 0;
        for (int i = 0; i < points.Count - 1; i++)
        {
            float segmentLength = Vector3.Distance(points[i], points[i + 1]);
            pathLength += segmentLength;
            if (segmentLength < minLength)
            {
                minLength = segmentLength;
            }
        }
        // The path again with a point every minLength along it, from its first point.
        float start = 0;
        // The minLength/1000 margin keeps the end point when the length is a whole number of steps
        // despite float error. Example: (0,0),(2,0),(2,3) has step 2 and length 5, giving
        // (0,0),(2,0),(2,2).
        for (int n = 0, i = 0; n * minLength <= pathLength + minLength / 1000; n++)
        {
            // Stops at the last segment, so i+1 always stays in range.
            while (i < points.Count - 2 && n * minLength > start + Vector3.Distance(points[i], points[i + 1]))
            {
                start += Vector3.Distance(points[i], points[i + 1]);
                i++;
            }
            result.Add(Vector3.MoveTowards(points[i], points[i + 1], n * minLength - start));
        }
        return result;
    }
}
