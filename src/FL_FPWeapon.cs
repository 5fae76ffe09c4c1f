/// <summary>
/// One of the player's first-person weapons (its object also holds the shooter and the
/// vp_ItemIdentifier naming its weapon type): the sounds of drawing and putting it away, its kind
/// (the HUD shows no ammo for thrown weapons), and how long a reload takes and rumbles.
/// </summary>
public class FL_FPWeapon : vp_Weapon
{
	public enum Type { Custom = 0, Firearm = 1, Melee = 2, Thrown = 3 }

	public Type WeaponType = Type.Firearm;
	public string wieldAudioEvent;
	public string unwieldAudioEvent;
	public float reloadDuration = 1f;
	public string reloadAudioEvent;
	public float reloadVibration = 0.5f;
}
