/*
 * Runs a scripted ship level. On start it decides whether the player is arriving for the first
 * time, has respawned, or is returning. It then places the player, opens doors, prepares a storage
 * container of items and starts a voiced dialog. Presses on named buttons, trigger zones and HUD
 * mode changes feed into the mission, which reads the state, the progress stage and a set of
 * string flags to choose a response. The same interact routine both tests whether a button is
 * usable and performs its effect, so availability checks and presses go through the same
 * conditions. Dialog lines are chained through onDialogEnd, which receives the tag of the line
 * that finished and starts the next one.
 */
using System.Collections.Generic;
using System.Linq;

using TORVATRA;

using UnityEngine;

using I2.Loc;

using Random = UnityEngine.Random;

public class VoidArkMission : Mission
{
	/// <summary>
	/// Set once in Start: Initial when the campaign has zero respawns, Respawn when the campaign
	/// reports respawning, Return otherwise. It selects the spawn point, which doors open and which
	/// dialog opens the level.
	/// </summary>
	public enum State { Initial, Respawn, Return };
	public State state = State.Initial;

	/// <summary>
	/// Members are ordered and compared with &gt;=, and Start casts the campaign's startDepth
	/// straight into this enum (0 is FTL, 1 is HACS, 2 is Cooling). Reordering the members changes
	/// both of those meanings.
	/// </summary>
	public enum Progress { FTL = 0, HACS, Cooling, Transmitter, Hat, End };
	public Progress progress = Progress.FTL;

	/// <summary>
	/// Copied from the campaign in Start. When true at HACS or Cooling, the BACS, HR unit and PAL
	/// branches treat the player as bringing progress to deliver rather than rechecking a station.
	/// </summary>
	public bool pendingProgress = false;

	/// <summary>
	/// Tag of the prompt shown last. clearPrompt hides the prompt only when its tag matches, so
	/// clearing "UseMap" does nothing while the "OpenDoor" prompt is the current one.
	/// </summary>
	private string currentPromptTag = string.Empty;

	/// <summary>
	/// Story flags that last only for this load, because Start creates the set empty. interact and
	/// onDialogEnd check them so that one-time dialogs do not repeat and later branches unlock,
	/// e.g. FTLFailed enables the GoSTEV branch at the BACS button.
	/// </summary>
	protected HashSet<string> flags;

	/// <summary>
	/// The cryo spawn is used for the Initial and Respawn states, and the STEV spawn is used for
	/// Return.
	/// </summary>
	public SpawnPoint cryoSpawn;
	public SpawnPoint STEVSpawn;

	/// <summary>
	/// In the Initial state this icon is reparented onto the player. In the Respawn and Return
	/// states it is destroyed in Start.
	/// </summary>
	public TORVATRA.DMMapIcon playerArrowIcon;

	/// <summary>
	/// Destroyed in Start for Respawn and Return, and on the first failed FTL press in the Initial
	/// flow.
	/// </summary>
	public TORVATRA.DMMapIcon ftlArrowIcon;

	/// <summary>
	/// Destroyed in Start on Return and after the PAL button is pressed, so the PAL step can be
	/// completed at most once per load.
	/// </summary>
	public GameObject PAL;

	public Door STEVDoor;
	public Door HRDoor;
	public Door BridgeDoor;

	/// <summary>
	/// Only the Container found among this module's children is used: setupProperty hands it the
	/// list of items to return.
	/// </summary>
	public Module propertyModule;

	public GameObject HRUnit;
	public GameObject HRExplosion;

	public Sprite FTLIcon;
	public Sprite BACSIcon;
	public Sprite HRIcon;
	public Sprite PALIcon;
	public Sprite STEVIcon;

	/// <summary>
	/// Fetched from PlayerPersistence in Start. setupProperty and interact read them, so they must
	/// be assigned before either runs.
	/// </summary>
	protected FL_PlayerInventory inventory;
	protected Upgrades upgrades;
	protected EquipmentSlots slots;

	/// <summary>
	/// One entry per equipment slot: either the saved selected index, or -1 when nothing usable was
	/// selected. setupProperty fills it, and the PAL button reads it to restore the loadout.
	/// </summary>
	private List<int> slotSelections;

	/// <summary>
	/// The three test fields are read only when Campaign.instance is null, so the scene can be
	/// started directly in a chosen state and stage.
	/// </summary>
	public State testState = State.Initial;

	public Progress testProgress = Progress.FTL;

	public bool testPendingProgress = false;

	/// <summary>
	/// Destroys the game object of whichever mission currently holds the shared instance, then
	/// registers this one, so later calls through instance reach this mission.
	/// </summary>
	protected override void Awake()
	{
		// since we're not the starting mission
		// we need to destroy the "starting" mission
		// replacing it with a new one
		if (instance != null)
		{
			Destroy(instance.gameObject);
		}

		instance = this;
	}

	/// <summary>
	/// Reads persistent player components, derives state, progress and pendingProgress from the
	/// campaign (or from the test fields), then sets up the scene for that state. Each opening
	/// dialog runs after a one-second timer and routes its end to onDialogEnd.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// Created before the state switch because the Respawn branch may add HROverheat.
		flags = new HashSet<string>();

		// get persistent data components
		inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
		upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
		slots = PlayerPersistence.instance.GetComponent<EquipmentSlots>();

