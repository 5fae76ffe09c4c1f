/*
 * Runs once when the debrief screen starts: it hides the persistent player object and frees the
 * cursor, then settles the items collected on the mission, and OnDestroy undoes the hiding. After
 * a completed mission, each part that matches a still-needed upgrade part is kept, every other
 * part is broken into its components, and non-part items go to stock. createPartEntries then lists
 * the sorted parts. After a death nothing is settled, and in both cases the mission inventory is
 * emptied at the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Debrief : MonoBehaviour
{
	private PlayerPersistence player;

	private FL_PlayerInventory inventory;

	/// <summary>
	/// Filled by Start in mission-inventory order and read only by createPartEntries.
	/// </summary>
	private List<Debrief.SortedPart> sortedParts;

	public LootEntry entryPrefab;

	public RectTransform ammo;

	public RectTransform components;

	public RectTransform resources;

	public Text title;

	private void Start()
	{
		this.player = PlayerPersistence.instance;
		if (this.player != null)
		{
			vp_Utility.LockCursor = false;
			this.player.gameObject.SetActive(false);
		}
		List<PartItem> requiredParts = new List<PartItem>();
		if (this.player != null)
		{
			global::Upgrades upgrades = this.player.GetComponent<global::Upgrades>();
			if (upgrades != null)
			{
				requiredParts = upgrades.getRequiredParts();
			}
		}
		this.inventory = this.player.GetComponent<FL_PlayerInventory>();
		List<FL_UnitType> missionInventory = this.inventory.missionInventory;
		if (Campaign.instance.respawning)
		{
			this.title.text = "You Died";
			if (this.player != null)
			{
				FL_PlayerDamageHandler damageHandler = this.player.GetComponent<FL_PlayerDamageHandler>();
				if (damageHandler != null)
				{
					// A death refills health to its maximum before the player object is shown
					// again.
					damageHandler.CurrentHealth = damageHandler.MaxHealth;
				}
			}
		}
		else
		{
			this.title.text = "Mission Complete";
		}
		Character character = this.player.GetComponent<Character>();
		this.sortedParts = new List<Debrief.SortedPart>();
		if (!Campaign.instance.respawning)
		{
			foreach (FL_UnitType unit in missionInventory)
			{
				PartItem partItem = unit as PartItem;
				if (partItem == null)
				{
					// Fuel, food and the other mission items that are no part go to stock.
					this.inventory.TryGiveMissionUnit(unit.getSalvageType());
					continue;
				}
				Campaign.TutorialLocation tutorialLocation = Campaign.instance.tutorialLocations.Find((Campaign.TutorialLocation x) => !x.completed && x.guaranteedItem == partItem);
				if (tutorialLocation != null)
				{
					tutorialLocation.completed = true;
				}
				// Each match removes one entry from requiredParts, so a second copy of the same
				// part finds no entry and is recycled.
				int index = requiredParts.IndexOf(partItem);
				Debrief.SortedPart.Destination destination;
				if (index >= 0)
				{
					destination = Debrief.SortedPart.Destination.Keep;
					this.inventory.TryGiveMissionUnit(partItem);
					requiredParts.RemoveAt(index);
				}
				else
				{
					destination = Debrief.SortedPart.Destination.Recycle;
					foreach (PartItem.ComponentCount componentCount in partItem.destructComponents)
					{
						int count = componentCount.count;
						int bonus = 0;
						// The RECYCLER trait adds 5% of each component count, with the fractional
						// part paid as a chance: a count of 30 gives 1.5, so a bonus of 1 plus a
						// 50% chance of a second, yielding 31 or 32.
						if (character.hasTrait(CharacterTrait.Tag.RECYCLER))
						{
							bonus = Mathf.FloorToInt((float)count * 0.05f);
							if (UnityEngine.Random.value < (float)count * 0.05f - (float)bonus)
							{
								bonus++;
							}
							count += bonus;
						}
						this.inventory.TryGiveUnits(componentCount.componentItem, count);
					}
				}
				this.sortedParts.Add(new Debrief.SortedPart(partItem, destination));
			}
			this.createPartEntries();
		}
		// This also runs on death, so everything carried on a failed mission is dropped without
		// being settled.
		missionInventory.Clear();
	}

	private void createPartEntries()
	{
		// Rows sit under the ammo panel, 30 units apart; y drops before each row, so the first
		// lands at 240 and the next at 210.
		int y = 270;
		foreach (Debrief.SortedPart sortedPart in this.sortedParts)
		{
			LootEntry lootEntry = UnityEngine.Object.Instantiate<LootEntry>(this.entryPrefab);
			lootEntry.typeText.text = sortedPart.part.singularName;
			if (sortedPart.destination == Debrief.SortedPart.Destination.Keep)
			{
				lootEntry.countText.text = "Kept";
				lootEntry.countText.color = Color.white;
				lootEntry.totalText.text = string.Empty;
			}
			else
			{
				lootEntry.countText.text = "Recycled";
				lootEntry.countText.color = Color.green;
				lootEntry.totalText.text = string.Empty;
				// Lists the base counts from destructComponents, so any RECYCLER bonus granted in
				// Start does not appear here.
				foreach (PartItem.ComponentCount componentCount in sortedPart.part.destructComponents)
				{
					Text totalText = lootEntry.totalText;
					string current = totalText.text;
					totalText.text = string.Concat(new object[]
					{
						current,
						componentCount.count,
						"x ",
						componentCount.componentItem.collectiveName,
						" "
					});
				}
			}
			lootEntry.transform.SetParent(this.ammo.transform);
			RectTransform rectTransform = lootEntry.GetComponent<RectTransform>();
			y -= 30;
			rectTransform.anchoredPosition = new Vector2(0f, (float)y);
		}
	}

	private void OnDestroy()
	{
		if (this.player != null)
		{
			vp_Utility.LockCursor = true;
			this.player.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Pairs a mission part with whether Start kept or recycled it, for display.
	/// </summary>
	public struct SortedPart
	{
		public enum Destination
		{
			Keep,
			Recycle
		}
		public PartItem part;
		public Debrief.SortedPart.Destination destination;
		public SortedPart(PartItem part, Debrief.SortedPart.Destination destination)
		{
			this.part = part;
			this.destination = destination;
		}
	}
}
