// Stand-in for the engine's messaging: finds a script's method by name (as SendMessage, Invoke and
// the lifecycle do) and runs the delayed calls of Invoke and InvokeRepeating.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// The method of that name on the type or its bases, taking at most maxArgs arguments
        /// (the one taking an argument first when one is given).
        internal static MethodInfo Find(Type type, string name, int maxArgs)
        {
            if (cache.TryGetValue((type, name, maxArgs), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                MethodInfo[] candidates = t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethod && m.GetParameters().Length <= maxArgs).ToArray();
                found = candidates.OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
            }
            return cache[(type, name, maxArgs)] = found;
        }

        internal static void Send(IList<GameObject> targets, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    MethodInfo m = Find(mb.GetType(), methodName, 1);
                    if (m == null || mb.destroyed) continue;
                    received = true;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)) continue;
                    try { m.Invoke(mb, ps.Length == 0 ? null : new[] { value }); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    internal static class Invocations
    {
        sealed class Pending { public MonoBehaviour owner; public string method; public float time, rate; public bool cancelled; }
        static readonly List<Pending> pending = new List<Pending>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float rate) =>
            pending.Add(new Pending { owner = owner, method = method, time = Time.time + delay, rate = rate });

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Pending p in pending.Where(p => p.owner == (object)owner && (method == null || p.method == method))) p.cancelled = true;
            pending.RemoveAll(p => p.cancelled);
        }

        internal static void Run()
        {
            foreach (Pending p in pending.ToArray())
            {
                if (p.cancelled || p.time > Time.time) continue;
                if (p.owner.destroyed) { p.cancelled = true; continue; }
                if (p.rate > 0f) p.time += p.rate; else p.cancelled = true;
                EngineLoop.Call(p.owner, p.method);
            }
            pending.RemoveAll(p => p.cancelled);
        }
    }
}
