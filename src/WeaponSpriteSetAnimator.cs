/// <summary>
/// A weapon's sprite animator with an empty look: SwitchToEmpty (out of ammo) shows the sets named
/// name_empty where there are some, until SwitchToDefault; the weapon's player getting ammo into
/// it again switches back by itself.
/// </summary>
public class WeaponSpriteSetAnimator : SpriteSetAnimator
{
	protected bool empty;
	vp_FPPlayerEventHandler m_player;

	protected override string variant { get { return empty ? "empty" : null; } }

	public void SwitchToEmpty()
	{
		empty = true;
		Refresh();
	}

	public void SwitchToDefault()
	{
		empty = false;
		Refresh();
	}

	protected override void Update()
	{
		if (empty)
		{
			if (m_player == null)
				m_player = GetComponentInParent<vp_FPPlayerEventHandler>();
			if (m_player != null && m_player.CurrentWeaponAmmoCount.Get() > 0)
				SwitchToDefault();
		}
		base.Update();
	}
}
