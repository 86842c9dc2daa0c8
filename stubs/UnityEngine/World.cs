// Stand-in for the engine's object registry and life cycle: which objects live, and when their messages are called.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// This stub sends one Layout event, then the input events, then Repaint; Unity also sends a
    /// Layout event ahead of each input event.
    /// </summary>
    internal static class World
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> assets = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static int buildingAssets;
        internal static void Register(GameObject go) { objects.Add(go); go.isAsset = buildingAssets > 0; }
        internal static void RegisterAsset(Object asset) { assets.Add(asset); }
        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !g.destroyed && !g.transform.root.gameObject.isAsset).ToArray(); }

        internal static string PathOf(GameObject go)
        {
            return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return LiveObjects().Where(g => includeInactive || g.activeInHierarchy);
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                return LiveObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(type));
            return assets.Where(a => !a.destroyed && type.IsInstanceOfType(a));
        }

        // Runs the life cycle only for objects in a scene (not prefab assets) that are active in the hierarchy.
        internal static bool Runs(GameObject go) { return !go.destroyed && go.activeInHierarchy && !go.transform.root.gameObject.isAsset; }

        internal static Component Attach(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && go.transformValue != null)
            {
                if (type == go.transformValue.GetType()) return go.transformValue;
                var replacement = (Transform)Activator.CreateInstance(type, true);
                replacement.owner = go;
                replacement.TakeOver(go.transformValue);
                go.components[go.components.IndexOf(go.transformValue)] = replacement;
                go.transformValue = replacement;
                return replacement;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            if (c is Transform t) go.transformValue = t;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && go.GetComponent(needed) == null) Attach(go, needed);
            if (c is MonoBehaviour mb && Runs(go)) Wake(mb);
            return c;
        }

        // While a scene is built, Awake and OnEnable wait until all its objects exist, as in a loaded scene.
        internal static int deferWake;

        internal static void WakeAll()
        {
            foreach (GameObject go in objects.ToArray())
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.destroyed && Runs(go)) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (deferWake > 0) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (!mb.destroyed && mb.enabledValue && !mb.onEnableCalled && Runs(mb.gameObject)) { mb.onEnableCalled = true; Call(mb, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.transform.root.gameObject.isAsset || wasActive == go.activeInHierarchy) return;
            if (go.activeInHierarchy) Activate(go); else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (ParticleSystem ps in go.components.OfType<ParticleSystem>()) if (ps.main.playOnAwake) ps.Play();
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed && Runs(go)) Wake(mb);
            foreach (Transform child in go.transform.Cast<Transform>().ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                Sleep(mb);
                Scheduler.StopAll(mb);
            }
            foreach (Transform child in go.transform.Cast<Transform>().ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.owner == null || !Runs(b.owner)) return;
            if (b.enabledValue) Wake(mb); else Sleep(mb);
        }

        internal static void QueueDestroy(Object obj, float at) { doomed.Add(new KeyValuePair<Object, float>(obj, at)); }

        internal static void DestroyDue()
        {
            var due = doomed.Where(p => p.Value <= Time.time).ToList();
            doomed.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) if (p.Key) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyTree(go);
                    go.transform.Detach();
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        Sleep(mb);
                        if (mb.awoken) Call(mb, "OnDestroy");
                        Scheduler.StopAll(mb);
                        Scheduler.CancelInvoke(mb, null);
                    }
                    c.destroyed = true;
                    c.owner?.components.Remove(c);
                    break;
                default:
                    if (obj is ScriptableObject so) Call(so, "OnDestroy");
                    obj.destroyed = true;
                    assets.Remove(obj);
                    break;
            }
        }

        // The parent ends first; a child that its OnDestroy moves elsewhere lives on.
        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Sleep(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                    Scheduler.StopAll(mb);
                    Scheduler.CancelInvoke(mb, null);
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.Cast<Transform>().ToArray()) DestroyTree(child.gameObject);
        }

        internal static void DestroyAll(bool keepKept)
        {
            foreach (GameObject root in objects.Where(g => g.transform.parent == null && !g.destroyed).ToArray())
                if (!(keepKept && (root.keptOnLoad || root.isAsset))) DestroyNow(root);
            if (keepKept) return;
            foreach (Object a in assets.ToArray()) a.destroyed = true;
            assets.Clear();
            doomed.Clear();
        }

        // The running behaviours, in the order they were added.
        internal static List<MonoBehaviour> Running()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (Runs(go))
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb && mb.enabledValue && !mb.destroyed) list.Add(mb);
            return list.OrderBy(mb => OrderOf(mb.GetType())).ToList();
        }

        // [DefaultExecutionOrder] puts a script before (negative) or after (positive) the others.
        static int OrderOf(Type type)
        {
            var a = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
            return a != null ? a.order : 0;
        }

        internal static void StartNew(List<MonoBehaviour> running)
        {
            foreach (MonoBehaviour mb in running)
                if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    object r = Call(mb, "Start");
                    if (r is System.Collections.IEnumerator e) Scheduler.Start(mb, e);
                }
        }

        internal static void CallEach(List<MonoBehaviour> running, string message)
        {
            foreach (MonoBehaviour mb in running)
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, message);
        }

        // After the frame is drawn OnGUI hears a Layout event, this frame's input events, then Repaint.
        internal static void CallGui(List<Event> input)
        {
            var events = new List<Event> { new Event { type = EventType.Layout } };
            events.AddRange(input);
            events.Add(new Event { type = EventType.Repaint });
            foreach (Event e in events)
            {
                Event.current = e;
                foreach (MonoBehaviour mb in Running())
                    if (mb.started && mb.isActiveAndEnabled && FindMethod(mb.GetType(), "OnGUI") != null) Call(mb, "OnGUI");
            }
            Event.current = null;
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters = 0)
        {
            string key = type.FullName + ":" + name + ":" + parameters;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(Any).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            return methods[key] = found;
        }

        internal static object Call(Object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static object CallNamed(MonoBehaviour target, string name, object arg)
        {
            bool one = FindMethod(target.GetType(), name, 1) != null;
            return (arg != null || FindMethod(target.GetType(), name, 0) == null) && one ? Call(target, name, arg) : Call(target, name);
        }

        internal static bool Message(MonoBehaviour target, string name, object arg)
        {
            if (FindMethod(target.GetType(), name, 0) == null && FindMethod(target.GetType(), name, 1) == null) return false;
            CallNamed(target, name, arg);
            return true;
        }
    }
}
