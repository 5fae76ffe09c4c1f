using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wields one of the player's weapons (the vp_Weapon objects under the player, each with a
/// vp_ItemIdentifier naming its weapon type) and keeps the others put away, so only the wielded
/// weapon's shooter answers the player's events. Only the weapons of the loadout (EquipmentSlots)
/// can be wielded, unless ignoreSlots. While Attack is held it fires the wielded weapon (Fire), or
/// charges it (Charge) when it needs charging and fires on release. A reload lasts the weapon's
/// reloadDuration. It provides the wielded weapon's name, kind and HUD icon, and switches weapons
/// on SetWeaponByType, SetNextWeapon and SetPrevWeapon; the mission hears of each weapon drawn.
/// </summary>
public class FL_WeaponHandler : vp_Component
{
	/// <summary>Every weapon may be wielded, whatever the loadout.</summary>
	public bool ignoreSlots;

	readonly List<vp_Weapon> weapons = new List<vp_Weapon>();
	vp_Weapon current;
	float reloadEndTime = -1f;

	FL_FPPlayerEventHandler Player { get { return EventHandler as FL_FPPlayerEventHandler; } }

	protected override void Awake()
	{
		base.Awake();
		weapons.AddRange(GetComponentsInChildren<vp_Weapon>(true));
		foreach (vp_Weapon weapon in weapons)
			weapon.gameObject.SetActive(false);
	}

	protected virtual void Update()
	{
		if (Player == null)
			return;
		if (current == null || !isAllowed(current))
			wield(firstAllowed());
		if (current == null)
			return;

		if (Player.Reload.Active && Time.time >= reloadEndTime)
			Player.Reload.Stop();
		if (Player.Attack.Active && !Player.Reload.Active && !Player.Dead.Active)
		{
			if (requiresCharging)
				Player.Charge.Try();
			else
				Player.Fire.Try();
		}
	}

	bool requiresCharging
	{
		get
		{
			FL_FPWeaponShooter shooter = current != null ? current.GetComponent<FL_FPWeaponShooter>() : null;
			return shooter != null && shooter.requiresCharging;
		}
	}

	protected virtual void OnStop_Attack()
	{
		if (current != null && requiresCharging && !Player.Dead.Active)
			Player.Fire.Try();
	}

	/// <summary>The weapons the player may wield now, in the order they lie under the player.</summary>
	List<vp_Weapon> allowedWeapons()
	{
		return weapons.FindAll(w => w != null && isAllowed(w));
	}

	public int getActiveWeaponCount()
	{
		return allowedWeapons().Count;
	}

	bool isAllowed(vp_Weapon weapon)
	{
		vp_ItemType type = typeOf(weapon);
		if (type == null)
			return false;
		if (ignoreSlots)
			return true;
		EquipmentSlots slots = GetComponent<EquipmentSlots>();
		if (slots == null)
			return true;
		for (int i = 0; slots.getSlotItemByLoadoutIndex(i) != null; i++)
			if (slots.getSlotItemByLoadoutIndex(i) == type)
				return true;
		return false;
	}

	static vp_ItemType typeOf(vp_Weapon weapon)
	{
		vp_ItemIdentifier identifier = weapon.GetComponent<vp_ItemIdentifier>();
		return identifier != null ? identifier.GetItemType() : null;
	}

	vp_Weapon firstAllowed()
	{
		List<vp_Weapon> allowed = allowedWeapons();
		return allowed.Count > 0 ? allowed[0] : null;
	}

