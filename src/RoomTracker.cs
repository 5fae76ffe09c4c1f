// The room tracker NPCs, the player and the HUD read: the room and module its object is in.
public class RoomTracker : BaseRoomTracker
{
    public Room currentRoom { get { return m_room; } }
}
