// Stand-in for the FPS framework's component base: registers with the event handler above it
// while enabled, so its OnMessage_X/OnValue_X/... methods answer that handler's events.
using UnityEngine;

public class vp_Component : MonoBehaviour
{
    [System.NonSerialized] vp_EventHandler eventHandler;
    [System.NonSerialized] Transform cachedTransform;

    public Transform Transform
    {
        get { if (cachedTransform == null) cachedTransform = transform; return cachedTransform; }
    }

    protected vp_EventHandler EventHandler
    {
        get { if (eventHandler == null) eventHandler = GetComponentInParent<vp_EventHandler>(); return eventHandler; }
    }

    protected virtual void Awake() { }
    protected virtual void Start() { }
    protected virtual void OnEnable() { if (EventHandler != null) EventHandler.Register(this); }
    protected virtual void OnDisable() { if (EventHandler != null) EventHandler.Unregister(this); }
}
