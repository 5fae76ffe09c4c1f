using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

/// <summary>
/// The current clone: name, prisoner ID, offense, photo, gender and traits. generate makes a new
/// one (the campaign's start characters first, then random ones); apply puts the traits' effects
/// on the player. Registered with the player's event handler, it answers HasTrait, GetTrait and
/// SpreadMultiplier.
/// </summary>
public class Character : MonoBehaviour
{
	public enum Gender
	{
		MALE,
		FEMALE
	}

	[Serializable]
	public class CharacterData
	{
		public string firstName = string.Empty;
		public string surname = string.Empty;
		/// <summary>The name under the photo.</summary>
		public string shortName = string.Empty;
		public string ID = string.Empty;
		/// <summary>The key of the term "Offense/key".</summary>
		public string offense = string.Empty;
		/// <summary>The name of the photo's texture in the campaign's photos.</summary>
		public string photo = string.Empty;
		public Gender gender;
		public List<CharacterTrait> traits = new List<CharacterTrait>();
	}

	/// <summary>The Recycler trait's share of extra components when recycling.</summary>
	public static float recyclerBonus = 0.5f;

	public CharacterData data = new CharacterData();

	/// <summary>A generated clone gets one random trait of each alignment listed; a fixed mode trait takes the first place.</summary>
	public CharacterTrait.Alignment[] generatedTraitAlignments = { CharacterTrait.Alignment.POSITIVE, CharacterTrait.Alignment.NEGATIVE };
	public string[] offenses = { "Loitering", "Littering", "Jaywalking", "Forgery", "Smuggling", "Trespassing" };

	public float punyHealthMultiplier = 0.75f;
	public float brawnyHealthMultiplier = 1.25f;
	public float wildShotSpreadMultiplier = 1.5f;
	public float deadeyeSpreadMultiplier = 0.5f;

	/// <summary>The camera's post-processing profile, and the one for the Color Blind trait.</summary>
	public PostProcessingProfile normalProfile;
	public PostProcessingProfile colorBlindProfile;

	static readonly string[] maleFirstNames = { "Albert", "Bernard", "Cecil", "Desmond", "Edwin", "Frank", "Gordon", "Harold", "Leonard", "Norman" };
	static readonly string[] femaleFirstNames = { "Agnes", "Beryl", "Doris", "Edna", "Gladys", "Irene", "Mavis", "Norma", "Phyllis", "Vera" };
	static readonly string[] surnames = { "Ashby", "Barlow", "Crabtree", "Dobbs", "Fenwick", "Gribble", "Hobbs", "Pilkington", "Rudd", "Wimble" };

	// Max health before traits and upgrades: the damage handler's own.
	float baseMaxHealth = -1f;
	// Set by generate until the next apply, which then fills health and grants the upgrades' items.
	bool newCharacter;
	FL_FPPlayerEventHandler player;

	void Awake()
	{
		captureBaseMaxHealth();
	}

	void OnEnable()
	{
		player = GetComponent<FL_FPPlayerEventHandler>();
		if (player != null)
			player.Register(this);
	}

	void OnDisable()
	{
		if (player != null)
			player.Unregister(this);
	}

	#region Names
	public static string pickMaleFirstName()
	{
		return maleFirstNames[UnityEngine.Random.Range(0, maleFirstNames.Length)];
	}

	public static string pickFemaleFirstName()
	{
		return femaleFirstNames[UnityEngine.Random.Range(0, femaleFirstNames.Length)];
	}

	public static string pickSurname()
	{
		return surnames[UnityEngine.Random.Range(0, surnames.Length)];
	}

	public string getName()
	{
		return data.firstName + " " + data.surname;
	}
	#endregion

