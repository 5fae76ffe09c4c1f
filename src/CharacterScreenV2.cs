/*
 * Runs the screen shown when a character is created or respawned, and fills the inventory with the
 * care package it displays. On Start it can generate a new character. It then calls
 * giveCarePackage, which picks ammo, consumables and possibly a part from upgrades, difficulty and
 * tutorial progress, gives them at once, and records each award as a CarePackageItem. LateUpdate
 * drives a state machine only while the page is settled: new-character animation, crate arrival, a
 * click to receive, delivery into profile tabs, the STEV animation, then FINISHED, which enables
 * the next-page button. countUnawardedCarePackageItems lets other display code hide units already
 * given but not yet visually delivered.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CharacterScreenV2 : MonoBehaviour, IPageNavigateListener {
	/// <summary>
	/// Set in Start and cleared in OnDisable only while it still points at this object.
	/// </summary>
	public static CharacterScreenV2 instance;

	/// <summary>
	/// Starts as UNSEEN, the enum default, until onArriveAt moves it on; changed only through
	/// setState so entry actions and the stateTime reset happen.
	/// </summary>
	private State state;
	/// <summary>
	/// Seconds since the last setState, counted only on frames when the page scroll is exactly 0.
	/// </summary>
	private float stateTime;
	
	private CarePackageItemContainer carePackageContainer;
	/// <summary>
	/// Ammo and Nanobot awards become one item carrying the whole count; every other unit type
	/// becomes one item per unit.
	/// </summary>
	private List<CarePackageItem> carePackageItems = new List<CarePackageItem>();

	/// <summary>
	/// When false the screen is a respawn: no generation, no zeroing of consumables, least-stocked
	/// ammo first, difficulty-biased amounts and one extra part.
	/// </summary>
	public bool generateNewCharacter = true;

	private Character character;
	private FL_PlayerInventory inventory;
	private PageManager pageManager;
	private ProfileDisplay profile;
	/// <summary>
	/// Its unit banks give the list of award types and their base counts; the player inventory is
	/// what actually receives units.
	/// </summary>
	private vp_Inventory carePackage;
	
	public Image mainBackground;
	[Header("New Character Sequence")]
	public string newCharacterStartClip;

	[Header("Care Package Sequence")] 
	public string carePackageClip;
	public AnimationCurve carePackageArrival;
	public float carePackageArrivalDuration;
	public float carePackageArrivalDelay;
	public float carePackageDeliveryDuration;
	public float carePackageGroupDeliveryDelay;
	public float carePackageItemDeliveryDelay;
	public TextMeshPro carePackageGroupFont;
	public float carePackageLabelDrop;
	public float carePackageGroupSpacing;
	public float carePackageGroupMargin;
	public float carePackageGroupLineHeight;
	public Rect carePackageArea;
	public Texture carePartBackground;
	public float carePartBackgroundScale;
	
	[Header("STEV Sequence")]
	public CutsceneAnimation stevAnimation;
	
	[Header("Misc")]
	public CutsceneAnimation middlePanelAnimation;

	public Vector2 nextPageButtonOffset;

	public enum State {
		UNSEEN,
		NEW_CHARACTER_ANIM,
		CHARACTER,
		CARE_PACKAGE_ANIM,
		CARE_PACKAGE_ARRIVAL,
		CARE_PACKAGE_CLICKBREAK,
		CARE_PACKAGE_DELIVERY,
		STEV,
		FINISHED
	}

	/// <summary>
	/// The character and inventory must be fetched before giveCarePackage runs, because it reads
	/// and changes both.
	/// </summary>
	private void Start() {
		instance = this;

		PlayerPersistence persistence = Campaign.instance.getPlayer();
		character = persistence.GetComponent<Character>();
		inventory = persistence.GetComponent<FL_PlayerInventory>();

		pageManager = GetComponent<PageManager>();
		// LateUpdate calls pageManager.draw itself each frame, in between the state machine and
		// the crate drawing.
		pageManager.drawsSelf = false;

		carePackage = GetComponent<vp_Inventory>();

		if (generateNewCharacter) {
			character.generate(Campaign.instance);
			character.apply();

			Campaign.instance.respawns++;
			
			if (Application.isConsolePlatform) {
				PlatformManager.Instance.UpdateStat(SocialStat.ClientsHydrated, 1);
			}
		}
		giveCarePackage();
	}

	private void OnDisable() {
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// Ranks two ammo types by the player's count divided by the care-package base count, using
	/// whole-number division, so a lower ratio sorts first; with base 10, holdings of 3 and 9 both
	/// give 0 and compare equal.
	/// </summary>
	int ammoAmountComparer(vp_ItemType item1, vp_ItemType item2) {
		FL_UnitBankType unit1 = item1 as FL_UnitBankType;
		FL_UnitBankType unit2 = item2 as FL_UnitBankType;

		return (inventory.GetUnitCount(unit1.Unit) / carePackage.GetUnitCount(unit1.Unit)) -
		       (inventory.GetUnitCount(unit2.Unit) / carePackage.GetUnitCount(unit2.Unit));
	}

	protected void giveCarePackage() {
		Upgrades upgrades = inventory.GetComponent<Upgrades>();

		if (generateNewCharacter) {
			// A new character starts with none of these consumables, so the care package becomes
			// its whole starting stock.
			inventory.TrySetUnitCount(inventory.GetUnitType("Nanobot"), 0);
			inventory.TrySetUnitCount(inventory.GetUnitType("Food"), 0);
			inventory.TrySetUnitCount(inventory.GetUnitType("Fuel"), 0);
			inventory.TrySetUnitCount(inventory.GetUnitType("Warp"), 0);
			inventory.TrySetUnitCount(inventory.GetUnitType("Torpedo"), 0);
			inventory.TrySetUnitCount(inventory.GetUnitType("Resurrect"), 0);

			List<vp_UnitBankInstance> banks = inventory.getAllUnitBanks();
			foreach (vp_UnitBankInstance bank in banks) {
				if (bank.UnitType is AmmoItem) {
					bank.Count = 0;
				}
			}
		}
		
		EquipmentSlots equipmentSlots = inventory.GetComponent<EquipmentSlots>();
		List<List<vp_ItemType>> ammoTypesPerSlot = new List<List<vp_ItemType>>();

		// Per equipment slot, keeps only the item types whose upgrade level is above 0.
		for (int i = 0; i < equipmentSlots.slots.Count; i++) {
			EquipmentSlots.Slot slot = equipmentSlots.slots[i];
			ammoTypesPerSlot.Add(new List<vp_ItemType>());
			for (int j = 0; j < slot.itemTypes.Count; j++) {
				if (upgrades.getLevel(slot.itemTypes[j]) > 0) {
					ammoTypesPerSlot[i].Add(slot.itemTypes[j]);
				}
			}
		}

		if (!generateNewCharacter) {
			foreach (List<vp_ItemType> slotAmmos in ammoTypesPerSlot) {
				// On respawn, combined with always taking index 0 below, this refills the types
				// the player holds least of.
				slotAmmos.Sort(ammoAmountComparer);
			}
		}

		// Stays true when there are no tutorial locations.
		bool completedOpeningTutorials = true;
		foreach (Campaign.TutorialLocation tutorial in Campaign.instance.tutorialLocations) {
			if (!tutorial.completed) {
				completedOpeningTutorials = false;
				break;
			}
		}

		int fuelRespawnLevel = upgrades.getLevel("FuelRespawn");
		List<vp_ItemType> ammoTypesToAward = new List<vp_ItemType>();

		if (Campaign.instance.demoMode) {
			for (var i = 0; i < ammoTypesPerSlot.Count; i++) {
				for (var j = 0; j < ammoTypesPerSlot[i].Count; j++) {
					var ammo = ammoTypesPerSlot[i][j] as FL_UnitBankType;
					ammoTypesToAward.Add(ammo.Unit);
				}				
			}
		} else {
			for (int i = 0; i < ammoTypesPerSlot.Count; i++) {
				// Up to two types per slot; each pick is removed, so a slot with one unlocked type
				// yields one award and none repeat.
				for (int j = 0; j < 2; ++j) {
					if (ammoTypesPerSlot[i].Count > 0) {
						int ammoSlot;
						if (generateNewCharacter) {
							ammoSlot = Random.Range(0, ammoTypesPerSlot[i].Count);
						} else {
							// Always pick the first for late-game respawns
							ammoSlot = 0;
						}

						FL_UnitBankType ammo = ammoTypesPerSlot[i][ammoSlot] as FL_UnitBankType;
						ammoTypesToAward.Add(ammo.Unit);
						ammoTypesPerSlot[i].RemoveAt(ammoSlot);
					}
				}
			}
		}

		// Bracketed with revertAutoWield after the part award, so every TryGiveUnits call here
		// runs with auto-wield disabled.
		inventory.disableAutoWield();
		foreach (vp_UnitBankInstance carePackageBank in carePackage.InternalUnitBanks) {
			// Ammo banks are skipped unless chosen above; every other bank starts from its base
			// count.
			if (carePackageBank.UnitType is AmmoItem && !ammoTypesToAward.Contains(carePackageBank.UnitType)) continue;
			int count = carePackageBank.Count;
			if (carePackageBank.UnitType.name == "Fuel") {
				if (Campaign.instance.demoMode) {
					count = 3;
				} else {
					// Level 0 gives 2 after the opening tutorials, else 1; levels 1 and 2 give 3
					// and 4; any other level keeps the base count.
					switch (fuelRespawnLevel) {
						case 0:
							count = completedOpeningTutorials ? 2 : 1;
							break;
						case 1:
						case 2:
							count = fuelRespawnLevel + 2;
							break;
					}
				}
			}
			if (carePackageBank.UnitType.name == "Food") {
				if (Campaign.instance.demoMode) {
					count = 3;
				} else {
					// Food also follows the FuelRespawn level, but at level 0 gives 3 before the
					// tutorials are done and 2 after.
					switch (fuelRespawnLevel) {
						case 0:
							count = completedOpeningTutorials ? 2 : 3;
							break;
						case 1:
						case 2:
							count = fuelRespawnLevel + 2;
							break;
					}
				}
			}
			if (carePackageBank.UnitType.name == "Resurrect") {
				// Tops Resurrect up to the upgrade level, e.g. level 2 while holding 1 gives 1;
				// holding more gives 0.
				switch (upgrades.getLevel("Resurrect")) {
					case 0: count = 0; break;
					case 1: count = Mathf.Max(1 - inventory.GetUnitCount("Resurrect"), 0); break;
					case 2: count = Mathf.Max(2 - inventory.GetUnitCount("Resurrect"), 0); break;
				}
			}
			if (count > 0) {
				float randomBias;
				if (Campaign.instance.demoMode) {
					randomBias = 1.0f; // Always range high in the demo so it doesn't feel awful
				} else if (!generateNewCharacter && carePackageBank.UnitType.name != "Fuel"
				           && carePackageBank.UnitType.name != "Food") {
					randomBias = DifficultyManager.getBiasedRandomValue(carePackageBank.UnitType);
				} else {
					randomBias = 0.5f;
				}
				// A bias of 0.5 leaves count unchanged; the demo's 1.0 scales by 1.5, so 3 Fuel
				// becomes RoundToInt(4.5), which is 4 because Mathf rounds halves to even.
				count = Mathf.RoundToInt((randomBias + 0.5f) * count);
				// Units per CarePackageItem; if ammo scales down to 0, count2Sum is 0 and nothing
				// is given, which also keeps the loop below from stepping by zero.
				int count2Sum = 1;
				if (carePackageBank.UnitType is AmmoItem) {
					if (upgrades.getLevel("AmmoRespawn") > 0) {
						// Raises ammo by half, rounded up: 3 becomes 5.
						count = Mathf.CeilToInt(count * 1.5f);
					}
					count = Mathf.RoundToInt(count * Campaign.getDifficultyAmmoCountMultiplier() * 
					                        Campaign.getDifficultyAmmoChanceMultiplier());
					count2Sum = count;
				}
				if (carePackageBank.UnitType.name == "Nanobot") {
					count2Sum = count;
				}
				if (count2Sum > 0) {
					inventory.TryGiveUnits(carePackageBank.UnitType, count);
					// Steps through count in groups of count2Sum: 4 Fuel with step 1 gives four
					// items, 12 ammo with step 12 gives one.
					for (int i = 0; i < count; i += count2Sum) {
						carePackageItems.Add(new CarePackageItem(carePackageBank.UnitType as FL_UnitType, count2Sum));
					}
				}
			}
		}
		

		if (!generateNewCharacter) {
			int partCountToAward = 1;
			List<PartItem> partsToAward = new List<PartItem>();
			// Asks for one part the player lacks that builds toward the cheapest reachable
			// upgrades.
			ChooseUsefulParts(partCountToAward, null, partsToAward);

			if (partsToAward.Count < 1) {
				// Choosing a part failed; probably because no upgrades were buildable and all parts are "missing".
				// Award a random part identified on this or past depths instead.
				List<PartItem> possiblePartSources = new List<PartItem>(inventory.partTypes);
				// Keeps only parts that can be found at the campaign's start depth.
				possiblePartSources.RemoveAll(part =>
					!part.isFoundAtDepth(Campaign.instance.startDepth)
				);
				if (possiblePartSources.Count > 0) {
					partsToAward.Add(possiblePartSources[Random.Range(0, possiblePartSources.Count)]);
				}
			}

			// Picks one candidate at random and removes it, so awarding more than one part can
			// never repeat a part.
			for (int i = 0; i < partCountToAward && partsToAward.Count > 0; ++i) {
				int partSlot = Random.Range(0, partsToAward.Count);
				PartItem partAwarded = partsToAward[partSlot];
				partsToAward.Remove(partAwarded);

				inventory.TryGiveUnits(partAwarded, 1);
				carePackageItems.Add(new CarePackageItem(partAwarded, 1));
			}
		}
		inventory.revertAutoWield();
		
		// Lays the crates out inside carePackageArea before any state draws them.
		carePackageContainer = new CarePackageItemContainer(carePackageItems,
			carePackageArea.xMin, carePackageArea.xMax, carePackageArea.yMin, carePackageArea.yMax);
		carePackageContainer.layoutForItems();

		Campaign.instance.respawning = false;
	}
	/// <summary>
	/// Ascending by required part count, so upgrades needing the fewest parts are checked first.
	/// </summary>
	public int SortByNumberOfPartsToBuild(Upgrade upgrade1, Upgrade upgrade2) {
		return upgrade1.parts.Count - upgrade2.parts.Count;
	}

	/// <summary>
	/// Walks the upgrade tree one tier per call: first the starting upgrades, then built or
	/// discovered upgrades with enabled DLC whose first prerequisite was in the previous tier. It
	/// gathers unheld parts found at the start depth, and recursion stops on an empty tier or once
	/// minCount parts are gathered.
	/// </summary>
	void ChooseUsefulParts(int minCount, List<Upgrade> lastCheckedUpgrades, List<PartItem> partsToAward) {
		Upgrades upgradesCollection = PlayerPersistence.instance.GetComponent<Upgrades>();

        List<Upgrade> upgradesToCheck;
		if (lastCheckedUpgrades == null) {
			upgradesToCheck = upgradesCollection.getStartingUpgrades();
		} else {
			upgradesToCheck = new List<Upgrade>();
			foreach (Upgrade upgrade in upgradesCollection.upgrades) {
				if (upgrade.state.phase == Upgrade.State.Phase.BUILT  || 
				    upgrade.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT) {
					if (upgrade.prerequisites.Count > 0 && lastCheckedUpgrades.Contains(upgradesCollection.findUpgrade(upgrade.prerequisites[0]))
					    && Campaign.isDLCEnabled(upgrade.dlc))
						upgradesToCheck.Add(upgrade);
				}
			}
		}
		
        if (upgradesToCheck.Count == 0)
            return;

        upgradesToCheck.Sort(SortByNumberOfPartsToBuild);

        // Largest part count among upgrades that contributed so far; once enough parts exist, the
        // loop stops at the first costlier upgrade, e.g. with upgrades needing 1, 1 and 2 parts
        // and minCount 1, a 1-part contribution stops it before the 2-part one.
        int partsPerUpgrade = 1;
        foreach (Upgrade upgrade in upgradesToCheck) {
	        if (upgrade.crafted || upgrade.isDisabled()) continue;

            if (upgrade.parts.Count > partsPerUpgrade && partsToAward.Count >= minCount)
                break;

            foreach (PartItem part in upgrade.parts) {
	            if (inventory.getUnitCount(part) < 1 &&
	                part.isFoundAtDepth(Campaign.instance.startDepth)) {
	                if (!partsToAward.Contains(part))
		                partsToAward.Add(part);
	                partsPerUpgrade = Mathf.Max(partsPerUpgrade, upgrade.parts.Count);
                }
            }
        }

        if (partsToAward.Count >= minCount)
            return;

        // Not enough parts in this tier, so the next tier is searched with the same partsToAward
        // list.
        ChooseUsefulParts(minCount, upgradesToCheck, partsToAward);
        return;
	}

	/// <summary>
	/// Does nothing until all scenes are loaded, no load screen is loading, and the page is within
	/// a scroll distance of 2.
	/// </summary>
	protected void LateUpdate() {
		if (!PageManager.master.allScenesLoaded || LoadScreen.hasInstance && LoadScreen.instance.isLoading || pageManager != null && Mathf.Abs(pageManager.scroll) >= 2) {
			return;
		}
		
		// Fetched on the first frame that gets past the guard; on respawn the new-character
		// sequence is skipped at once.
		if (profile == null) {
			profile = pageManager.getProfileDisplay();
			profile.setCharacterScreenV2Parent(this);
			if (generateNewCharacter) {
				profile.setNewCharacterSequenceTime(0f);
			} else {
				profile.skipNewCharacterSequence();
			}
		}

		// Time and item animations advance only when the page is fully in place, so they pause
		// while scrolling.
		if (pageManager.scroll == 0) {
			stateTime += Time.deltaTime;
			
			foreach (CarePackageItem carePackageItem in carePackageItems) {
				carePackageItem.update();
			}
		}
		
		// STATE MACHINE
		switch (state) {
			case State.UNSEEN:
				break;
			
			case State.NEW_CHARACTER_ANIM:
				if (!middlePanelAnimation.isPlaying()) {
					// After the intro panel animation, a respawn goes straight to the care
					// package.
					if (generateNewCharacter) {
						setState(State.CHARACTER);
					} else {
						setState(State.CARE_PACKAGE_ANIM);
					}
				}
				break;
			
			case State.CHARACTER:
				profile.setNewCharacterSequenceTime(stateTime);
				if (profile.getNewCharacterSequenceFinished()) {
					if (Achievements.instance != null) {
						Achievements.instance.onNewCharacter();
					}
					setState(State.CARE_PACKAGE_ANIM);
				}
				break;
			
			case State.CARE_PACKAGE_ANIM:
				if (!middlePanelAnimation.isPlaying()) {
					setState(State.CARE_PACKAGE_ARRIVAL);
				}
				break;
			
			case State.CARE_PACKAGE_ARRIVAL:
				// Waits until every item's arrival reaches 1; an empty item list counts as arrived
				// immediately.
				bool arrived = true;
				foreach (CarePackageItem carePackageItem in carePackageItems) {
					if (carePackageItem.arrival < 1) {
						arrived = false;
						break;
					}
				}
				if (arrived) {
					setState(State.CARE_PACKAGE_CLICKBREAK);
				}
				break;

			case State.CARE_PACKAGE_DELIVERY:
				bool complete = true;
				foreach (CarePackageItem carePackageItem in carePackageItems) {
					if (carePackageItem.getProcessProgress() < 1) {
						complete = false;
						break;
					}
				}
				if (complete) {
					setState(State.STEV);
				} else {
					// While delivery runs, the profile shows the tab of the first undelivered item
					// in container order.
					foreach (CarePackageItem carePackageItem in carePackageContainer.items) {
						if (carePackageItem.getProcessProgress() < 1) {
							profile.currentTab = carePackageItem.getProfileTab();
							break;
						}
					}
				}
				break;

			case State.STEV:
				if (!stevAnimation.isPlaying()) {
					setState(State.FINISHED);
				}
				break;
		}

		// Passes true only in CARE_PACKAGE_CLICKBREAK and FINISHED, the two states that wait on
		// the player.
		pageManager.draw(state == State.CARE_PACKAGE_CLICKBREAK || state == State.FINISHED);
		
		// MAIN BACKGROUND COLOR
		FUI.setInputLock(false);
		// Background colour comes from the profile's new-character sequence.
		mainBackground.color = profile.getNewCharacterBackgroundColour();

		// CARE PACKAGE - CRATES
		if (state == State.CARE_PACKAGE_ANIM || state == State.CARE_PACKAGE_ARRIVAL || state == State.CARE_PACKAGE_CLICKBREAK || state == State.CARE_PACKAGE_DELIVERY) {
			carePackageContainer.draw();
			
			foreach (CarePackageItem carePackageItem in carePackageItems) {
				carePackageItem.draw();
			}
		}

		// DISABLE INPUT ON CURRENT SCREEN AS WE ARE ANIMATING IN
		FUI.setInputLock(pageManager.scroll != 0);
		
		// NEXT PAGE BUTTONS -RECEIVE CARE PACKAGE
		bool receiveCarePackage = FUI.drawButton("UI/ReceiveCarePackageButtonLabel", "UI/ReceiveCarePackageButtonSubLabel",
			 (FUI.width * 1f) - (((FUI.width * 1f) - profile.width) - (FUI.gutter * 8f)) * 0.5f - (FUI.gutter * 4f) + nextPageButtonOffset.x,
			 (FUI.height * 1f) - FUI.gutter * 0.5f + nextPageButtonOffset.y, 1.0f, 1.0f, null, state == State.CARE_PACKAGE_CLICKBREAK,
			 null, null, null, null, "Accept1");

		// The receive button is drawn every frame, but a press only counts in
		// CARE_PACKAGE_CLICKBREAK.
		if (state == State.CARE_PACKAGE_CLICKBREAK && receiveCarePackage) {
			setState(State.CARE_PACKAGE_DELIVERY);
		}
		
		// NEXT PAGE BUTTONS - NEXT PAGE
		PageManager nextManager = pageManager.getNext();
		// Empty labels are used when there is no next page.
		string nextLabel = nextManager != null ? nextManager.getNextLabel() : string.Empty;
		string nextSubLabel = nextManager != null ? nextManager.getNextSubLabel() : string.Empty;
		bool nextPage = FUI.drawButton(nextLabel, nextSubLabel,
			(FUI.width * 1f) - FUI.gutter * 3f + nextPageButtonOffset.x,
			(FUI.height * 1f) - FUI.gutter * 0.5f + nextPageButtonOffset.y, 1.0f, 1.0f, null, state == State.FINISHED,
			null, null, null, null, "Next Page");
		
		if (state == State.FINISHED && nextPage) {
			pageManager.onNextButton();
		}
		
		// Releases the lock so it does not outlast this method.
		FUI.setInputLock(false);
	}
	
	/// <summary>
	/// True for every state except CARE_PACKAGE_CLICKBREAK and FINISHED.
	/// </summary>
	protected bool inAnimState() {
		return state == State.UNSEEN || state == State.NEW_CHARACTER_ANIM || state == State.CHARACTER ||
		       state == State.CARE_PACKAGE_ANIM || state == State.CARE_PACKAGE_ARRIVAL ||
		       state == State.CARE_PACKAGE_DELIVERY || state == State.STEV;
	}

	public void onNavigateTo() {
		WiseMusic wiseMusic = WiseGlobal.instance.GetComponent<WiseMusic>();
		wiseMusic.SetPageState(WiseMusic.PAGE_STATE.DEBRIEF);
	}

	/// <summary>
	/// Only the first arrival starts the sequence; arriving again later does not restart it.
	/// </summary>
	public void onArriveAt() {
		if (state == State.UNSEEN) {
			setState(State.NEW_CHARACTER_ANIM);
		}
	}

	public void onLeave() {
	}
	
	/// <summary>
	/// Runs the entry action of the new state, then resets stateTime.
	/// </summary>
	public void setState(State newState) {
		state = newState;
		
		switch (state) {
			case State.NEW_CHARACTER_ANIM:
				middlePanelAnimation.play(newCharacterStartClip);
				break;
			
			case State.CARE_PACKAGE_ANIM:
				middlePanelAnimation.play(carePackageClip);
				break;

			case State.CARE_PACKAGE_DELIVERY:
				// Each item's target comes from the profile, using its unit and its index in
				// carePackageItems.
				foreach (CarePackageItem carePackageItem in carePackageItems) {
					carePackageItem.setTargetPosition(profile.getItemTargetX(carePackageItem.unit, carePackageItems.IndexOf(carePackageItem)),
						profile.getItemTargetY(carePackageItem.unit, carePackageItems.IndexOf(carePackageItem)));
				}
				profile.currentTab = ProfileDisplay.Tab.STATUS;
				break;

			case State.STEV:
				stevAnimation.play(string.Empty);
				break;
		}
		
		stateTime = 0;
	}

	public State getState() {
		return state;
	}

	/// <summary>
	/// Returns how much of currentCount is still to be shown as arriving: all of it before the care
	/// package starts, none from STEV on. During the care package states it is the sum of
	/// undelivered items of that type, capped at currentCount; e.g. four undelivered Fuel items of
	/// 1 with currentCount 4 gives 4, and after one delivers it gives 3.
	/// </summary>
	public int countUnawardedCarePackageItems(FL_UnitType unitType, int currentCount) {
		int unawardedItems = 0;
		switch (state) {
			case State.UNSEEN:
			case State.NEW_CHARACTER_ANIM:
			case State.CHARACTER:
				unawardedItems = currentCount;
				break;
			
			case State.CARE_PACKAGE_ANIM:
			case State.CARE_PACKAGE_ARRIVAL:
			case State.CARE_PACKAGE_CLICKBREAK:
			case State.CARE_PACKAGE_DELIVERY:
				if (state != State.STEV && state != State.FINISHED) {
					foreach (CarePackageItem carePackageItem in carePackageItems) {
						if (carePackageItem.unit == unitType &&
						    carePackageItem.getProcessProgress() < 1) {
							unawardedItems += carePackageItem.count;
						}
					}
				}
				unawardedItems = Mathf.Min(unawardedItems, currentCount);
				break;
			
			case State.STEV:
			case State.FINISHED:
				unawardedItems = 0;
				break;
		}
		return unawardedItems;
	}
}
