// Stand-in for the engine's rendering side: Renderer and its kinds (SpriteRenderer, MeshRenderer, LineRenderer,
// ParticleSystemRenderer), TextMesh, Material, Shader property ids, Texture, Texture2D, Sprite, Mesh, MeshFilter,
// and SortingLayer. They keep what is set and give it back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        // The same name always gives the same id.
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public partial class Material : Object
    {
        private readonly Dictionary<int, object> properties = new Dictionary<int, object>();

        public Color color
        {
            get { return properties.TryGetValue(Shader.PropertyToID("_Color"), out object c) ? (Color)c : Color.white; }
            set { SetColor(Shader.PropertyToID("_Color"), value); }
        }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { properties[nameID] = value; }
        public float GetFloat(string name) { return properties.TryGetValue(Shader.PropertyToID(name), out object f) ? (float)f : 0f; }
        public void SetColor(int nameID, Color value) { properties[nameID] = value; }
        public void SetTexture(string name, Texture value) { properties[Shader.PropertyToID(name)] = value; }

        public Texture GetTexture(string name)
        {
            return properties.TryGetValue(Shader.PropertyToID(name), out object t) ? (Texture)t : null;
        }
    }

    public static class SortingLayer
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int> { { "Default", 0 } };

        public static int NameToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count;
            return id;
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
        public int sortingLayerID;
        private Material instance;

        public string sortingLayerName { set { sortingLayerID = SortingLayer.NameToID(value); } }

        // The renderer's own material, made on first use as the engine makes an instance.
        public Material material
        {
            // The first read gives a blank Material, not a copy of a shared material as in the
            // engine.
            get { return instance ? instance : (instance = new Material()); }
            set { instance = value; }
        }

        // A unit box around the object, scaled with it.
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            // Uses size even with a sprite set, where the engine's default Simple draw mode takes
            // the box from the sprite and ignores size.
            get { return new Bounds(transform.position, Vector3.Scale(new Vector3(size.x, size.y, 0f), transform.lossyScale)); }
        }
    }

    public class LineRenderer : Renderer
    {
        private readonly List<Vector3> positions = new List<Vector3> { Vector3.zero, Vector3.zero };

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        /// <summary>
        /// Does nothing here; the engine uploads the set pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        // One unit square, as a 100-pixel sprite at 100 pixels per unit.
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); } }
    }

    public class Mesh : Object
    {
        private Vector3[] verts = new Vector3[0];
        private Color[] cols = new Color[0];

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }
    }

    public class MeshFilter : Component
    {
        private Mesh instance;

        public Mesh mesh
        {
            // The first read gives an empty Mesh, not a copy of a shared mesh as in the engine.
            get { return instance ? instance : (instance = new Mesh()); }
            set { instance = value; }
        }
    }
}
