// Stand-in for the FPS framework's event handler: creates the events that it and its subclasses
// declare as fields (vp_Message, vp_Value, vp_Attempt, vp_Activity), and binds registered
// components' OnMessage_X, OnValue_X, OnAttempt_X, CanStart_X/CanStop_X and OnStart_X/OnStop_X
// to the event named X.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public abstract class vp_EventHandler : MonoBehaviour
{
    readonly Dictionary<string, vp_Event> events = new Dictionary<string, vp_Event>();
    readonly List<object> registered = new List<object>();
    [NonSerialized] bool initialized;

    protected virtual void Awake() => Init();

    /// Creates a fresh event for every event field, subclass fields first; a field that hides one
    /// of the same name in a base class shares its event when the types allow.
    void Init()
    {
        if (initialized) return;
        initialized = true;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = GetType(); t != typeof(vp_EventHandler); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(flags))
            {
                if (!typeof(vp_Event).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract) continue;
                if (!events.TryGetValue(f.Name, out vp_Event ev) || !f.FieldType.IsInstanceOfType(ev))
                {
                    ev = (vp_Event)Activator.CreateInstance(f.FieldType, f.Name);
                    if (!events.ContainsKey(f.Name)) events[f.Name] = ev;
                }
                f.SetValue(this, ev);
            }
        Register(this);
    }

    public void Register(object target)
    {
        Init();
        if (target == null || registered.Contains(target)) return;
        registered.Add(target);
        foreach (vp_Event ev in events.Values) ev.Bind(target);
    }

    public void Unregister(object target)
    {
        if (target == null || !registered.Remove(target)) return;
        foreach (vp_Event ev in events.Values) ev.Unbind(target);
    }
}
