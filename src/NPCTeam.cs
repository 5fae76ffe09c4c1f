/// <summary>
/// Names for the NPC teams (NPCController.Team) by how they stand to the player.
/// </summary>
public static class NPCTeam
{
    /// <summary>
    /// NPCs on the player's side are on the player's team.
    /// </summary>
    public const NPCController.Team FRIENDLY = NPCController.Team.PLAYER;
}
