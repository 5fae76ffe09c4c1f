// Names for the NPC teams (NPCController.Team) by how they stand to the player.
public static class NPCTeam
{
    /// NPCs on the player's side are on the player's team.
    public const NPCController.Team FRIENDLY = NPCController.Team.PLAYER;
}