	void wield(vp_Weapon weapon)
	{
		if (weapon == current)
			return;
		if (Player.Reload.Active)
			Player.Reload.Stop();
		if (current != null)
		{
			FL_FPWeapon old = current as FL_FPWeapon;
			if (old != null && !string.IsNullOrEmpty(old.unwieldAudioEvent))
				AkSoundEngine.PostEvent(old.unwieldAudioEvent, gameObject);
			vp_FPWeaponShooter oldShooter = current.GetComponent<vp_FPWeaponShooter>();
			if (oldShooter != null)
				oldShooter.Deactivate();
			else
				current.gameObject.SetActive(false);
		}
		current = weapon;
		if (current == null)
			return;
		vp_FPWeaponShooter shooter = current.GetComponent<vp_FPWeaponShooter>();
		if (shooter != null)
			shooter.Activate();
		else
			current.gameObject.SetActive(true);
		FL_FPWeapon fpWeapon = current as FL_FPWeapon;
		if (fpWeapon != null && !string.IsNullOrEmpty(fpWeapon.wieldAudioEvent))
			AkSoundEngine.PostEvent(fpWeapon.wieldAudioEvent, gameObject);
		ApplyCharacter();
		if (Mission.instance != null)
			Mission.instance.onActivateWeapon(current);
	}

	/// <summary>The wielded weapon takes on the character's traits (and nausea) again.</summary>
	public void ApplyCharacter()
	{
		FL_FPWeaponShooter shooter = current != null ? current.GetComponent<FL_FPWeaponShooter>() : null;
		if (shooter != null && shooter.isActiveAndEnabled)
			shooter.ApplyCharacter();
	}

	protected virtual bool OnAttempt_SetWeaponByType(vp_ItemType type)
	{
		if (type == null)
			return false;
		vp_Weapon weapon = weapons.Find(w => w != null && typeOf(w) == type);
		if (weapon == null || !isAllowed(weapon))
			return false;
		wield(weapon);
		return true;
	}

	protected virtual bool OnAttempt_SetNextWeapon()
	{
		return step(1);
	}

	protected virtual bool OnAttempt_SetPrevWeapon()
	{
		return step(-1);
	}

	bool step(int direction)
	{
		List<vp_Weapon> allowed = allowedWeapons();
		if (allowed.Count < 2 && (allowed.Count == 0 || allowed[0] == current))
			return false;
		int index = allowed.IndexOf(current);
		index = index < 0 ? 0 : (index + direction + allowed.Count) % allowed.Count;
		wield(allowed[index]);
		return true;
	}

	protected virtual bool CanStart_Reload()
	{
		return current != null;
	}

	protected virtual void OnStart_Reload()
	{
		FL_FPWeapon fpWeapon = current as FL_FPWeapon;
		float duration = fpWeapon != null ? fpWeapon.reloadDuration : 0f;
		reloadEndTime = Time.time + duration;
		if (fpWeapon == null)
			return;
		if (!string.IsNullOrEmpty(fpWeapon.reloadAudioEvent))
			AkSoundEngine.PostEvent(fpWeapon.reloadAudioEvent, gameObject);
		SpriteSetAnimator animator = fpWeapon.WeaponModel != null ? fpWeapon.WeaponModel.GetComponentInChildren<SpriteSetAnimator>() : null;
		if (animator != null && animator.HasAnimation("reload"))
			animator.Play("reload");
		Rumble rumble = GetComponent<Rumble>();
		if (rumble != null)
			rumble.onWeaponReload(fpWeapon.reloadVibration, duration);
	}

	protected virtual string OnValue_CurrentWeaponName
	{
		get { return current != null ? current.gameObject.name : string.Empty; }
	}

	protected virtual int OnValue_CurrentWeaponType
	{
		get
		{
			FL_FPWeapon fpWeapon = current as FL_FPWeapon;
			return current == null ? 0 : fpWeapon != null ? (int)fpWeapon.WeaponType : (int)FL_FPWeapon.Type.Firearm;
		}
	}

	protected virtual Sprite OnValue_CurrentWeaponHUDIcon
	{
		get
		{
			FL_UnitBankType type = current != null ? typeOf(current) as FL_UnitBankType : null;
			return type != null ? type.HUDIcon : null;
		}
	}
}
