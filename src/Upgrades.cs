/*
 * Owns the player's array of upgrades and answers questions about them: which are built, which
 * parts are still needed, which are buildable now or later, and the level reached for each base
 * name. init refreshes every upgrade's state and rebuilds Levels from built, enabled upgrades.
 * Start, craft and getLevel run init first when it has not yet run. Crafting and loading both end
 * with a state refresh, so upgrades that depend on a newly built one become discovered. The part
 * queries read an FL_PlayerInventory, and the depth tables assume part depths 0 to 4.
 */
using System.Collections.Generic;
using UnityEngine;

public class Upgrades : MonoBehaviour
{
	public Upgrade[] upgrades;

	[System.NonSerialized]
	public Upgrade locateTarget;	// Used to indicate to players the high level upgrade they need to look for to further progress

	/// <summary>
	/// Maps a base name such as Health to the highest level recorded; set never lowers a stored
	/// level, so recording Health_L3 and then Health_L1 leaves 3.
	/// </summary>
	public class Levels
	{
		public Dictionary<string, int> upgradeLevels = new Dictionary<string, int>();

		public void clear()
		{
			upgradeLevels.Clear();
		}

		public int get(string name)
		{
			// A name that was never set reads as 0.
			int level;
			upgradeLevels.TryGetValue(name, out level);
			return level;
		}

		public void set(string name, int newLevel)
		{
			if (upgradeLevels.ContainsKey(name))
			{
				if (newLevel > upgradeLevels[name])
				{
					upgradeLevels[name] = newLevel;
				}
			}
			else
			{
				upgradeLevels.Add(name, newLevel);
			}
		}

		public void set(Upgrade upgrade)
		{
			Upgrade.BaseNameAndLevel nameLevel = upgrade.getBaseNameAndLevel();
			set(nameLevel.baseName, nameLevel.level);
		}
	}
	public Levels levels = new Levels();

	bool initialized = false;

	public void Start() // NOTE: Start is called AFTER Awake and OnEnable, so make sure to init upgrades now
	{
		if (!initialized)
		{
			init();
		}
	}

	private FL_FPPlayerEventHandler m_Player;

	#region IEventHandler overrides

	protected FL_FPPlayerEventHandler Player
	{
		get
		{
			if (m_Player == null)
			{
				m_Player = transform.GetComponent<FL_FPPlayerEventHandler>();
			}

			return m_Player;
		}
	}

	protected virtual void OnEnable()
	{
		if (Player != null)
		{
			Player.Register(this);
		}
	}

	protected virtual void OnDisable()
	{
		if (Player != null)
		{
			Player.Unregister(this);
		}
	}

	#endregion

	public void init()
	{
		// refresh the states (locked, discovered, built)
		refreshStates();

		// set the levels based on built upgrades
		levels.clear();
		foreach (Upgrade upgrade in upgrades)
		{
			// Disabled upgrades are left out, so a weapon restriction or modifier can leave a base
			// name at level 0 even though its upgrade is built.
			if (upgrade.crafted && upgrade.isDisabled() == false)
			{
				levels.set(upgrade);
			}
		}

		initialized = true;
	}

	public void reapply(PlayerPersistence player, bool firstTimeAppliedToCharacter)
	{
		foreach (Upgrade upgrade in upgrades)
		{
			// Only built upgrades flagged reapplyToNewCharacter are run again, with a null
			// campaign, so start depth is not changed here.
			if (upgrade.crafted && upgrade.reapplyToNewCharacter)
			{
				upgrade.apply(player, null, firstTimeAppliedToCharacter);
			}
		}
	}

	public void craft(Upgrade upgrade, PlayerPersistence player, Campaign campaign, bool consumeComponents = false)
	{
		if (!initialized)
		{
			init();
		}

		upgrade.craft(player, campaign, consumeComponents);
		// The level is recorded right after crafting, then every state is refreshed so upgrades
		// listing this one as a prerequisite become discovered.
		levels.set(upgrade);

		refreshStates();    // refresh the states (locked, discovered, built)
	}

