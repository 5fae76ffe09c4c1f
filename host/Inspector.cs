// What the engine's serialiser gives a scene's or prefab's components that their builder left
// unset: a serialised string is empty, an array or list empty, an animation curve flat, never null.
// Serialised fields are the public and [SerializeField] ones that are not static, readonly or
// [NonSerialized]; the fields of the serialisable objects they already hold are filled the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

static class Inspector
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// A scene builder whose objects get the serialiser's defaults once it has made them.
    public static Action Scene(Action builder) => () =>
    {
        builder();
        foreach (GameObject root in EngineLoop.Roots(EngineLoop.loadingScene ?? EngineLoop.activeScene))
            Fill(root);
    };

    /// Fills the serialised fields of every behaviour under root (inactive ones too).
    public static GameObject Fill(GameObject root)
    {
        var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
        foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
            FillObject(behaviour, behaviour.GetType(), seen, 0);
        return root;
    }

    static void FillObject(object target, Type type, HashSet<object> seen, int depth)
    {
        if (depth > 6 || !seen.Add(target)) return;
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                object value = f.GetValue(target);
                Type ft = f.FieldType;
                if (value == null)
                {
                    value = Default(ft);
                    if (value == null) continue;
                    f.SetValue(target, value);
                }
                if (value is IList list && !(value is Array a && a.Rank > 1))
                {
                    foreach (object item in list)
                        if (item != null && Plain(item.GetType())) FillObject(item, item.GetType(), seen, depth + 1);
                }
                else if (Plain(ft) && !ft.IsValueType) FillObject(value, value.GetType(), seen, depth + 1);
            }
    }

    static object Default(Type type)
    {
        if (type == typeof(string)) return string.Empty;
        if (type == typeof(AnimationCurve)) return new AnimationCurve();
        if (type.IsArray && type.GetArrayRank() == 1 && Serialisable(type.GetElementType())) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Serialisable(type.GetGenericArguments()[0]))
            return Activator.CreateInstance(type);
        return null;
    }

    /// A [Serializable] class of the game or a plug-in (not an engine object), whose own fields are serialised.
    static bool Plain(Type type) => type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type)
        && !type.IsPrimitive && !type.IsEnum && type != typeof(string) && type.Namespace?.StartsWith("System") != true;

    static bool Serialisable(Type type) => type.IsPrimitive || type.IsEnum || type == typeof(string)
        || typeof(UnityEngine.Object).IsAssignableFrom(type) || type.IsSerializable && !type.IsArray && !type.IsGenericType;
}
