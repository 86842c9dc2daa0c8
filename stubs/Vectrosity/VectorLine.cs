// Stand-in for Vectrosity's VectorLine: a line that keeps its points, colour, width, end cap and texture settings.
// Nothing is drawn; Destroy clears the caller's reference.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum EndCap { Front, Both, Mirror, Back, None }

    public class VectorLine
    {
        private static readonly Dictionary<string, EndCap> endCaps = new Dictionary<string, EndCap>();

        public string name;
        public List<Vector3> points3;
        public float lineWidth;
        public string endCap;
        public float textureScale;
        public float textureOffset;
        public Color color = Color.white;

        public VectorLine(string name, List<Vector3> points, float width)
        {
            this.name = name;
            points3 = points;
            lineWidth = width;
        }

        public void SetColor(Color color) { this.color = color; }
        public void Draw3DAuto() { }

        public static void SetEndCap(string name, EndCap capType, Texture2D lineTexture, Texture2D frontTexture)
        {
            endCaps[name] = capType;
        }

        public static void Destroy(ref VectorLine line) { line = null; }
    }
}
