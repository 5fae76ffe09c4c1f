// Stand-in for the engine's Instantiate copy: clones a GameObject hierarchy with its components and
// their serialised fields; references into the original hierarchy point into the clone, listeners too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CopyObject(source, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, from.GetType(), map);
            return copy;
        }

        static GameObject CopyObject(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag; go.layer = source.layer; go.isStatic = source.isStatic; go.hideFlags = source.hideFlags;
            go.activeSelfFlag = source.activeSelfFlag;
            map[source] = go;
            foreach (Component c in source.components)
            {
                Component to = c is Transform ? (c.GetType() == typeof(Transform) ? go.transform : go.AddComponent(c.GetType())) : go.AddComponentInternal(c.GetType());
                if (to is Behaviour b) b.enabled = ((Behaviour)c).enabled;
                map[c] = to;
                pairs.Add((c, to));
            }
            Transform t = go.transform, st = source.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (Transform child in st.children.ToArray())
                CopyObject(child.gameObject, map, pairs).transform.SetParent(t, false);
            return go;
        }

        /// Serialised fields: public or [SerializeField], not readonly or [NonSerialized]; the engine's
        /// own types keep all their state. The engine's bases hold no field to copy.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (t.Assembly == engine || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(CompilerGeneratedAttribute)))
                        yield return f;
                }
        }

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(type))
            {
                object value = f.GetValue(from);
                // An object of a class the serialiser can't write isn't copied: the copy keeps what
                // its own constructor gave it (e.g. a fresh table of its own), as in the engine.
                if (value != null && f.DeclaringType.Assembly != engine && NotSerialised(value.GetType())) continue;
                f.SetValue(to, Copy(value, map));
            }
        }

        static bool NotSerialised(Type type) => type.IsClass && !type.IsSerializable && !type.IsArray
            && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
            && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));

        static object Copy(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _: return value;
                // A listener on an object of the copied hierarchy calls the copy's (as the engine
                // retargets a persistent listener).
                case Delegate d: return d.Target is Object t && map.TryGetValue(t, out object to) ? Delegate.CreateDelegate(d.GetType(), to, d.Method) : value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && type.Assembly == engine)) return value;
            if (!type.IsValueType && map.TryGetValue(value, out object done)) return done;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            // A dictionary type the game marks serialisable keeps its entries, as its own serialisation would.
            if (value is IDictionary dict && type.IsDefined(typeof(SerializableAttribute), false) && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                var copy = (IDictionary)New(type);
                map[value] = copy;
                foreach (DictionaryEntry e in dict) copy[Copy(e.Key, map)] = Copy(e.Value, map);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (!type.IsValueType && !type.IsSerializable) return value;
            object result = New(type);
            if (!type.IsValueType) map[value] = result;
            CopyFields(value, result, type, map);
            return result;
        }

        /// An asset (not a GameObject) is copied with its serialised state, as a new object.
        internal static Object CloneAsset(Object original)
        {
            Type type = original.GetType();
            var copy = (Object)New(type);
            copy.Renew();
            CopyFields(original, copy, type, new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy });
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static object New(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
    }
}
