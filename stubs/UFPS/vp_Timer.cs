// Stand-in for the FPS framework's timer: callbacks run after a delay in game time by a hidden
// object of the frame loop; a handle given with a callback cancels it (or replaces it when reused).
using System.Collections.Generic;
using UnityEngine;

public class vp_Timer : MonoBehaviour
{
    public delegate void Callback();

    public class Handle
    {
        internal Entry entry;
        public void Cancel() { if (entry != null) entry.cancelled = true; entry = null; }
    }

    internal sealed class Entry { public float due; public Callback callback; public Handle handle; public bool cancelled; }

    static vp_Timer runner;
    readonly List<Entry> pending = new List<Entry>();

    public static void In(float delay, Callback callback, Handle timerHandle = null)
    {
        if (callback == null) return;
        if (runner == null)
        {
            var go = new GameObject("Timers");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<vp_Timer>();
        }
        timerHandle?.Cancel();
        var entry = new Entry { due = Time.time + Mathf.Max(0f, delay), callback = callback, handle = timerHandle };
        if (timerHandle != null) timerHandle.entry = entry;
        runner.pending.Add(entry);
    }

    void Update()
    {
        float now = Time.time;
        List<Entry> due = pending.FindAll(e => !e.cancelled && e.due <= now);
        pending.RemoveAll(e => e.cancelled || e.due <= now);
        foreach (Entry e in due)
        {
            if (e.cancelled) continue;
            if (e.handle != null && e.handle.entry == e) e.handle.entry = null;
            try { e.callback(); }
            catch (System.Exception ex) { Debug.LogException(ex); }
        }
    }
}
