// Stand-in for the FPS framework's event kinds: named messages (Send), values (Get/Set), attempts
// (Try) and activities (Start/Stop), each bound by name to the methods of registered components.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Binds each event to a target's members by name: the event's name with a prefix such as
/// OnMessage_, OnAttempt_ or CanStart_, or the OnValue_ property's accessors, looked up from the
/// target's own type towards its bases. A member whose signature does not fit the delegate is
/// logged and left out. Receivers are kept per target in the order they were bound, so Unbind drops
/// all of a target's calls. Send and Set are rebuilt after each Bind and Unbind, falling back to a
/// call that does nothing or gives the default. Attempts and activity checks run over a copy of the
/// list, and an attempt with no receivers fails, while activity checks with none pass.
/// </summary>
public abstract class vp_Event
{
    internal readonly string EventName;
    protected vp_Event(string name) { EventName = name; }

    internal abstract void Bind(object target);
    internal abstract void Unbind(object target);

    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// The most derived method of that name, so an override is the one bound.
    static MethodInfo FindMethod(Type type, string name)
    {
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(Flags))
                if (m.Name == name && !m.IsGenericMethod) return m;
        return null;
    }

    static MethodInfo FindAccessor(Type type, string property, bool getter)
    {
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
        {
            PropertyInfo p = t.GetProperty(property, Flags);
            MethodInfo m = p == null ? null : getter ? p.GetGetMethod(true) : p.GetSetMethod(true);
            if (m != null) return m;
        }
        return null;
    }

    static D Create<D>(object target, MethodInfo m, string what) where D : Delegate
    {
        if (m == null) return null;
        var d = (D)Delegate.CreateDelegate(typeof(D), target, m, false);
        if (d == null) Debug.LogError(target.GetType().Name + "." + m.Name + " does not fit the event '" + what + "'.");
        return d;
    }

    protected D Method<D>(object target, string prefix) where D : Delegate =>
        Create<D>(target, FindMethod(target.GetType(), prefix + EventName), EventName);

    protected D Getter<D>(object target) where D : Delegate =>
        Create<D>(target, FindAccessor(target.GetType(), "OnValue_" + EventName, true), EventName);

    protected D Setter<D>(object target) where D : Delegate =>
        Create<D>(target, FindAccessor(target.GetType(), "OnValue_" + EventName, false), EventName);

    /// Receivers in the order they registered, each remembered with its target for Unbind.
    protected sealed class Receivers<D> where D : Delegate
    {
        public readonly List<(object target, D call)> List = new List<(object, D)>();
        public void Add(object target, D call) { if (call != null) List.Add((target, call)); }
        public void Remove(object target) => List.RemoveAll(r => ReferenceEquals(r.target, target));
        public D Combined()
        {
            Delegate all = null;
            foreach (var r in List) all = Delegate.Combine(all, r.call);
            return (D)all;
        }
    }
}

/// A message without argument: every receiver's OnMessage_X runs.
public class vp_Message : vp_Event
{
    public Action Send;
    readonly Receivers<Action> receivers = new Receivers<Action>();

    public vp_Message(string name) : base(name) { Refresh(); }
    internal override void Bind(object target) { receivers.Add(target, Method<Action>(target, "OnMessage_")); Refresh(); }
    internal override void Unbind(object target) { receivers.Remove(target); Refresh(); }
    void Refresh() => Send = receivers.Combined() ?? (() => { });
}

public class vp_Message<T> : vp_Event
{
    public Action<T> Send;
    readonly Receivers<Action<T>> receivers = new Receivers<Action<T>>();

    public vp_Message(string name) : base(name) { Refresh(); }
    internal override void Bind(object target) { receivers.Add(target, Method<Action<T>>(target, "OnMessage_")); Refresh(); }
    internal override void Unbind(object target) { receivers.Remove(target); Refresh(); }
    void Refresh() => Send = receivers.Combined() ?? (_ => { });
}

/// A message with a result: every receiver runs, the last one registered gives the result
/// (the result type's default when nobody receives it).
public class vp_Message<T, TResult> : vp_Event
{
    public Func<T, TResult> Send;
    readonly Receivers<Func<T, TResult>> receivers = new Receivers<Func<T, TResult>>();

    public vp_Message(string name) : base(name) { Refresh(); }
    internal override void Bind(object target) { receivers.Add(target, Method<Func<T, TResult>>(target, "OnMessage_")); Refresh(); }
    internal override void Unbind(object target) { receivers.Remove(target); Refresh(); }
    void Refresh() => Send = receivers.Combined() ?? (_ => default);
}

