using UnityEngine;
using UnityEngine.EventSystems;
using I2.Loc;

/// <summary>
/// An item lying in the ship: Amount units of ItemTypeObject. Taking it gives them to the player's
/// inventory (which holds mission items until the debrief), logs it, plays the item's grab sound,
/// tells the listener (e.g. the terminal that made it) and removes the pickup's object.
/// </summary>
public class InteractivePickup : FL_Interactable
{
	public vp_ItemType ItemTypeObject;
	public int Amount = 1;
	/// <summary>Told through FL_Events.IPickupHandler when this pickup is taken.</summary>
	[HideInInspector]
	public GameObject listener;

	string itemText
	{
		get
		{
			FL_UnitType type = ItemTypeObject as FL_UnitType;
			if (type == null)
				return ItemTypeObject != null ? ItemTypeObject.name : string.Empty;
			return Amount < 2 ? type.singularName : Amount + " " + type.getNameForCount(Amount);
		}
	}

	public override InteractInfo getInteractInfo(FL_FPPlayerEventHandler player)
	{
		return new InteractInfo(gameObject, itemText);
	}

	public override bool TryInteract(vp_PlayerEventHandler player)
	{
		FL_PlayerInventory inventory = player != null ? player.GetComponent<FL_PlayerInventory>() : null;
		vp_UnitType unitType = ItemTypeObject as vp_UnitType;
		if (inventory == null || unitType == null || !inventory.TryGiveUnits(unitType, Amount))
			return false;

		FL_UnitType type = unitType as FL_UnitType;
		FL_FPPlayerEventHandler fpPlayer = player as FL_FPPlayerEventHandler;
		if (fpPlayer != null)
			fpPlayer.LogMessage.Send(new FL_NewHUD.LogInfo(ScriptLocalization.Get("Log/PickedUp"), itemText,
				type != null ? type.logIcon : null, 0f, type != null ? type.notifySound : null));
		if (type != null && !string.IsNullOrEmpty(type.grabSound))
			AkSoundEngine.PostEvent(type.grabSound, player.gameObject);

		if (listener != null)
			ExecuteEvents.Execute<FL_Events.IPickupHandler>(listener, new PickupEventData(EventSystem.current, gameObject, ItemTypeObject, Amount), FL_Events.onPickup);
		Destroy(gameObject);
		return true;
	}
}
