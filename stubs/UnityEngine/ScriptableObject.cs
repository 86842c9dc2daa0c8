// Stand-in for the engine's UnityEngine.ScriptableObject and TextAsset: data assets.
using System;
using System.Text;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public ScriptableObject() { World.RegisterAsset(this); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            World.Call(so, "Awake");
            World.Call(so, "OnEnable");
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public partial class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); World.RegisterAsset(this); }
        internal TextAsset(byte[] bytes) { data = bytes; World.RegisterAsset(this); }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public override string ToString() { return text; }
    }
}