	public bool hasUpgrade(string name)
	{
		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.internalName == name)
			{
				return upgrade.crafted;
			}
		}

		Debug.LogError("Unknown Upgrade: " + name);
		return false;
	}

	public int getLevel(string name)
	{
		if (!initialized)
		{
			init();
		}

		return levels.get(name);
	}

	public int getLevel(vp_ItemType itemType)
	{
		if (!initialized)
		{
			init();
		}

		// The item type's name is used as the base name, so it must match the text before _L in
		// the upgrade names.
		return levels.get(itemType.name);
	}

	public void AddKeys(SaveData saveData)
	{
		foreach (Upgrade upgrade in upgrades)
		{
			upgrade.addKeys(saveData);
		}
		// The locate target is saved by internal name and looked up again in ReadKeys, and no key
		// is written while it is null.
		if (locateTarget != null) { saveData["upgrades.locatetarget"] = locateTarget.internalName; }
	}

	public void ReadKeys(SaveData saveData)
	{
		levels.clear();
		// Every state is read before any is refreshed, so a prerequisite later in the array is
		// checked against its loaded state.
		foreach (Upgrade upgrade in upgrades) {
			upgrade.readKeys(saveData);
		}
		foreach (Upgrade upgrade in upgrades) {
			upgrade.refreshState(this);
			if (upgrade.state.phase == Upgrade.State.Phase.BUILT) {	// NOTE: Levels is only for built upgrades - not discovered upgrades
				levels.set(upgrade);
			}
		}

		// A saved name that matches no upgrade leaves locateTarget as it was.
		string locatename = saveData.GetValue<string>("upgrades.locatetarget");
		if (locatename != null) {
			foreach (Upgrade upgrade in upgrades) {
				if (upgrade.internalName == locatename) {
					locateTarget = upgrade;
					break;
				}
			}
		}
	}

	public bool isBuildableProgressPart(PartItem partItem)
	{
		// Uses search depth 0 and skips disabled upgrades, so only discovered, enabled, unbuilt
		// upgrades that use the part count.
		List<Upgrade> closedUpgrades = getBuildableUpgrades(partItem);
		foreach (Upgrade upgrade in closedUpgrades)
		{
			if (upgrade.isProgress)
			{
				return true;
			}
		}

		return false;
	}

	public bool isProgressPart(PartItem partItem)
	{
		List<Upgrade> closedUpgrades = getUnbuiltUpgrades(partItem);
		foreach (Upgrade upgrade in closedUpgrades)
		{
			if (upgrade.isProgress)
			{
				return true;
			}
		}

		return false;
	}

	public Dictionary<int, List<PartItem>> getCurrentProgressPartsByDepth()
	{
		Dictionary<int, List<PartItem>> parts = new Dictionary<int, List<PartItem>>();
		// Buckets 0 to 4 are created up front, so a part whose foundAtDepth is outside that range
		// throws on the lookup below.
		for (int i = 0; i < 5; ++i)
		{
			parts[i] = new List<PartItem>();
		}

		// A part used by several buildable progress upgrades is added once per upgrade, so a
		// bucket can hold repeats.
		List<Upgrade> upgrades = getBuildableProgressUpgrades();
		foreach (Upgrade upgrade in upgrades)
		{
			foreach (PartItem part in upgrade.parts)
			{
				parts[part.foundAtDepth].Add(part);
			}
		}

		return parts;
	}

	public List<Upgrade> getBuildableProgressUpgrades()
	{
		List<Upgrade> buildableProgressUpgrades = new List<Upgrade>();

		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.crafted)
			{
				continue;
			}

			if (upgrade.prerequisitesSatisfied(this) == false)
			{
				continue;
			}

			if (upgrade.isProgress)
			{
				buildableProgressUpgrades.Add(upgrade);
			}
		}

		return buildableProgressUpgrades;
	}

	public int[] getProgressPartsPerDepth()
	{
		// Counts every progress part, built or not, with repeats; two progress upgrades each
		// needing part X at depth 2 add 2 to parts[2].
		int[] parts = new int[5];

		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.isProgress)
			{
				foreach (PartItem part in upgrade.parts)
				{
					++parts[part.foundAtDepth];
				}
			}
		}

		return parts;
	}

	public Dictionary<int, List<PartItem>> getRemainingProgressPartsByDepth()
	{
		Dictionary<int, List<PartItem>> parts = new Dictionary<int, List<PartItem>>();
		for (int i = 0; i < 5; ++i)
		{
			parts[i] = new List<PartItem>();
		}

		List<Upgrade> upgrades = getRemainingProgressUpgrades();
		foreach (Upgrade upgrade in upgrades)
		{
			foreach (PartItem part in upgrade.parts)
			{
				parts[part.foundAtDepth].Add(part);
			}
		}

		return parts;
	}

	public List<PartItem> getRemainingProgressParts()
	{
		List<PartItem> parts = new List<PartItem>();

		List<Upgrade> upgrades = getRemainingProgressUpgrades();
		foreach (Upgrade upgrade in upgrades)
		{
			foreach (PartItem part in upgrade.parts)
			{
				parts.Add(part);
			}
		}

		return parts;
	}

	public List<Upgrade> getRemainingProgressUpgrades()
	{
		List<Upgrade> remainingUpgrades = new List<Upgrade>();

		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.crafted)
			{
				continue;
			}

			if (upgrade.isProgress)
			{
				remainingUpgrades.Add(upgrade);
			}
		}

		return remainingUpgrades;
	}

	public List<Upgrade> getBuildableUpgrades(PartItem partItem, int searchDepth = 0, bool ignoreDisabled = true)
	{
		List<Upgrade> buildableUpgrades = new List<Upgrade>();

		foreach (Upgrade upgrade in upgrades)
		{
			// Certain modifiers can have us ignore disabled upgrades
			if (ignoreDisabled && upgrade.isDisabled())
			{
				continue;
			}

			// DLC check 
			if(!Campaign.isDLCEnabled(upgrade.dlc))
			{
				continue;
			}

			if (upgrade.state.phase == Upgrade.State.Phase.BUILT || !upgrade.parts.Contains(partItem))
			{
				continue;
			}

			bool inserted = false;
			int depth = 0;
			// Walks up the first-prerequisite chain, checking the upgrade itself at depth 0, its
			// first prerequisite at depth 1 and so on up to searchDepth. With searchDepth 1, an
			// undiscovered upgrade B that uses the part and whose first prerequisite A is
			// discovered but unbuilt is still returned.
			for (Upgrade u = upgrade; inserted == false && depth <= searchDepth && u != null; u = u.prerequisites.Count > 0 ? getUpgradeByName(u.prerequisites[0]) : null, ++depth)
			{
				inserted = u.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT;
			}

			if (inserted)
			{
				buildableUpgrades.Add(upgrade);
			}
		}

		return buildableUpgrades;
	}

	protected Upgrade getUpgradeByName(string name)
	{
		foreach (Upgrade u in upgrades)
		{
			if (u.internalName == name)
			{
				return u;
			}
		}

		return null;
	}

	public List<Upgrade> getUnbuiltUpgrades(PartItem partItem)
	{
		List<Upgrade> builtUpgrades = new List<Upgrade>();

		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.crafted)
			{
				continue;
			}

			if (upgrade.parts.Contains(partItem))
			{
				builtUpgrades.Add(upgrade);
			}
		}

		return builtUpgrades;
	}

	public List<Upgrade> getFutureBuildableUpgrades(PartItem partItem)
	{
		List<Upgrade> builtUpgrades = new List<Upgrade>();

		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.crafted)
			{
				continue;
			}

			// The reverse of the buildable test: only unbuilt upgrades whose prerequisites are not
			// yet met are kept.
			if (upgrade.prerequisitesSatisfied(this))
			{
				continue;
			}

			if (upgrade.parts.Contains(partItem))
			{
				builtUpgrades.Add(upgrade);
			}
		}

		return builtUpgrades;
	}

	// used to determine what inventory items should be allowed
	public List<PartItem> getRequiredParts()
	{
		List<PartItem> requiredParts = new List<PartItem>();

		// add all missing parts
		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.crafted == false)
			{
				foreach (PartItem part in upgrade.parts)
				{
					requiredParts.Add(part);
				}
			}
		}

		// subtract all parts we have
		FL_PlayerInventory playerInventory = GetComponent<FL_PlayerInventory>();
		List<vp_UnitBankInstance> unitBanks = playerInventory.getAllUnitBanks();
		foreach (vp_UnitBankInstance bank in unitBanks)
		{
			PartItem part = bank.UnitType as PartItem;
			if (part == null)
			{
				// not a part
				continue;
			}

			// Held parts are subtracted one copy at a time; required [A, A, B] minus a bank of 3 A
			// gives [B], and the loop stops once no A is left to remove.
			for (int i = 0; i < bank.Count; ++i)
			{
				if (!requiredParts.Remove(part))
				{
					break;
				}
			}
		}

		return requiredParts;
	}

	public List<PartItem> getPartsUsedByGame()
	{
		List<PartItem> usedParts = new List<PartItem>();

		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.hidden == false)
			{
				foreach (PartItem part in upgrade.parts)
				{
					// Repeats across upgrades are dropped so each part appears once, and hidden
					// upgrades add nothing.
					if (usedParts.Contains(part) == false)
					{
						usedParts.Add(part);
					}
				}
			}
		}

		return usedParts;
	}

	public void refreshStates()
	{
		foreach (Upgrade upgrade in upgrades)
		{
			upgrade.refreshState(this);
		}
	}

	public Upgrade findUpgrade(string name)
	{
		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.internalName == name)
			{
				return upgrade;
			}
		}

		return null;
	}

	public List<PartItem> getNonProgressPartsAtDepth(int depth, bool includeShallower)
	{
		List<PartItem> parts = new List<PartItem>(PlayerPersistence.instance.GetComponent<FL_PlayerInventory>().partTypes);
		
		parts.RemoveAll(
			delegate (PartItem p)
			{
				// With includeShallower, parts at depth or any smaller depth are kept, otherwise
				// only parts exactly at depth. Parts still needed by unbuilt progress upgrades and
				// parts from disabled DLC are removed in both cases.
				return (includeShallower ? p.foundAtDepth > depth : p.foundAtDepth != depth) || getRemainingProgressParts().Contains(p) || !Campaign.isDLCEnabled(p.dlc);
			} );

		return parts;
	}

	public List<PartItem> getCurrentlyUsefulPartsAtDepth(int depth, int minimumCount = 0)
	{
		List<PartItem> usefulPartsAtDepth = new List<PartItem>();

		FL_PlayerInventory inventory = PlayerPersistence.instance.gameObject.GetComponent<FL_PlayerInventory>();
		// The second pass runs only when the first found fewer than minimumCount parts, and widens
		// getBuildableUpgrades to search depth 1 so parts for upgrades one prerequisite away also
		// count. With the default minimumCount of 0 only one pass runs.
		for (int rehash = 0; rehash < 2 && (rehash == 0 || usefulPartsAtDepth.Count < minimumCount); ++rehash)
		{
			foreach (PartItem part in inventory.partTypes)
			{
				if (usefulPartsAtDepth.Contains(part) == false && part.isFoundAtDepth(depth) && getBuildableUpgrades(part, rehash).Count > 0)
				{
					usefulPartsAtDepth.Add(part);
				}
			}
		}

		return usefulPartsAtDepth;
	}

	public bool isPartUsefulAtLevel(PartItem partItem, int depthIndex)
	{
		foreach (Upgrade u in upgrades)
		{
			if (u.state.phase == Upgrade.State.Phase.BUILT || !u.parts.Contains(partItem))
			{
				continue;
			}

			// Any unbuilt progress upgrade that uses the part makes it useful at every depth.
			if (u.isProgress)
			{
				return true;
			}

			bool allAtOrAboveLevel = true;
			foreach (PartItem p in u.parts)
			{
				// Otherwise every part of the upgrade must be found at depthIndex or shallower; at
				// depthIndex 2, an upgrade needing parts from depths 1 and 3 does not count.
				if (depthIndex < p.foundAtDepth)
				{
					allAtOrAboveLevel = false;
					break;
				}
			}

			if (allAtOrAboveLevel)
			{
				return true;
			}
		}

		return false;
	}

	protected virtual int OnMessage_GetUpgradeLevel(string name)
	{
		// Goes through getLevel, so a request that comes before Start still initializes the
		// levels.
		return getLevel(name);
	}

	public List<Upgrade> getStartingUpgrades()
	{
		List<Upgrade> startingUpgrades = new List<Upgrade>();
		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.hidden == false &&
				upgrade.isProgress == false &&
				upgrade.prerequisites.Count == 0 &&
				// DLC check
				Campaign.isDLCEnabled(upgrade.dlc))
			{
				startingUpgrades.Add(upgrade);
			}
		}

		return startingUpgrades;
	}

	public int getBuiltNonProgressUpgradesCount()
	{
		int count = 0;
		foreach (Upgrade upgrade in upgrades)
		{
			if (upgrade.hidden == false && upgrade.isProgress == false && upgrade.state.phase == Upgrade.State.Phase.BUILT)
			{
				++count;
			}
		}

		return count;
	}

	public int getUnbuiltNonProgressUpgradesCount()
	{
		int count = 0;
		foreach (Upgrade upgrade in upgrades)
		{
			// Unlike the built count, this count is limited to base-game upgrades, so a DLC
			// upgrade is counted once built but never while unbuilt.
			if (upgrade.hidden == false && upgrade.isProgress == false && upgrade.state.phase != Upgrade.State.Phase.BUILT && upgrade.dlc == PlatformManager.DLC.BASE)
			{
				++count;
			}
		}

		return count;
	}
}
