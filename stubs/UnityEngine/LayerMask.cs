// Stand-in for the engine's UnityEngine.LayerMask: layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct LayerMask
    {
        static readonly string[] names = new string[32];
        /// <summary>
        /// Only built-in layers are named; other names give -1.
        /// </summary>
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }
}
