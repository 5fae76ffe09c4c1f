using UnityEngine;

/// <summary>
/// Follows which room, and so which module, its object is in, by position; entering a module tells
/// the module (which sets the fog for the player). Between rooms the last room is kept.
/// </summary>
public class BaseRoomTracker : MonoBehaviour
{
    protected Room m_room;
    Module m_module;

    public Module currentModule { get { return m_module; } }

    protected virtual void Start()
    {
        track();
    }

    protected virtual void Update()
    {
        track();
    }

    protected void track()
    {
        Room room = Room.at(transform.position, m_room);
        if (room == null) return;
        m_room = room;
        Module module = room.module;
        if (module != null && module != m_module)
        {
            m_module = module;
            module.onTrackerEntered(this);
        }
    }
}
