/// <summary>
/// Names for the NPC teams (NPCController.Team) by how they stand to the player.
/// </summary>
public static class NPCTeam
{
    public const NPCController.Team FRIENDLY = NPCController.Team.PLAYER;
}
