using UnityEngine;

/// <summary>
/// The player's event hub: the framework's first-person events plus the game's own. Each field is
/// an event of that name; the components that register with this handler answer them through
/// their OnMessage_/OnValue_/OnAttempt_/OnStart_/OnStop_ members.
/// Names that are also type names (CharacterTrait, OverlayInfo, InteractInfo) are events here, so
/// the types are written with global::.
/// </summary>
public class FL_FPPlayerEventHandler : vp_FPPlayerEventHandler
{
	/// <summary>Sent when the merit count changes, so the HUD can count from one to the other.</summary>
	public class MeritChange
	{
		public int startCount;
		public int endCount;

		public MeritChange(int startCount, int endCount)
		{
			this.startCount = startCount;
			this.endCount = endCount;
		}
	}

	// HUD: objectives, prompts, the log and overlays
	public vp_Message<FL_NewHUD.ObjectiveInfo> AddObjective;
	public vp_Message<string> RemoveObjective;
	public vp_Message<string> Prompt;
	public vp_Message<FL_NewHUD.PromptData> PromptWithButton;
	public vp_Message ClearPrompt;
	public vp_Message<FL_NewHUD.LogInfo> LogMessage;
	public vp_Message<global::OverlayInfo> OverlayInfo;
	public vp_Message<global::InteractInfo> InteractInfo;
	public vp_Message<float> BlinkMinimap;
	public vp_Message TogglePauseFullscreenMap;
	public vp_Message<PartItem> SpoofFeaturedPart;
	public vp_Message ResetMissionState;
	public vp_Message<float> SecurityDeactivate;
	public vp_Message<global::CharacterTrait> CharacterTrait;
	public vp_Message<MeritChange> ShowChangeMerits;
	public vp_Message<Transform> OxygenLossFlash;
	public vp_Message StartSlipping;
	public vp_Message<float> CameraBombShake;
	public vp_Value<FL_NewHUD.MODE> HUDMode;
	public vp_Value<FL_NewHUD.OVERLAY_MODE> OverlayMode;
	public vp_Value<bool> HasFullMap;
	public vp_Value<bool> HasHackedMap;

	// Merits (the nanobots held) and their change; a change that would go below zero fails
	public vp_Value<int> Merits;
	public vp_Attempt<int> ChangeMerits;

	// Character traits, upgrades and hacking skills
	public vp_Message<global::CharacterTrait.Tag, bool> HasTrait;
	public vp_Message<global::CharacterTrait.Tag, global::CharacterTrait> GetTrait;
	public vp_Message<string, int> GetUpgradeLevel;
	public vp_Message<HackPanel.HackClass, int> HackSkill;
	public vp_Message<HackPanel.HackClass, int> HackSpeed;
	public vp_Message<HackPanel.HackClass, int> MinHack;
	public vp_Message<HackPanel.HackClass, int> MaxHack;
	public vp_Message<HackPanel.HackClass, float> HackCritChance;
	public vp_Message<int> SpoofHackSkill;

	// Health beyond the framework's Health and MaxHealth
	public vp_Value<float> ExtraHealth;
	public vp_Value<float> MinHealth;
	public vp_Value<float> RecentHealth;
	public vp_Value<float> RadiationMultiplier;

	// Oxygen, nausea, oil and caffeine
	public vp_Value<float> Oxygen;
	public vp_Value<float> MaxOxygen;
	public vp_Value<float> OxygenCooldown;
	public vp_Value<bool> IsLow;
	public vp_Value<bool> IsEmpty;
	public vp_Value<bool> IsNauseous;
	public vp_Message EndNausea;
	public vp_Value<bool> IsInOil;
	public vp_Value<bool> IsOily;
	public vp_Value<float> SlipEndTime;
	public vp_Value<float> RemainingCaffeinatedTime;

	// Movement and interaction
	public vp_Value<Vector3> MotorThrottle;
	public vp_Value<bool> InteractionEnabled;

	// Weapons: the framework's CurrentWeaponName/AmmoCount/ClipCount are joined by these
	public vp_Value<FL_UnitBankType> CurrentWeaponUnitBankType;
	public vp_Value<int> CurrentWeaponMaxAmmoCount;
	public vp_Value<int> CurrentWeaponType;
	public vp_Value<Sprite> CurrentWeaponHUDIcon;
	public vp_Value<float> SpreadMultiplier;
	public vp_Attempt<vp_ItemType> SetWeaponByType;
	public vp_Attempt Charge;
}