		// Example: respawns 2 with respawning false gives Return, while respawns 0 gives Initial
		// whatever respawning holds.
		if (Campaign.instance != null)
		{
			// initialize state and progress based on respawn and return status
			if (Campaign.instance.respawns == 0)
			{
				state = State.Initial;
			}
			else if (Campaign.instance.respawning)
			{
				state = State.Respawn;
			}
			else
			{
				state = State.Return;
			}

			// initialize progress
			progress = (Progress)Campaign.instance.startDepth;

			// initialize pending progress
			pendingProgress = Campaign.instance.pendingProgress;
		}
		else
		{
			// initialize custom state and progress
			state = testState;
			progress = testProgress;
			pendingProgress = testPendingProgress;

			// if we're returning
			if (state == State.Return)
			{
				// give key cards to make this easier (this is just for testing anyways)
				vp_UnitType key = inventory.GetUnitType("STEVKey");
				inventory.TryGiveUnits(key, 1);

				if (progress >= Progress.HACS)
				{
					key = inventory.GetUnitType("CitizenCard");
					inventory.TryGiveUnits(key, 1);
				}

				if (progress >= Progress.Cooling)
				{
					key = inventory.GetUnitType("HR");
					inventory.TryGiveUnits(key, 1);
				}
			}
		}

