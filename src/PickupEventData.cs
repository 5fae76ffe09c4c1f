using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>A pickup taken by the player: the pickup's object, its item type and how many.</summary>
public class PickupEventData : BaseEventData
{
	public GameObject pickup;
	public vp_ItemType itemType;
	public int amount;

	public PickupEventData(EventSystem eventSystem, GameObject pickup, vp_ItemType itemType, int amount) : base(eventSystem)
	{
		this.pickup = pickup;
		this.itemType = itemType;
		this.amount = amount;
	}
}