	#region Generation
	public void generate(Campaign campaign)
	{
		CharacterTraits registry = campaign != null ? campaign.characterTraits : null;
		int index = campaign != null ? campaign.respawns : 0;
		if (campaign != null && campaign.startCharacters != null && index < campaign.startCharacters.Length && campaign.startCharacters[index] != null)
		{
			data = copy(campaign.startCharacters[index], registry);
		}
		else
		{
			data = new CharacterData();
			data.gender = UnityEngine.Random.value < 0.5f ? Gender.MALE : Gender.FEMALE;
			data.firstName = data.gender == Gender.MALE ? pickMaleFirstName() : pickFemaleFirstName();
			data.surname = pickSurname();
			data.ID = UnityEngine.Random.Range(10000, 100000).ToString();
			data.offense = offenses.Length > 0 ? offenses[UnityEngine.Random.Range(0, offenses.Length)] : string.Empty;
			if (registry != null)
			{
				CharacterTrait.Tag fixedTag = CampaignMode.getCharacterTag();
				if (fixedTag != CharacterTrait.Tag.NONE)
					addTrait(registry.getFromTag(fixedTag));
				for (int i = data.traits.Count; i < generatedTraitAlignments.Length; i++)
					addTrait(registry.getRandom(generatedTraitAlignments[i], CharacterTrait.Alignment.NONE, data.traits));
			}
		}
		if (string.IsNullOrEmpty(data.shortName))
			data.shortName = (data.firstName.Length > 0 ? data.firstName.Substring(0, 1) + ". " : string.Empty) + data.surname;
		if (string.IsNullOrEmpty(data.photo))
			data.photo = pickPhoto(campaign);
		newCharacter = true;
	}

	/// <summary>A start character's data, its traits being the registry's own.</summary>
	static CharacterData copy(CharacterData source, CharacterTraits registry)
	{
		CharacterData result = new CharacterData
		{
			firstName = source.firstName, surname = source.surname, shortName = source.shortName,
			ID = source.ID, offense = source.offense, photo = source.photo, gender = source.gender
		};
		foreach (CharacterTrait trait in source.traits)
		{
			if (trait == null)
				continue;
			CharacterTrait known = registry != null ? registry.getFromTag(trait.tag) : null;
			result.traits.Add(known ?? trait);
		}
		return result;
	}

	/// <summary>
	/// The next photo of the clone's gender from the highest-priority photo set for one of its
	/// traits, else from the default set.
	/// </summary>
	string pickPhoto(Campaign campaign)
	{
		if (campaign == null || campaign.photos == null)
			return string.Empty;
		bool male = data.gender == Gender.MALE;
		Predicate<Photos> usable = p => p != null && (male ? p.orderedMale : p.orderedFemale) is List<Texture> list && list.Count > 0;
		List<Photos> matching = campaign.photos.FindAll(p => usable(p) && p.trait != CharacterTrait.Tag.NONE && hasTrait(p.trait));
		matching.Sort(Photos.highestPriorityFirst);
		Photos source = matching.Count > 0 ? matching[0] : campaign.defaultPhotos;
		if (!usable(source))
			return string.Empty;
		return male ? source.getNextMale() : source.getNextFemale();
	}
	#endregion

	#region Traits
	public bool hasTrait(CharacterTrait.Tag tag)
	{
		return getTrait(tag) != null;
	}

	public CharacterTrait getTrait(CharacterTrait.Tag tag)
	{
		return data.traits.Find(t => t != null && t.tag == tag);
	}

	public void addTrait(CharacterTrait trait)
	{
		if (trait != null && !hasTrait(trait.tag))
			data.traits.Add(trait);
	}

	public void removeTrait(int index)
	{
		if (index >= 0 && index < data.traits.Count)
			data.traits.RemoveAt(index);
	}

	public void replaceTrait(int index, CharacterTrait trait)
	{
		if (trait == null || hasTrait(trait.tag))
			return;
		if (index >= 0 && index < data.traits.Count)
			data.traits[index] = trait;
		else
			addTrait(trait);
	}

	public void clearTraits()
	{
		data.traits.Clear();
	}
	#endregion

	#region Applying the traits
	/// <summary>
	/// After generating or loading: the traits' effects on the player's stats (a new clone starts
	/// at full health and gets the upgrades' starting items) and camera, and on the mission when in one.
	/// </summary>
	public void apply()
	{
		applyStats(newCharacter);
		newCharacter = false;
		applyPostProcessing();
		if (Campaign.isInMission)
			applyToMission();
	}

	/// <summary>After the traits change between missions.</summary>
	public void applyInCampaignFlow()
	{
		applyStats(false);
		applyPostProcessing();
	}

	/// <summary>After the traits change during a mission.</summary>
	public void applyInMission()
	{
		applyStats(false);
		applyPostProcessing();
		applyToMission();
	}

	void captureBaseMaxHealth()
	{
		FL_PlayerDamageHandler health = GetComponent<FL_PlayerDamageHandler>();
		if (baseMaxHealth < 0f && health != null)
			baseMaxHealth = health.MaxHealth;
	}