/// A value: Get reads the first registered provider's OnValue_X, Set writes every provider's.
public class vp_Value<T> : vp_Event
{
    public Func<T> Get;
    public Action<T> Set;
    readonly Receivers<Func<T>> getters = new Receivers<Func<T>>();
    readonly Receivers<Action<T>> setters = new Receivers<Action<T>>();

    public vp_Value(string name) : base(name) { Refresh(); }
    internal override void Bind(object target)
    {
        getters.Add(target, Getter<Func<T>>(target));
        setters.Add(target, Setter<Action<T>>(target));
        Refresh();
    }
    internal override void Unbind(object target) { getters.Remove(target); setters.Remove(target); Refresh(); }
    void Refresh()
    {
        Get = getters.List.Count > 0 ? getters.List[0].call : () => default;
        Set = setters.Combined() ?? (_ => { });
    }
}

/// An attempt: each receiver's OnAttempt_X is tried in turn; it succeeds when there is at least
/// one and none refuses.
public class vp_Attempt : vp_Event
{
    public Func<bool> Try;
    readonly Receivers<Func<bool>> receivers = new Receivers<Func<bool>>();

    public vp_Attempt(string name) : base(name)
    {
        Try = () =>
        {
            if (receivers.List.Count == 0) return false;
            foreach (var r in receivers.List.ToArray()) if (!r.call()) return false;
            return true;
        };
    }
    internal override void Bind(object target) => receivers.Add(target, Method<Func<bool>>(target, "OnAttempt_"));
    internal override void Unbind(object target) => receivers.Remove(target);
}

public class vp_Attempt<T> : vp_Event
{
    public Func<T, bool> Try;
    readonly Receivers<Func<T, bool>> receivers = new Receivers<Func<T, bool>>();

    public vp_Attempt(string name) : base(name)
    {
        Try = arg =>
        {
            if (receivers.List.Count == 0) return false;
            foreach (var r in receivers.List.ToArray()) if (!r.call(arg)) return false;
            return true;
        };
    }
    internal override void Bind(object target) => receivers.Add(target, Method<Func<T, bool>>(target, "OnAttempt_"));
    internal override void Unbind(object target) => receivers.Remove(target);
}

/// An activity such as running or being dead. TryStart/TryStop ask every CanStart_X/CanStop_X;
/// Start/Stop run every OnStart_X/OnStop_X. Start(d) keeps it from being tried to a stop for d
/// seconds, Stop(d) keeps it from being tried to a start for d seconds.
public class vp_Activity : vp_Event
{
    public bool Active { get; private set; }
    float forcedActiveUntil = float.NegativeInfinity, blockedUntil = float.NegativeInfinity;
    readonly Receivers<Func<bool>> canStart = new Receivers<Func<bool>>(), canStop = new Receivers<Func<bool>>();
    readonly Receivers<Action> onStart = new Receivers<Action>(), onStop = new Receivers<Action>();

    public vp_Activity(string name) : base(name) { }

    internal override void Bind(object target)
    {
        canStart.Add(target, Method<Func<bool>>(target, "CanStart_"));
        canStop.Add(target, Method<Func<bool>>(target, "CanStop_"));
        onStart.Add(target, Method<Action>(target, "OnStart_"));
        onStop.Add(target, Method<Action>(target, "OnStop_"));
    }
    internal override void Unbind(object target) { canStart.Remove(target); canStop.Remove(target); onStart.Remove(target); onStop.Remove(target); }

    static bool All(Receivers<Func<bool>> checks)
    {
        foreach (var c in checks.List.ToArray()) if (!c.call()) return false;
        return true;
    }

    public bool TryStart(bool startIfAllowed = true)
    {
        if (Active || Time.time < blockedUntil || !All(canStart)) return false;
        if (startIfAllowed) Start();
        return true;
    }

    public bool TryStop(bool stopIfAllowed = true)
    {
        if (!Active || Time.time < forcedActiveUntil || !All(canStop)) return false;
        if (stopIfAllowed) Stop();
        return true;
    }

    public void Start(float forcedActiveDuration = 0f)
    {
        forcedActiveUntil = Time.time + forcedActiveDuration;
        if (Active) return;
        Active = true;
        foreach (var r in onStart.List.ToArray()) r.call();
    }

    public void Stop(float disallowStartDuration = 0f)
    {
        blockedUntil = Time.time + disallowStartDuration;
        if (!Active) return;
        Active = false;
        foreach (var r in onStop.List.ToArray()) r.call();
    }
}
