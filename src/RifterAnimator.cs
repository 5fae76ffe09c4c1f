/// <summary>
/// The rifter's sprite animator: while it holds an NPC (rifted) it shows the sets named
/// name_rifted where there are some; otherwise it is a weapon's animator with its empty look.
/// </summary>
public class RifterAnimator : WeaponSpriteSetAnimator
{
	public NPCController rifted;

	protected override string variant
	{
		get { return rifted != null ? "rifted" : base.variant; }
	}
}
