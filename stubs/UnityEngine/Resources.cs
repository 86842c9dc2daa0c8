// Stand-in for the engine's UnityEngine.Resources: loads assets from the Resources folder beside the build output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void Reset() { registered.Clear(); loaded.Clear(); }
        internal static void Register(string path, Object asset) { registered[path] = asset; }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Object asset)) return Fit(asset, type);
            string file = FindFile(path);
            if (file == null) return null;
            string key = file + "|" + type.FullName;
            if (loaded.TryGetValue(key, out asset) && asset) return asset;
            asset = Make(file, type);
            if (asset != null) loaded[key] = asset;
            return asset;
        }

        static Object Fit(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static string FindFile(string path)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            // A name with its extension also finds the file here; Unity needs the extension left
            // out.
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name);
        }

        static Object Make(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            if (ext == ".json" && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                AssetJson.Fill(so, File.ReadAllText(file));
                asset = so;
            }
            else if (textExtensions.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllBytes(file));
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // A prefab gives a new empty object named after the file, with at most the
                // asked-for component, not Unity's saved contents.
                var go = new GameObject(name) { isAsset = true };
                if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) go.AddComponent(type);
                return Fit(go, type);
            }
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                // Other types come back blank, unlike Unity: the file's data is never read.
                asset = (Object)Activator.CreateInstance(type, true);
                World.RegisterAsset(asset);
            }
            else return null;
            asset.name = name;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type)
        {
            var found = registered.Where(p => p.Key == path || p.Key.StartsWith(path.TrimEnd('/') + "/")).Select(p => Fit(p.Value, type));
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
                found = found.Concat(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f)
                    .Select(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/'))
                    .Distinct().Select(p => Load(p, type)));
            return found.Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Done on return here, unlike Unity, where loading goes on after the call.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }

        /// <summary>
        /// Frees nothing here, unlike Unity, which unloads unreferenced assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