	/// <summary>
	/// Max health is the base times the health trait's multiplier plus what the upgrades kept by
	/// every clone add (Upgrades.reapply).
	/// </summary>
	void applyStats(bool fresh)
	{
		FL_PlayerDamageHandler health = GetComponent<FL_PlayerDamageHandler>();
		if (health == null)
			return;
		captureBaseMaxHealth();
		float multiplier = hasTrait(CharacterTrait.Tag.PUNY) ? punyHealthMultiplier : hasTrait(CharacterTrait.Tag.BRAWNY) ? brawnyHealthMultiplier : 1f;
		health.MaxHealth = Mathf.Round(baseMaxHealth * multiplier);
		if (fresh)
			health.CurrentHealth = health.MaxHealth;
		Upgrades upgrades = GetComponent<Upgrades>();
		PlayerPersistence persistence = GetComponent<PlayerPersistence>();
		if (upgrades != null && persistence != null)
			upgrades.reapply(persistence, fresh);
		health.CurrentHealth = Mathf.Min(health.CurrentHealth, health.MaxHealth + health.extraHealth);
	}

	/// <summary>The mission's components that read the traits when set up read them again.</summary>
	void applyToMission()
	{
		OxygenSupply oxygen = GetComponent<OxygenSupply>();
		if (oxygen != null)
			oxygen.ApplyCharacter();
		FL_WeaponHandler weapons = GetComponent<FL_WeaponHandler>();
		if (weapons != null)
			weapons.ApplyCharacter();
		FL_NewHUD hud = FindObjectOfType<FL_NewHUD>();
		// The HUD's minimap choice needs the map.
		if (hud != null && TORVATRA.DMMap.instance != null)
			hud.ApplyCharacter();
	}

	public void applyPostProcessing()
	{
		PostProcessingBehaviour behaviour = GetComponentInChildren<PostProcessingBehaviour>(true);
		PostProcessingProfile profile = hasTrait(CharacterTrait.Tag.COLOR_BLIND) && colorBlindProfile != null ? colorBlindProfile : normalProfile;
		if (behaviour != null && profile != null)
			behaviour.profile = profile;
	}
	#endregion

	#region Player events
	protected virtual bool OnMessage_HasTrait(CharacterTrait.Tag tag)
	{
		return hasTrait(tag);
	}

	protected virtual CharacterTrait OnMessage_GetTrait(CharacterTrait.Tag tag)
	{
		return getTrait(tag);
	}

	/// <summary>The aim traits' factor on weapon spread.</summary>
	protected virtual float OnValue_SpreadMultiplier
	{
		get { return hasTrait(CharacterTrait.Tag.WILD_SHOT) ? wildShotSpreadMultiplier : hasTrait(CharacterTrait.Tag.DEADEYE) ? deadeyeSpreadMultiplier : 1f; }
	}
	#endregion

	#region Save
	public void AddKeys(SaveData saveData)
	{
		saveData["character.firstName"] = data.firstName;
		saveData["character.surname"] = data.surname;
		saveData["character.shortName"] = data.shortName;
		saveData["character.ID"] = data.ID;
		saveData["character.offense"] = data.offense;
		saveData["character.photo"] = data.photo;
		saveData["character.gender"] = (int)data.gender;
		saveData["character.traits"] = data.traits.Count;
		for (int i = 0; i < data.traits.Count; i++)
			saveData["character.trait." + i] = (int)data.traits[i].tag;
	}

	public void ReadKeys(SaveData saveData)
	{
		CharacterTraits registry = Campaign.instance != null ? Campaign.instance.characterTraits : null;
		data = new CharacterData();
		data.firstName = saveData.GetValue<string>("character.firstName", string.Empty);
		data.surname = saveData.GetValue<string>("character.surname", string.Empty);
		data.shortName = saveData.GetValue<string>("character.shortName", string.Empty);
		data.ID = saveData.GetValue<string>("character.ID", string.Empty);
		data.offense = saveData.GetValue<string>("character.offense", string.Empty);
		data.photo = saveData.GetValue<string>("character.photo", string.Empty);
		data.gender = (Gender)saveData.GetValue<int>("character.gender", 0);
		int n = saveData.GetValue<int>("character.traits", 0);
		for (int i = 0; i < n; i++)
		{
			CharacterTrait.Tag tag = (CharacterTrait.Tag)saveData.GetValue<int>("character.trait." + i, (int)CharacterTrait.Tag.NONE);
			CharacterTrait trait = registry != null ? registry.getFromTag(tag) : null;
			data.traits.Add(trait ?? new CharacterTrait { tag = tag });
		}
		newCharacter = false;
	}
	#endregion
}
