/*
 * Defines a part with one component list for building and one for recycling, both applied to a
 * player inventory. canBuildFrom and canBuildFromProgress only read counts. buildFor takes the
 * construct components and gives one part. recycleFor optionally takes one part and gives the
 * destruct components, plus a bonus for recycler characters. The comparers sort parts by depth
 * then name, or by name alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PartItem : FL_UnitType
{
	protected override string locCategory
	{
		get
		{
			return "Part";
		}
	}

	/// <summary>
	/// Major means at least one construct entry, and minor is its exact opposite.
	/// </summary>
	public bool isMajor()
	{
		return this.constructComponents.Length >= 1;
	}

	public bool isMinor()
	{
		return this.constructComponents.Length < 1;
	}

	public bool isExtra()
	{
		return (base.dlc != PlatformManager.DLC.BASE);
	}

	public int getDestructComponentTotal()
	{
		int total = 0;
		for (int i = 0; i < this.destructComponents.Length; i++)
		{
			total += this.destructComponents[i].count;
		}
		return total;
	}

	public bool canBuildFrom(FL_PlayerInventory inventory)
	{
		bool result = true;
		foreach (PartItem.ComponentCount componentCount in this.constructComponents)
		{
			if (inventory.getUnitCount(componentCount.componentItem) < componentCount.count)
			{
				result = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Adds up the required counts and the held counts, capping each held count at its need, so
	/// needs of 3 and 2 with holdings of 5 and 1 give (3+1)/5 = 0.8.
	/// </summary>
	public float canBuildFromProgress(FL_PlayerInventory inventory)
	{
		int required = 0;
		int available = 0;
		foreach (PartItem.ComponentCount componentCount in this.constructComponents)
		{
			required += componentCount.count;
			available += Mathf.Min(inventory.getUnitCount(componentCount.componentItem), componentCount.count);
		}
		return available * 1f / required;
	}

	public void buildFor(FL_PlayerInventory inventory)
	{
		foreach (PartItem.ComponentCount componentCount in this.constructComponents)
		{
			// Entries with a count of zero are skipped; a failed removal only logs, the loop goes
			// on, and the part is still given below.
			if (componentCount.count > 0 && !inventory.TryRemoveUnits(componentCount.componentItem, componentCount.count, false))
			{
				Debug.LogError("Not enough components of type " + componentCount.componentItem.name + " to build " + base.name);
			}
		}
		inventory.TryGiveUnits(this, 1);
	}

	public void recycleFor(FL_PlayerInventory inventory, Character character, bool removeThis = true)
	{
		if (removeThis)
		{
			inventory.TryRemoveUnits(this, 1, false);
		}
		foreach (PartItem.ComponentCount componentCount in this.destructComponents)
		{
			int giveCount = componentCount.count;
			if (character.hasTrait(CharacterTrait.Tag.RECYCLER))
			{
				// The bonus is rounded up for each entry, so a count of 3 with a bonus factor of
				// 0.5 gives 3 + ceil(1.5) = 5.
				giveCount += Mathf.CeilToInt(giveCount * Character.recyclerBonus);
			}
			if (componentCount.count > 0 && !inventory.TryGiveUnits(componentCount.componentItem, giveCount))
			{
				Debug.LogError("Failed to give components of type " + componentCount.componentItem.name + " when recycling " + base.name);
			}
		}
	}

	public PartItem.ComponentCount[] constructComponents;
	public PartItem.ComponentCount[] destructComponents;

	[Serializable]
	public class ComponentCount
	{
		public ComponentItem componentItem;
		public int count;
	}

	public class LevelThenNameComparer : IComparer<PartItem>
	{
		public int Compare(PartItem x, PartItem y)
		{
			// A lower foundAtDepth sorts first, and ties fall back to a case-insensitive
			// comparison of singular names.
			if (x.foundAtDepth < y.foundAtDepth)
			{
				return -1;
			}
			if (x.foundAtDepth > y.foundAtDepth)
			{
				return 1;
			}
			return new CaseInsensitiveComparer().Compare(x.singularName, y.singularName);
		}
	}

	public class NameComparer : IComparer<PartItem>
	{
		public int Compare(PartItem x, PartItem y)
		{
			return new CaseInsensitiveComparer().Compare(x.singularName, y.singularName);
		}
	}
}
