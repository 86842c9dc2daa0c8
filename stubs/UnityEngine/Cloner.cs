// Stand-in for the engine's Instantiate: copies a hierarchy with its components and serialized field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Type[] coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject), typeof(ScriptableObject) };

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                if (!(copy is ScriptableObject)) World.RegisterAsset(copy);
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = Build(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            root.name = source.name + "(Clone)";
            Transform rt = root.transform;
            if (parent != null) rt.SetParent(parent, false);
            if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation.Value; }
            else if (parent == null ? source.transform.parent != null : worldSpace) { rt.position = source.transform.position; rt.rotation = source.transform.rotation; }
            root.activeSelfValue = source.activeSelf;
            World.ActiveChanged(root, false);
            return map[original] as Object;
        }

        // The clone's objects and components, inactive until their fields are copied.
        static GameObject Build(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelfValue = false;
            map[source] = go;
            foreach (Component c in source.components)
            {
                Component copy = c is Transform ? go.AddComponent(c.GetType()) : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) { copy.owner = go; go.components.Add(copy); }
                if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
                map[c] = copy;
            }
            Transform t = go.transform, s = source.transform;
            t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
            foreach (Transform child in s)
            {
                GameObject cc = Build(child.gameObject, map);
                cc.activeSelfValue = child.gameObject.activeSelf;
                cc.transform.SetParent(t, false);
            }
            return go;
        }

        // The game's fields as the engine serializes them; a stand-in's own fields are all its state.
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, true);
        }

        static bool Serializable(Type t, bool container)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (container && t.IsArray && t.GetArrayRank() == 1) return Serializable(t.GetElementType(), false);
            if (container && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], false);
            if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            return t.Assembly == typeof(Object).Assembly || t.IsSerializable && t.Namespace?.StartsWith("System") != true;
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && !coreTypes.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (IsSerialized(f)) f.SetValue(to, Copy(f.GetValue(from), map, 0));
        }

        static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the clone here, whereas Unity's serializer fills a null
            // field of a serializable class with a new instance.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            // Past depth 32 the clone shares the original nested object, while Unity's serializer
            // stops nesting at depth 10.
            if (depth > 32) return value;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(Copy(item, map, depth + 1));
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var dict = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in (IDictionary)value) dict[Copy(e.Key, map, depth + 1)] = Copy(e.Value, map, depth + 1);
                return dict;
            }
            if (type.IsValueType || !(type.IsSerializable || type.Assembly == typeof(Object).Assembly) || type.Namespace?.StartsWith("System") == true) return value;
            // An object reached twice is cloned once, so the clone keeps shared references; Unity
            // copies plain serialized classes inline, giving each field its own copy.
            if (map.TryGetValue(value, out object done)) return done;
            object clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            map[value] = clone;
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
