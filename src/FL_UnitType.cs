using UnityEngine;
using I2.Loc;

/// <summary>
/// An item counted in units (ammo, parts, components, fuel, food, keys...). Its names come from
/// the terms "category/assetName" and "category/assetName_PLURAL", the category being locCategory
/// ("Item" here; parts say "Part"), falling back to the display name, then the asset name.
/// </summary>
public class FL_UnitType : vp_UnitType
{
	public Sprite logIcon;
	public string grabSound = string.Empty;
	public string notifySound = string.Empty;

	/// <summary>The shallowest depth (0 = first) at which this item turns up.</summary>
	public int foundAtDepth;

	public PlatformManager.DLC dlc = PlatformManager.DLC.BASE;

	/// <summary>What a unit of this turns into when it is stowed at the debrief; none means itself.</summary>
	public FL_UnitType salvageType;

	/// <summary>
	/// Units picked up during a mission are held in the player's mission inventory until the
	/// debrief stows or recycles them (parts always are); other units go straight to the inventory.
	/// </summary>
	public bool missionItem;

	protected virtual string locCategory
	{
		get { return "Item"; }
	}

	protected string term(string suffix)
	{
		string text = ScriptLocalization.Get(locCategory + "/" + name + suffix);
		return string.IsNullOrEmpty(text) ? null : text;
	}

	public string singularName
	{
		get { return term(string.Empty) ?? (string.IsNullOrEmpty(DisplayName) ? name : DisplayName); }
	}

	public string pluralName
	{
		get { return term("_PLURAL") ?? singularName; }
	}

	public string localisedDescription
	{
		get { return term("_DESCRIPTION") ?? string.Empty; }
	}

	public string getNameForCount(int count)
	{
		return count == 1 ? singularName : pluralName;
	}

	/// <summary>Found at this depth or any shallower one.</summary>
	public bool isFoundAtDepth(int depth)
	{
		return foundAtDepth <= depth;
	}

	public FL_UnitType getSalvageType()
	{
		return salvageType != null ? salvageType : this;
	}

	public bool isHeldUntilDebrief()
	{
		return missionItem || this is PartItem;
	}
}
