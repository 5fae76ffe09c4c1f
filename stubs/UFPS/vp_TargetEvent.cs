// Stand-in for the FPS framework's target events: calls a method by name, with typed arguments, on
// the components of one object (Send) or of it and the objects above it (SendUpwards).
using System;
using System.Reflection;
using UnityEngine;

[Flags]
public enum vp_TargetEventOptions { Default = 0, DontRequireReceiver = 1 }

internal static class vp_TargetEvents
{
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// Calls the first fitting method on the target's objects and returns what it returned.
    internal static bool Call(UnityEngine.Object target, bool upwards, string name, object[] args, Type result, vp_TargetEventOptions options, out object returned)
    {
        returned = null;
        GameObject go = target is Component c ? c.gameObject : target as GameObject;
        for (Transform t = go != null ? go.transform : null; t != null; t = upwards ? t.parent : null)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
            {
                // Here a receiver is any method of the given name whose parameters fit the
                // arguments, found by reflection on the object's behaviours; in UFPS a target
                // event reaches only callbacks registered for that target and event name through
                // vp_TargetEvent.Register.
                MethodInfo m = Find(mb.GetType(), name, args, result);
                if (m == null) continue;
                returned = m.Invoke(mb, args);
                return true;
            }
        }
        if ((options & vp_TargetEventOptions.DontRequireReceiver) == 0)
            Debug.LogError("Target event '" + name + "' has no receiver on " + (go != null ? go.name : "null") + ".");
        return false;
    }

    static MethodInfo Find(Type type, string name, object[] args, Type result)
    {
        foreach (MethodInfo m in type.GetMethods(Flags))
        {
            if (m.Name != name || m.IsGenericMethod) continue;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length != args.Length || (result != null && !result.IsAssignableFrom(m.ReturnType))) continue;
            bool fits = true;
            for (int i = 0; i < ps.Length && fits; i++)
                fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
            if (fits) return m;
        }
        return null;
    }
}

public static class vp_TargetEvent<T>
{
    public static void Send(UnityEngine.Object target, string eventName, T arg, vp_TargetEventOptions options = vp_TargetEventOptions.Default) =>
        vp_TargetEvents.Call(target, false, eventName, new object[] { arg }, null, options, out _);
}

public static class vp_TargetEventReturn<T1, T2, TResult>
{
    public static TResult SendUpwards(UnityEngine.Object target, string eventName, T1 arg1, T2 arg2, vp_TargetEventOptions options = vp_TargetEventOptions.Default) =>
        vp_TargetEvents.Call(target, true, eventName, new object[] { arg1, arg2 }, typeof(TResult), options, out object r) ? (TResult)r : default;
}
