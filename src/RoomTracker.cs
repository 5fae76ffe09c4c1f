/// <summary>
/// The room tracker NPCs, the player and the HUD read: the room and module its object is in.
/// </summary>
public class RoomTracker : BaseRoomTracker
{
    public Room currentRoom { get { return m_room; } }
}
