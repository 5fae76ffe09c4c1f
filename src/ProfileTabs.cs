using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The older profile panel's tabs; the inventory tab lists the parts the player holds, one line a
/// part with its count, and is refreshed when they change (e.g. after a build).
/// </summary>
public class ProfileTabs : MonoBehaviour
{
	public static ProfileTabs instance;

	public TextMeshProUGUI inventoryList;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void OnEnable()
	{
		RefreshInvTab();
	}

	public void RefreshInvTab()
	{
		PlayerPersistence player = PlayerPersistence.instance;
		if (inventoryList == null || player == null)
		{
			return;
		}
		FL_PlayerInventory inventory = player.GetComponent<FL_PlayerInventory>();
		List<PartItem> listed = new List<PartItem>();
		List<string> lines = new List<string>();
		foreach (PartItem part in inventory.getAllParts())
		{
			if (listed.Contains(part))
			{
				continue;
			}
			listed.Add(part);
			int count = inventory.getUnitCount(part);
			lines.Add((count > 1 ? part.pluralName : part.singularName) + "  x" + count);
		}
		inventoryList.text = string.Join("\n", lines);
	}
}
