/// <summary>
/// The physics layers the game's scripts rely on (Entity for NPCs and other entities, LocalPlayer
/// for the player, Weapon for the first-person weapons) and the layer masks made of them, by what
/// they are for.
/// </summary>
public static class FL_Layer
{
	public const int Default = 0;
	public const int TransparentFX = 1;
	public const int IgnoreRaycast = 2;
	public const int Water = 4;
	public const int UI = 5;
	public const int Entity = 25;
	public const int Vista = 29;
	public const int LocalPlayer = 30;
	public const int Weapon = 31;

	public static class Mask
	{
		/// <summary>Layers nothing stands on, walks into or is blocked by.</summary>
		const int NotSolid = (1 << TransparentFX) | (1 << IgnoreRaycast) | (1 << UI) | (1 << Entity) | (1 << Vista) | (1 << LocalPlayer) | (1 << Weapon);

		/// <summary>Walls, floors, ceilings and props.</summary>
		public const int SolidObjects = ~NotSolid;
		public const int PlayerStandOn = SolidObjects;
		public const int NPCMoveBlockers = SolidObjects;
		public const int NPCVisionBlockers = SolidObjects;
		/// <summary>A low-profile player is also hidden by see-through things.</summary>
		public const int NPCLowVisVisionBlockers = SolidObjects | (1 << TransparentFX);
		/// <summary>What stops an NPC's line of fire: the world and anyone in the way (the target included).</summary>
		public const int NPCTargetingBlockers = SolidObjects | (1 << Entity) | (1 << LocalPlayer);
		public const int PlayerBulletBlockers = SolidObjects | (1 << Entity);
		public const int NPCBulletBlockers = SolidObjects | (1 << Entity) | (1 << LocalPlayer);
		/// <summary>Layers of things that take damage: NPCs and the player.</summary>
		public const int DamageTargets = (1 << Entity) | (1 << LocalPlayer);
	}
}
