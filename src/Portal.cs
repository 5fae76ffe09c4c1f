using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The opening between two rooms (a door's or a doorway's): which rooms it joins, whether it is locked
/// and whether sound passes it. Unset rooms are found as the rooms around the portal's position.
/// </summary>
public class Portal : MonoBehaviour
{
    static readonly List<Portal> pending = new List<Portal>();

    public Room roomA;
    public Room roomB;
    public bool locked;
    public bool propagatesAudio = true;
    public float linkMargin = 1f;

    public Room getOther(Room room)
    {
        if (room == null) return null;
        if (room == roomA) return roomB;
        if (room == roomB) return roomA;
        return null;
    }

    void Start()
    {
        link();
    }

    void OnDestroy()
    {
        pending.Remove(this);
        if (roomA != null) roomA.removePortal(this);
        if (roomB != null) roomB.removePortal(this);
    }

    void link()
    {
        foreach (Room room in Room.all)
        {
            if (roomA != null && roomB != null) break;
            if (room == null || room == roomA || room == roomB || !room.contains(transform.position, linkMargin)) continue;
            if (roomA == null) roomA = room; else roomB = room;
        }
        if (roomA != null) roomA.addPortal(this);
        if (roomB != null) roomB.addPortal(this);
        if (roomA == null || roomB == null)
        {
            if (!pending.Contains(this)) pending.Add(this);
        }
        else
        {
            pending.Remove(this);
        }
    }

    internal static void linkPending()
    {
        pending.RemoveAll(p => p == null);
        foreach (Portal portal in pending.ToArray())
        {
            portal.link();
        }
    }
}