		switch (state)
		{
			case State.Initial:
			{
				movePlayer(cryoSpawn);

				// Passing false for worldPositionStays, then zeroing the local position, puts the
				// arrow exactly on the player and makes it follow the player's movement.
				playerArrowIcon.transform.SetParent(playerEvent.gameObject.transform, false);
				playerArrowIcon.transform.localPosition = new Vector3(0, 0, 0);

				setupProperty();

				// The tag "Thaw_1" comes back through onDialogEnd, which continues with Thaw_2 and
				// then the door prompt.
				vp_Timer.In(1f, () =>
				{
					DialogManager.instance.ShowDialog(
						DialogManager.Speaker.BACS,
						"Play_Dialog_Thaw_1_BACS",
						ScriptLocalization.Get("Dialog/Thaw_1_BACS"),
						onDialogEnd,
						tag: "Thaw_1",
						playSound: false
					);
				});
				break;
			}
			case State.Respawn:
			{
				movePlayer(cryoSpawn);

				// On respawn the STEV door starts open, and from HACS on the HR door does too, so
				// areas reached earlier do not have to be unlocked again.
				STEVDoor.requestOpenState(true, true);

				if (progress >= Progress.HACS)
				{
					HRDoor.requestOpenState(true, true);
				}

				// At Cooling without pending progress the HR is treated as overheated. The HR unit
				// button then refuses and the HR button plays the overheated line. At the BACS
				// button the respawn shortcut is checked first, so it takes precedence.
				if (!pendingProgress && progress == Progress.Cooling)
				{
					flags.Add("HROverheat");
				}

				// we don't have progress to give the player (yet)
				// destroy their arrow icon
				Destroy(playerArrowIcon);
				Destroy(ftlArrowIcon);

				setupProperty();

				vp_Timer.In(1f, () =>
				{
					// selectRandom picks one of three variants of the base name. The result builds
					// both the sound event name and the localization key, so each variant needs
					// both.
					string selected = DialogManager.selectRandom("ThawRespawn_1_BACS", 3);

					DialogManager.instance.ShowDialog(
						DialogManager.Speaker.BACS,
						"Play_Dialog_" + selected,
						ScriptLocalization.Get("Dialog/" + selected),
						onDialogEnd,
						tag: "ThawRespawn_1_BACS",
						playSound: false
					);
				});

				break;
			}
			case State.Return:
			{
				// setupProperty is not run on Return, so the container is not initialised and slot
				// selections are left as they are.
				movePlayer(STEVSpawn);

				STEVDoor.requestOpenState(true, true);

				if (progress >= Progress.Cooling)
				{
					HRDoor.requestOpenState(true, true);
				}

				Destroy(playerArrowIcon);
				Destroy(ftlArrowIcon);

				Destroy(PAL);

				// Only HACS and Cooling have a return dialog; returning at any other stage starts
				// silently.
				switch (progress)
				{
					case Progress.HACS:
					{
						vp_Timer.In(1f, () =>
						{
							DialogManager.instance.ShowDialog(
								DialogManager.Speaker.BACS,
								"Play_Dialog_ReturnCard_1_BACS",
								ScriptLocalization.Get("Dialog/ReturnCard_1_BACS"),
								onDialogEnd,
								tag: "ReturnCard_1"
							);
						});

						break;
					}
					case Progress.Cooling:
					{
						vp_Timer.In(1f, () =>
						{
							DialogManager.instance.ShowDialog(
								DialogManager.Speaker.BACS,
								"Play_Dialog_ReturnHR_1_BACS",
								ScriptLocalization.Get("Dialog/ReturnHR_1_BACS"),
								onDialogEnd,
								tag: "ReturnHR_1"
							);
						});

						break;
					}
				}

				break;
			}
		}
	}

	/// <summary>
	/// Teleports the persistent player to the spawn point and points the camera along the spawn's
	/// yaw and pitch.
	/// </summary>
	private void movePlayer(SpawnPoint spawnPoint)
	{
		// move player to new spawn point
		PlayerPersistence.instance.transform.position = spawnPoint.transform.position;

		// get the camera component
		FL_FPCamera camera = PlayerPersistence.instance.getMainCamera();

		// get angle directly from quaternion (this is very hacky)
		camera.Yaw = spawnPoint.transform.rotation.eulerAngles.y;
		// eulerAngles gives components in 0–360, so a spawn tilted ten degrees up yields a pitch
		// of 350 rather than -10.
		camera.Pitch = spawnPoint.transform.rotation.eulerAngles.x;
	}

	/// <summary>
	/// Builds the respawn loadout. It saves and clears slot selections, zeroes consumables and ammo
	/// on the player, picks up to two owned items per slot at random, then fills the container with
	/// the difference between the loadout and what the player holds.
	/// </summary>
	private void setupProperty()
	{
		Container container = propertyModule.GetComponentInChildren<Container>();

		slotSelections = new List<int>();

		foreach (EquipmentSlots.Slot slot in this.slots.slots)
		{
			// A selection is saved only if the slot has one and the upgrade level for that item is
			// above zero. Example: index 2 pointing to an unowned item is stored as -1.
			if (slot.selectedIndex >= 0 && upgrades.getLevel(slot.getSelection()) > 0)
			{
				slotSelections.Add(slot.selectedIndex);
			}
			else
			{
				slotSelections.Add(-1);
			}

			// Clearing every selection leaves the player unequipped until the PAL button restores
			// the saved indices.
			slot.selectedIndex = -1;
		}

		// loadout inventory
		vp_Inventory validator = GetComponent<vp_Inventory>();

		// zero out consumables in storage
		inventory.TrySetUnitCount(inventory.GetUnitType("Nanobot"), 0);
		inventory.TrySetUnitCount(inventory.GetUnitType("Food"), 0);
		inventory.TrySetUnitCount(inventory.GetUnitType("Fuel"), 0);
		inventory.TrySetUnitCount(inventory.GetUnitType("Warp"), 0);
		inventory.TrySetUnitCount(inventory.GetUnitType("Torpedo"), 0);
		inventory.TrySetUnitCount(inventory.GetUnitType("STEVKey"), 0);

		// zero out ammo in storage
		List<vp_UnitBankInstance> items = inventory.getAllUnitBanks();
		foreach (vp_UnitBankInstance item in items)
		{
			if (item.UnitType is AmmoItem)
			{
				// Ammo is zeroed for every ammo bank, so ammo comes back only through the
				// container.
				item.Count = 0;
			}
		}

		// This local list shadows the field, which is reached as this.slots; it holds, per slot,
		// the item types with an upgrade level above zero.
		List<List<vp_ItemType>> slots = new List<List<vp_ItemType>>();

		for (int i = 0; i < this.slots.slots.Count; i++)
		{
			EquipmentSlots.Slot slot = this.slots.slots[i];

			slots.Add(new List<vp_ItemType>());

			for (int j = 0; j < slot.itemTypes.Count; j++)
			{
				// if this is an item we own, add it to our pool for this slot
				if (upgrades.getLevel(slot.itemTypes[j]) > 0)
				{
					slots[i].Add(slot.itemTypes[j]);
				}
			}
		}

		List<vp_ItemType> randomlySelectedItems = new List<vp_ItemType>();

		// Draws up to two distinct items per slot without replacement. A pool of three owned items
		// yields two different picks, a pool of one yields one, and an empty pool yields none.
		for (int i = 0; i < slots.Count; i++)
		{
			// for two times
			for (int j = 0; j < 2; j++)
			{
				// if there's an item left
				if (slots[i].Count > 0)
				{
					int randomIndex = Random.Range(0, slots[i].Count);

					// get the actual unit type
					FL_UnitBankType unitType = slots[i][randomIndex] as FL_UnitBankType;

					// remember that we selected this unit type
					randomlySelectedItems.Add(unitType.Unit);

					// remove the added item
					slots[i].RemoveAt(randomIndex);
				}
			}
		}

		// what is in the container
		LevelInstance.ContainerState containerState = new LevelInstance.ContainerState();
		containerState.contents = new List<LevelInstance.ContainerItem>();
		containerState.locked = false;

		// cycle unit banks
		foreach (vp_UnitBankInstance item in validator.InternalUnitBanks)
		{
			// how much of this unit to put in container
			int count = item.Count;

			// if this item is the fuel item
			if (item.UnitType.name == "Fuel")
			{
				int fuelRespawnUpgradeLevel = upgrades.getLevel("FuelRespawn");

				// 3 minutes of fuel
				if (fuelRespawnUpgradeLevel == 1) // 3 min
				{
					// 3 min of fuel
					count = 3;
				}
			}

			// if we have at least one in the loadout
			if (count > 0)
			{
				int playerItemCount = inventory.getUnitCount(item.UnitType);

				// if the item is ammo
				if (item.UnitType is AmmoItem)
				{
					// if we have the big ammo upgrade
					if (upgrades.getLevel("AmmoRespawn") > 0)
					{
						// Example: 10 rounds with the ammo upgrade becomes CeilToInt(15.0) = 15.
						count = Mathf.CeilToInt(count * 1.5f);
					}

					// apply difficulty respawn ammo multiplier
					count = Mathf.RoundToInt(count * Campaign.getDifficultyAmmoCountMultiplier() * Campaign.getDifficultyAmmoChanceMultiplier());
				}

				// The delta uses the adjusted count: a target of 12 against 4 held puts 8 into the
				// container.
				int delta = count - playerItemCount;

				// if we started the level with more than we have now
				if (item.Count > playerItemCount)
				{
					// if this is ammo and NOT a randomly selected item
					if (item.UnitType is AmmoItem && !randomlySelectedItems.Contains(item.UnitType))
					{
						// continue to next item
						// do NOT return any ammo unless it's random
						// just to be fair
						continue;
					}

					// create container item
					LevelInstance.ContainerItem containerItem = new LevelInstance.ContainerItem();
					containerItem.unitType = item.UnitType.name;
					containerItem.count = delta;

					// add to container
					containerState.contents.Add(containerItem);
				}
			}
		}

		// if we have the resurrect perk
		int resurrectUpgradeLevel = upgrades.getLevel("Resurrect");

		if (resurrectUpgradeLevel > 0)
		{
			// make sure we have it at all
			if (inventory.getUnitCount(inventory.GetUnitType("Resurrect")) < 1)
			{
				// create container item
				LevelInstance.ContainerItem containerItem = new LevelInstance.ContainerItem();
				containerItem.unitType = inventory.GetUnitType("Resurrect").name;
				containerItem.count = 1;

				// add to container
				containerState.contents.Add(containerItem);
			}
		}

		// give the container the state we decided on
		container.init(containerState);
	}

	/// <summary>
	/// Sends the prompt to the HUD and remembers its tag so that only a matching clearPrompt call
	/// hides it.
	/// </summary>
	private void showPrompt(string prompt, string tag)
	{
		playerEvent.Prompt.Send(prompt);
		currentPromptTag = tag;
	}

	private void clearPrompt(string tag)
	{
		if (currentPromptTag == tag)
		{
			playerEvent.ClearPrompt.Send();
		}
	}

	/// <summary>
	/// Continues dialog chains: each case receives the tag of the line that just ended and usually
	/// starts the next line with a new tag, which returns here in turn. A tag with no case ends its
	/// chain.
	/// </summary>
	public void onDialogEnd(string tag)
	{
		switch (tag)
		{
			case "Thaw_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_Thaw_2_BACS",
					ScriptLocalization.Get("Dialog/Thaw_2_BACS"),
					onDialogEnd,
					tag: "Thaw_2"
				);

				break;
			}
			case "Thaw_2":
			{
				if (!flags.Contains("DoorOpened"))
				{
					// Looks up a localized name for the key bound to Interact. If the lookup
					// returns empty, it falls back to the raw binding name.
					string key = ScriptLocalization.GetSafe("Key/" + vp_Input.Instance.Buttons["Interact"].ToString());

					if (key == string.Empty)
					{
						key = vp_Input.Instance.Buttons["Interact"].ToString();
					}

					// inform player how to open door
					showPrompt(ScriptLocalization.Get("Mission/RightClickOpen").Replace("KEY", key), "OpenDoor");
				}

				break;
			}
			case "GoFTL_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_FTL_2_BACS",
					ScriptLocalization.Get("Dialog/FTL_2_BACS"),
					onDialogEnd,
					tag: "GoFTL_2"
				);

				// The FTL objective is added as the second FTL line starts, and is removed the
				// first time the FTL button is pressed.
				playerEvent.AddObjective.Send(new FL_NewHUD.ObjectiveInfo(ScriptLocalization.Get("HUD/FTL"), FTLIcon));

				break;
			}
			case "GoFTL_2":
			{
				// The map prompt is cleared by onHUDMode on any HUD mode change, and by the FTL
				// and BACS buttons.
				showPrompt(ScriptLocalization.Get("Mission/TabMap"), "UseMap");
				break;
			}
			case "GoSTEV_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_GoSTEV_2_BACS",
					ScriptLocalization.Get("Dialog/GoSTEV_2_BACS"),
					onDialogEnd,
					tag: "GoSTEV_2"
				);

				break;
			}
			case "GoSTEV_2":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_GoSTEV_3_BACS",
					ScriptLocalization.Get("Dialog/GoSTEV_3_BACS"),
					onDialogEnd,
					tag: "GoSTEV_3"
				);

				playerEvent.AddObjective.Send(new FL_NewHUD.ObjectiveInfo(ScriptLocalization.Get("HUD/STEV"), STEVIcon));

				// open the door for the player
				STEVDoor.requestOpenState(true, true);

				break;
			}
			case "FTLFail_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.WCG,
					"Play_Dialog_FTLFail_2_BACS",
					ScriptLocalization.Get("Dialog/FTLFail_2_BACS"),
					onDialogEnd,
					tag: "FTLFail_2"
				);

				break;
			}

			case "FTLFail_2":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.WCG,
					"Play_Dialog_ReturnClient_1_BACS",
					ScriptLocalization.Get("Dialog/ReturnClient_1_BACS"),
					onDialogEnd,
					tag: "FTLFail_3"
				);

				// The BACS objective added here is removed when the BACS button starts the GoSTEV
				// dialog.
				playerEvent.AddObjective.Send(new FL_NewHUD.ObjectiveInfo(ScriptLocalization.Get("HUD/BACS"), BACSIcon));

				break;
			}
			case "GoSTEVRespawn_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_GoSTEVRespawn_2_BACS",
					ScriptLocalization.Get("Dialog/GoSTEVRespawn_2_BACS"),
					onDialogEnd,
					tag: "GoSTEVRespawn_2"
				);

				break;
			}
			case "ReturnCard_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_ReturnCard_2_BACS",
					ScriptLocalization.Get("Dialog/ReturnCard_2_BACS"),
					onDialogEnd,
					tag: "ReturnCard_2"
				);

				break;
			}
			case "ReturnCard_2":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_ReturnCard_3_BACS",
					ScriptLocalization.Get("Dialog/ReturnCard_3_BACS"),
					onDialogEnd,
					tag: "ReturnCard_3"
				);

				break;
			}
			case "FTL_RegisterCard_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_FTL_RegisterCard_2_BACS",
					ScriptLocalization.Get("Dialog/FTL_RegisterCard_2_BACS"),
					onDialogEnd,
					tag: "FTL_RegisterCard_2"
				);

				break;
			}

			case "FTL_RegisterCard_2":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_ReturnClient_1_BACS",
					ScriptLocalization.Get("Dialog/ReturnClient_1_BACS"),
					onDialogEnd,
					tag: "FTL_RegisterCard_3"
				);

				break;
			}
			case "HR_Missing_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_HR_Missing_2_BACS",
					ScriptLocalization.Get("Dialog/HR_Missing_2_BACS"),
					onDialogEnd,
					tag: "HR_Missing_2"
				);

				break;
			}

			case "HR_Missing_2":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_HR_Missing_3_BACS",
					ScriptLocalization.Get("Dialog/HR_Missing_3_BACS"),
					onDialogEnd,
					tag: "HR_Missing_3"
				);

				break;
			}

			case "HR_Missing_3":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_ReturnClient_1_BACS",
					ScriptLocalization.Get("Dialog/ReturnClient_1_BACS"),
					onDialogEnd,
					tag: "HR_Missing_4"
				);

				break;
			}

			case "BACS_GetHR_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_BACS_GetHR_2_BACS",
					ScriptLocalization.Get("Dialog/BACS_GetHR_2_BACS"),
					onDialogEnd,
					tag: "BACS_GetHR_2"
				);

				break;
			}

			case "BACS_GoPAL_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_BACS_GoPAL_2_BACS",
					ScriptLocalization.Get("Dialog/BACS_GoPAL_2_BACS"),
					onDialogEnd,
					tag: "BACS_GoPAL_2"
				);

				break;
			}

			case "BACS_GetHR_Shortcut_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_BACS_GetHR_1_BACS",
					ScriptLocalization.Get("Dialog/BACS_GetHR_1_BACS"),
					onDialogEnd,
					tag: "BACS_GetHR_Shortcut_2",
					playSound: false
				);

				break;
			}

			case "BACS_GetHR_Shortcut_2":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_BACS_GetHR_2_BACS",
					ScriptLocalization.Get("Dialog/BACS_GetHR_2_BACS"),
					onDialogEnd,
					tag: "BACS_GetHR_Shortcut_3",
					playSound: false
				);

				break;
			}

			case "HR_Missing_Shortcut_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_HR_Missing_2_BACS",
					ScriptLocalization.Get("Dialog/HR_Missing_2_BACS"),
					onDialogEnd,
					tag: "HR_Missing_Shortcut_2"
				);

				break;
			}

			case "ReturnHR_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_ReturnHR_2_BACS",
					ScriptLocalization.Get("Dialog/ReturnHR_2_BACS"),
					onDialogEnd,
					tag: "ReturnHR_2"
				);

				break;
			}

			case "ReturnHR_2":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_ReturnHR_3_BACS",
					ScriptLocalization.Get("Dialog/ReturnHR_3_BACS"),
					onDialogEnd,
					tag: "ReturnHR_3"
				);

				break;
			}

			case "HR_Overheated_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_HR_Overheated_2_BACS",
					ScriptLocalization.Get("Dialog/HR_Overheated_2_BACS"),
					onDialogEnd,
					tag: "HR_Overheated_2"
				);

				break;
			}

			case "HR_Install_1":
			{

				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_HR_Install_2_HACS",
					ScriptLocalization.Get("Dialog/HR_Install_2_HACS"),
					onDialogEnd,
					tag: "HR_Install_2"
				);

				break;
			}

			case "HR_Install_2":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_HR_Install_3_HACS",
					ScriptLocalization.Get("Dialog/HR_Install_3_HACS"),
					onDialogEnd,
					tag: "HR_Install_3"
				);

				break;
			}

			case "HR_Install_3":
			{
				// The explosion is spawned at the HR unit, and the next line waits two seconds
				// after it.
				Instantiate(HRExplosion, HRUnit.transform.position, Quaternion.identity);

				vp_Timer.In(2f, () =>
				{
					DialogManager.instance.ShowDialog(
						DialogManager.Speaker.BACS,
						"Play_Dialog_HR_Install_4_BACS",
						ScriptLocalization.Get("Dialog/HR_Install_4_BACS"),
						onDialogEnd,
						tag: "HR_Install_4"
					);
				});

				break;
			}

			case "HR_Install_4":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_ReturnClient_1_BACS",
					ScriptLocalization.Get("Dialog/ReturnClient_1_BACS"),
					onDialogEnd,
					tag: "HR_Install_5"
				);

				break;
			}

			case "BACS_GetCooling_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_BACS_GetCooling_2_BACS",
					ScriptLocalization.Get("Dialog/BACS_GetCooling_2_BACS"),
					onDialogEnd,
					tag: "BACS_GetCooling_2"
				);

				break;
			}

			case "BACS_GetCooling_2":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_BACS_GetCooling_3_BACS",
					ScriptLocalization.Get("Dialog/BACS_GetCooling_3_BACS"),
					onDialogEnd,
					tag: "BACS_GetCooling_3"
				);

				break;
			}

			case "BACS_GetCooling_Shortcut_1":
			{
				DialogManager.instance.ShowDialog(
					DialogManager.Speaker.BACS,
					"Play_Dialog_BACS_GetCooling_Shortcut_1_BACS",
					ScriptLocalization.Get("Dialog/BACS_GetCooling_Shortcut_1_BACS"),
					onDialogEnd,
					tag: "BACS_GetCooling_Shortcut_2",
					playSound: false
				);

				break;
			}
		}
	}

	/// <summary>
	/// When test is true, this only reports whether the interactable currently responds, with no
	/// dialogs, flags or items. When test is false, it performs the effect. Both modes follow the
	/// same branches, and a true result means the interaction is active.
	/// </summary>
	public bool interact(FL_Interactable interactable, bool test)
	{
		// special circumstances: interaction is not busy-dependent
		if (interactable is DoorPanel)
		{
			if (state == State.Initial)
			{
				if (!test)
				{
					// remember the door was opened, for prompts
					flags.Add("DoorOpened");

					// hide door prompt as soon as door opens
					clearPrompt("OpenDoor");
				}

				return true;
			}
		}

		// normal circumstances: interaction is busy-dependent
		if (DialogManager.instance.isBusy())
		{
			return false;
		}

		// Matching is by GameObject name, so scene objects must use exactly these names.
		switch (interactable.name)
		{
			case "BACSButton":
			{
				switch (progress)
				{
					case Progress.FTL:
					{
						if (state == State.Initial)
						{
							// The first press gives the FTL briefing once. After the FTL has
							// failed, the next press sends the player to the STEV, and after that
							// the button goes idle.
							if (!flags.Contains("GoFTL"))
							{
								if (!test)
								{
									DialogManager.instance.ShowDialog(
										DialogManager.Speaker.BACS,
										"Play_Dialog_FTL_1_BACS",
										ScriptLocalization.Get("Dialog/FTL_1_BACS"),
										onDialogEnd,
										"GoFTL_1"
									);

									flags.Add("GoFTL");
								}

								return true;
							}
							else if (flags.Contains("FTLFailed") && !flags.Contains("GoSTEV"))
							{
								if (!test)
								{
									clearPrompt("UseMap");

									playerEvent.RemoveObjective.Send(ScriptLocalization.Get("HUD/BACS"));

									DialogManager.instance.ShowDialog(
										DialogManager.Speaker.BACS,
										"Play_Dialog_GoSTEV_1_BACS",
										ScriptLocalization.Get("Dialog/GoSTEV_1_BACS"),
										onDialogEnd,
										tag: "GoSTEV_1"
									);

									flags.Add("GoSTEV");
								}

								return true;
							}
						}
						else if (state == State.Respawn)
						{
							// On respawn at FTL the player goes straight to the STEV line,
							// skipping the FTL briefing.
							if (!flags.Contains("GoSTEV"))
							{
								if (!test)
								{
									DialogManager.instance.ShowDialog(
										DialogManager.Speaker.BACS,
										"Play_Dialog_GoSTEVRespawn_1_BACS",
										ScriptLocalization.Get("Dialog/GoSTEVRespawn_1_BACS"),
										onDialogEnd,
										tag: "GoSTEVRespawn_1"
									);

									flags.Add("GoSTEV");
								}

								return true;
							}
						}
						break;
					}
					case Progress.HACS:
					{
						// Don't let players skip straight
						// to the PAL
						if (pendingProgress)
						{
							// this is only if they bypassed the prompt
							if (inventory.GetUnitCount("CitizenCard") == 0)
							{
								if (!test)
								{
									DialogManager.instance.ShowDialog(
										DialogManager.Speaker.BACS,
										"Play_Dialog_FTL_1_BACS",
										ScriptLocalization.Get("Dialog/FTL_1_BACS"),
										onDialogEnd,
										"BACS_GoPAL_1"
									);
								}

								return true;
							}
						}

						// If we failed due to missing card
						if (flags.Contains("FTLFailNoCard"))
						{
							if (!flags.Contains("GoHR"))
							{
								if (!test)
								{
									flags.Add("GoHR");

									DialogManager.instance.ShowDialog(
										DialogManager.Speaker.BACS,
										"Play_Dialog_BACS_GoHR_1_BACS",
										ScriptLocalization.Get("Dialog/BACS_GoHR_1_BACS"),
										onDialogEnd,
										tag: "BACS_GoHR_1"
									);

									HRDoor.requestOpenState(true, true);
								}

								return true;
							}
						}

						// If HR Pod was missing
						if (flags.Contains("HRFailNoHR"))
						{
							if (!test)
							{
								flags.Add("GoSTEV");

								DialogManager.instance.ShowDialog(
									DialogManager.Speaker.BACS,
									"Play_Dialog_BACS_GetHR_1_BACS",
									ScriptLocalization.Get("Dialog/BACS_GetHR_1_BACS"),
									onDialogEnd,
									tag: "BACS_GetHR_1"
								);
							}

							return true;
						}

						// Player is returning to check the FTL
						if (state == State.Respawn)
						{
							if (!pendingProgress)
							{
								if (!test)
								{
									flags.Add("GoSTEV");

									DialogManager.instance.ShowDialog(
										DialogManager.Speaker.BACS,
										"Play_Dialog_FTL_1_BACS",
										ScriptLocalization.Get("Dialog/FTL_1_BACS"),
										onDialogEnd,
										"BACS_GetHR_Shortcut_1",
										playSound: false
									);
								}

								return true;
							}
						}

						break;
					}
					case Progress.Cooling:
					{
						// Don't let players skip straight
						// to the PAL
						if (pendingProgress)
						{
							// this is only if they bypassed the prompt
							if (inventory.GetUnitCount("HR") == 0)
							{
								if (!test)
								{
									DialogManager.instance.ShowDialog(
										DialogManager.Speaker.BACS,
										"Play_Dialog_FTL_1_BACS",
										ScriptLocalization.Get("Dialog/FTL_1_BACS"),
										onDialogEnd,
										"BACS_GoPAL_1"
									);
								}

								return true;
							}
						}

						// Player is returning to check the FTL
						if (state == State.Respawn)
						{
							if (!pendingProgress)
							{
								if (!test)
								{
									flags.Add("GoSTEV");

									DialogManager.instance.ShowDialog(
										DialogManager.Speaker.BACS,
										"Play_Dialog_FTL_1_BACS",
										ScriptLocalization.Get("Dialog/FTL_1_BACS"),
										onDialogEnd,
										"BACS_GetCooling_Shortcut_1",
										playSound: false
									);
								}

								return true;
							}
						}

						// If HR overheated
						if (flags.Contains("HROverheat"))
						{
							if (!test)
							{
								flags.Add("GoSTEV");

								DialogManager.instance.ShowDialog(
									DialogManager.Speaker.BACS,
									"Play_Dialog_BACS_GetCooling_1_BACS",
									ScriptLocalization.Get("Dialog/BACS_GetCooling_1_BACS"),
									onDialogEnd,
									tag: "BACS_GetCooling_1"
								);
							}

							return true;
						}

						break;
					}
				}
				break;
			}
			case "FTLButton":
			{
				switch (progress)
				{
					case Progress.FTL:
					{
						// Each press replays the failure dialog. Only the first press removes the
						// arrow and objective and sets FTLFailed, which the BACS button needs for
						// the GoSTEV branch.
						if (!test)
						{
							clearPrompt("UseMap");

							DialogManager.instance.ShowDialog(
								DialogManager.Speaker.BACS,
								"Play_Dialog_FTLFail_1_BACS",
								ScriptLocalization.Get("Dialog/FTLFail_1_BACS"),
								onDialogEnd,
								"FTLFail_1"
							);

							if (!flags.Contains("FTLFailed"))
							{
								if (ftlArrowIcon != null)
								{
									Destroy(ftlArrowIcon);
								}

								playerEvent.RemoveObjective.Send(ScriptLocalization.Get("HUD/FTL"));

								flags.Add("FTLFailed");
							}
						}

						return true;
					}
					case Progress.HACS:
					{
						// no citizen card
						// no keys
						// no service
						if (inventory.GetUnitCount("CitizenCard") == 0)
						{
							return false;
						}

						// if we're just scanning the card
						// and nothing else
						if (state == State.Respawn && !pendingProgress)
						{
							if (!test)
							{
								DialogManager.instance.ShowDialog(
									DialogManager.Speaker.BACS,
									"Play_Dialog_FTL_RegisterCard_1_BACS",
									ScriptLocalization.Get("Dialog/FTL_RegisterCard_1_BACS"),
									onDialogEnd,
									"FTL_RegisterCard_Shortcut_1"
								);
							}

							return true;
						}

						// for first and second visits
						if (!test)
						{
							DialogManager.instance.ShowDialog(
								DialogManager.Speaker.BACS,
								"Play_Dialog_FTL_RegisterCard_1_BACS",
								ScriptLocalization.Get("Dialog/FTL_RegisterCard_1_BACS"),
								onDialogEnd,
								"FTL_RegisterCard_1"
							);

							// FTLFailNoCard unlocks the one-time HR route at the BACS button.
							flags.Add("FTLFailNoCard");
						}

						return true;
					}
					case Progress.Cooling:
					{
						// no citizen card
						// no keys
						// no service
						if (inventory.GetUnitCount("CitizenCard") == 0)
						{
							return false;
						}

						// always provide shortcut in cooling
						// since it is thematically appropriate
						// to immobilize the ship in coolant
						if (!test)
						{
							DialogManager.instance.ShowDialog(
								DialogManager.Speaker.BACS,
								"Play_Dialog_FTL_RegisterCard_1_BACS",
								ScriptLocalization.Get("Dialog/FTL_RegisterCard_1_BACS"),
								onDialogEnd,
								"FTL_RegisterCard_Shortcut_1"
							);
						}

						return true;
					}
				}
				break;
			}
			case "HRButton":
			{
				switch (progress)
				{
					case Progress.HACS:
					{
						// no citizen card
						// no keys
						// no service
						if (inventory.GetUnitCount("CitizenCard") == 0)
						{
							return false;
						}

						// Player is returning to check the HAC
						if (state == State.Respawn)
						{
							if (!pendingProgress)
							{
								if (!test)
								{
									DialogManager.instance.ShowDialog(
										DialogManager.Speaker.BACS,
										"Play_Dialog_HR_Missing_1_BACS",
										ScriptLocalization.Get("Dialog/HR_Missing_1_BACS"),
										onDialogEnd,
										tag: "HR_Missing_Shortcut_1"
									);
								}

								return true;
							}
						}

						// for normal interactions
						if (!test)
						{
							DialogManager.instance.ShowDialog(
								DialogManager.Speaker.BACS,
								"Play_Dialog_HR_Missing_1_BACS",
								ScriptLocalization.Get("Dialog/HR_Missing_1_BACS"),
								onDialogEnd,
								tag: "HR_Missing_1"
							);

							// HRFailNoHR makes the BACS button play the get-HR line.
							flags.Add("HRFailNoHR");
						}

						return true;
					}
					case Progress.Cooling:
					{
						// If HR overheated
						if (flags.Contains("HROverheat"))
						{
							if (!test)
							{
								DialogManager.instance.ShowDialog(
									DialogManager.Speaker.BACS,
									"Play_Dialog_HR_Missing_1_BACS",
									ScriptLocalization.Get("Dialog/HR_Missing_1_BACS"),
									onDialogEnd,
									tag: "HR_Overheated_1"
								);
							}

							return true;
						}

						// for normal interactions
						if (!test)
						{
							DialogManager.instance.ShowDialog(
								DialogManager.Speaker.BACS,
								"Play_Dialog_HR_Missing_1_BACS",
								ScriptLocalization.Get("Dialog/HR_Missing_1_BACS"),
								onDialogEnd,
								tag: "HR_Missing_Shortcut_1"
							);
						}

						return true;
					}
				}
				break;
			}
			case "HRUnitButton":
			{
				switch (progress)
				{
					case Progress.Cooling:
					{
						// An overheated HR cannot be installed again.
						if (flags.Contains("HROverheat"))
						{
							return false;
						}

						// Player is returning to install the HR
						if (state == State.Return || (state == State.Respawn && pendingProgress && inventory.GetUnitCount("HR") > 0))
						{
							if (!test)
							{
								DialogManager.instance.ShowDialog(
									DialogManager.Speaker.BACS,
									"Play_Dialog_HR_Install_1_HACS",
									ScriptLocalization.Get("Dialog/HR_Install_1_HACS"),
									onDialogEnd,
									tag: "HR_Install_1"
								);

								// Setting HROverheat right after install blocks reinstalling and
								// changes the HR and BACS responses.
								flags.Add("HROverheat");
							}

							return true;
						}
						break;
					}
				}
				break;
			}
			case "PALButton":
			{
				if (!test)
				{
					// restore the player's slot selections
					float delay = 0f;
					// Notifications are staggered by slot position, not by selection count. With
					// slots 0 and 2 selected, the delays are 0 and 0.5 seconds.
					for (int slotIndex = 0; slotIndex < slotSelections.Count; slotIndex++)
					{
						if (slotSelections[slotIndex] >= 0)
						{
							slots.selectItem(slotIndex, slotSelections[slotIndex]);

							// print equip notification
							FL_UnitBankType ubType = slots.getSlotItem(slotIndex) as FL_UnitBankType;
							playerEvent.LogMessage.Send(new FL_NewHUD.LogInfo(
								ScriptLocalization.Get("Log/Equipped"),
								ubType.singularName,
								ubType.HUDIcon,
								delay,
								"Play_Player_Pickup_Notify_Default"
							));
						}

						// stagger the notifications
						delay += 0.25f;
					}

					// draw the selected primary weapon
					inventory.tryWield(slots.getSlotItem(0));

					// reload the weapon
					vp_Timer.In(1f, () =>
					{
						// The reload waits one second, giving the wield time to start first.
						playerEvent.Reload.TryStart(true);
					});

					// give a stev key
					giveItem("STEVKey");

					// give a citizen card if we've made it past first section
					if (progress >= Progress.HACS)
					{
						giveItem("CitizenCard");
					}

					// if we're returning after HR Install
					// give us the HR back
					if (pendingProgress && progress == Progress.Cooling)
					{
						giveItem("HR");
					}

					playerEvent.RemoveObjective.Send(ScriptLocalization.Get("HUD/PAL"));

					Destroy(PAL);

					switch (progress)
					{
						case Progress.HACS:
						{
							if (pendingProgress)
							{
								DialogManager.instance.ShowDialog(
									DialogManager.Speaker.BACS,
									"Play_Dialog_PAL_GoFTL_1_BACS",
									ScriptLocalization.Get("Dialog/PAL_GoFTL_1_BACS"),
									onDialogEnd,
									tag: "PAL_GoFTL_1"
								);
							}
							break;
						}
						case Progress.Cooling:
						{
							if (pendingProgress)
							{
								DialogManager.instance.ShowDialog(
									DialogManager.Speaker.BACS,
									"Play_Dialog_PAL_GoHR_1_BACS",
									ScriptLocalization.Get("Dialog/PAL_GoHR_1_BACS"),
									onDialogEnd,
									tag: "PAL_GoHR_1"
								);
							}
							break;
						}
					}
				}

				return true;
			}
			// Requires the STEV key. With GoSTEV set it launches; otherwise it plays a line
			// telling the player not to leave yet.
			case "STEVButton":
			{
				if (inventory.getUnitCount(inventory.GetUnitType("STEVKey")) < 1)
				{
					return false;
				}

				if (!test)
				{
					if (flags.Contains("GoSTEV"))
					{
						// avoid reward loop
						Campaign.instance.pendingProgress = false;

						Campaign.instance.loadFlowSequence("Launch");
					}
					else
					{
						DialogManager.instance.ShowDialog(
							DialogManager.Speaker.BACS,
							"Play_Dialog_STEV_DontLeave_1_BACS",
							ScriptLocalization.Get("Dialog/STEV_DontLeave_1_BACS"),
							onDialogEnd,
							tag: "STEV_DontLeave_1"
						);
					}
				}

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Lets the base class react first, then runs the effect branch of interact.
	/// </summary>
	public override void onInteraction(FL_Interactable interactable)
	{
		base.onInteraction(interactable);

		interact(interactable, false);
	}

	/// <summary>
	/// Runs interact in test mode, so checking availability changes nothing.
	/// </summary>
	public override bool interactIsActive(FL_Interactable interactable)
	{
		return interact(interactable, true);
	}

	/// <summary>
	/// Returns a localization key for an active button, or null when the button is inactive or
	/// unknown, which lets the HUD hide the info.
	/// </summary>
	public override string getInteractInfo(FL_Interactable interactable)
	{
		switch (interactable.name)
		{
			case "BACSButton":
			{
				if (interactIsActive(interactable))
				{
					return "Interact/BACSButton";
				}
				break;
			}
			case "FTLButton":
			{
				if (interactIsActive(interactable))
				{
					return "Interact/FTL";
				}
				break;
			}
			case "HRButton":
			{
				if (interactIsActive(interactable))
				{
					return "Interact/HR";
				}
				break;
			}
			case "HRUnitButton":
			{
				if (interactIsActive(interactable))
				{
					return "Interact/HRUnit";
				}
				break;
			}
			case "PALButton":
			{
				if (interactIsActive(interactable))
				{
					return "Interact/PAL";
				}
				break;
			}
			case "STEVButton":
			{
				if (interactIsActive(interactable))
				{
					return "Interact/STEV";
				}
				break;
			}
		}

		return null;
	}

	/// <summary>
	/// Ignored while a dialog is busy. In the Initial and Respawn states, the local player entering
	/// the PAL zone triggers the PAL line and objective once per load.
	/// </summary>
	public override void onTriggerEnter(string name, Collider collider)
	{
		base.onTriggerEnter(name, collider);

		if (DialogManager.instance.isBusy())
		{
			return;
		}

		if (state == State.Initial || state == State.Respawn)
		{
			// Only the local player's layer counts, so other colliders entering the zone are
			// ignored.
			if (collider.gameObject.layer == FL_Layer.LocalPlayer) // "Player"
			{
				if (name == "PALPromptZone" && !flags.Contains("PALPrompt"))
				{
					DialogManager.instance.ShowDialog(
						DialogManager.Speaker.BACS,
						"Play_Dialog_PAL_1_BACS",
						ScriptLocalization.Get("Dialog/PAL_1_BACS"),
						onDialogEnd,
						tag: "PAL_1",
						playSound: false
					);

					playerEvent.AddObjective.Send(new FL_NewHUD.ObjectiveInfo(ScriptLocalization.Get("HUD/PAL"), PALIcon));

					flags.Add("PALPrompt");
				}
			}
		}
	}

	public override void onHUDMode(FL_NewHUD.MODE mode)
	{
		base.onHUDMode(mode);

		// if we switched out of the map, get rid of the prompt
		clearPrompt("UseMap");
	}

	/// <summary>
	/// Gives one unit of the named type, then logs a salvage message only when the type is an
	/// FL_UnitType, because the log fields come from that class.
	/// </summary>
	private void giveItem(string itemName)
	{
		vp_UnitType itemType = inventory.GetUnitType(itemName);

		inventory.TryGiveUnits(itemType, 1);

		FL_UnitType flItemType = itemType as FL_UnitType;
		if (flItemType == null)
		{
			return;
		}

		playerEvent.LogMessage.Send(new FL_NewHUD.LogInfo(
			ScriptLocalization.Get("Log/Salvaged"),
			flItemType.singularName,
			flItemType.logIcon,
			0.25f,
			flItemType.notifySound
		));
	}
}
