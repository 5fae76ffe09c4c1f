using UnityEngine;
using I2.Loc;

/// <summary>
/// A weapon type: a bank that loads up to Capacity units of its ammo (Unit) from the inventory.
/// Its name comes from the term "Weapon/assetName", else the display name, else the asset name.
/// </summary>
public class FL_UnitBankType : vp_UnitBankType
{
	public int Capacity;
	public Sprite HUDIcon;

	/// <summary>Ammo found by the Deep Pockets trait when empty; negative gives a full Capacity.</summary>
	public int scroungeAmount = -1;

	public string singularName
	{
		get
		{
			string text = ScriptLocalization.Get("Weapon/" + name);
			if (!string.IsNullOrEmpty(text))
				return text;
			return string.IsNullOrEmpty(DisplayName) ? name : DisplayName;
		}
	}
}
