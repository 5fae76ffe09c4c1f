using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A room of a ship module: a box of space (centre and size, in the room's own frame), joined to its
/// neighbours by portals, on the pathfinding graphs graphBitfield names; trackers look rooms up by
/// position.
/// </summary>
public class Room : MonoBehaviour
{
    static readonly List<Room> rooms = new List<Room>();
    public static List<Room> all { get { return rooms; } }

    public Vector3 center;
    public Vector3 size = new Vector3(8f, 4f, 8f);
    public int graphBitfield = 1;
    public Portal[] portals = new Portal[0];

    Module m_module;
    public Module module { get { return m_module != null ? m_module : GetComponentInParent<Module>(); } }

    public void setModule(Module module)
    {
        m_module = module;
    }

    void OnEnable()
    {
        rooms.Add(this);
        // Portals placed before this room was can now find it.
        Portal.linkPending();
    }

    void OnDisable()
    {
        rooms.Remove(this);
    }

    public Vector3 getCenter()
    {
        return transform.TransformPoint(center);
    }

    public bool contains(Vector3 point, float margin = 0f)
    {
        Vector3 local = transform.InverseTransformPoint(point) - center;
        Vector3 scale = transform.lossyScale;
        return Mathf.Abs(local.x * scale.x) <= Mathf.Abs(size.x * scale.x) * 0.5f + margin
            && Mathf.Abs(local.y * scale.y) <= Mathf.Abs(size.y * scale.y) * 0.5f + margin
            && Mathf.Abs(local.z * scale.z) <= Mathf.Abs(size.z * scale.z) * 0.5f + margin;
    }

    public void addPortal(Portal portal)
    {
        if (System.Array.IndexOf(portals, portal) >= 0) return;
        Portal[] grown = new Portal[portals.Length + 1];
        portals.CopyTo(grown, 0);
        grown[portals.Length] = portal;
        portals = grown;
    }

    public void removePortal(Portal portal)
    {
        portals = System.Array.FindAll(portals, p => p != portal);
    }

    public static Room at(Vector3 point, Room hint = null)
    {
        if (hint != null && hint.isActiveAndEnabled && hint.contains(point)) return hint;
        foreach (Room room in rooms)
        {
            if (room != null && room.contains(point)) return room;
        }
        return null;
    }
}
