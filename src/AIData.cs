/// <summary>
/// Values the NPCs' pathfinding shares: the radius of an NPC and the tags written onto the
/// pathfinding graph (doors by their state, hazard zones that only pursuing NPCs cross).
/// </summary>
public static class AIData
{
    public const float DEFAULT_AI_RADIUS = 0.5f;

    public enum GraphTags
    {
        Basic = 0,
        OpenDoor = 1,
        ClosedDoor = 2,
        LockedDoor = 3,
        Hazard = 4,
        SecureLockedDoor = 5,
    }
}
