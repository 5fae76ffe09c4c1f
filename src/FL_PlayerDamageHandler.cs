/*
 * Extends the first-person damage handler with campaign rules. Incoming damage is scaled by type,
 * upgrades, difficulty and modifiers, rounded up, and clamped into minHealth..MaxHealth +
 * extraHealth. A fatal hit either spends a Resurrect inventory unit and schedules a timed revival,
 * or reports the death and calls Die, which hands off to the mission or campaign to reload.
 * SetWiseState runs from OnEnable, Damage and Update; it maps health to a sound engine state and
 * ends expired blast audio, sharing currentAudioState and lastBlastTime. Update also drains the
 * lagging recent-health value, pays insurance from accumulated damage and applies the kill floor.
 */
using UnityEngine;

public class FL_PlayerDamageHandler : vp_FPPlayerDamageHandler {
	protected enum AudioState {
		NONE,
		Normal,
		Low,
		Dead
	}

	/// <summary>
	/// Starts at NONE, which SetWiseState never picks, so the first call after the sound engine is
	/// initialized always sends a state.
	/// </summary>
	private AudioState currentAudioState;

	/// <summary>
	/// At or below this world Y height, Update deals the player's whole current health as Fall
	/// damage.
	/// </summary>
	public float killFloor = -50.0f;
	
	/// <summary>
	/// Lower clamp for health after a hit; a positive value keeps Damage from ever reaching the
	/// death path.
	/// </summary>
	public float minHealth = 0;
	
	/// <summary>
	/// Health above zero but below this selects the Low audio state, unless the BRITTLE_PLAYER
	/// modifier is active.
	/// </summary>
	public float lowHealth = 100.0f;

    /// <summary>
    /// Shapes the lag of the displayed recent health; the time of its last key sets how many
    /// seconds the lag lasts.
    /// </summary>
    public AnimationCurve recentHealthAnim;
    /// <summary>
    /// Runs from 1, set by each hit, down to 0 in Update.
    /// </summary>
    protected float recentHealthCooldown = 0;
    /// <summary>
    /// Baseline that the lagging display slides away from; captured on each hit and raised at once
    /// on healing.
    /// </summary>
    protected float recentHealth;

    [Header("Insurance")]
	public float insuranceCheckInterval = 1.0f;
	public float insuranceThreshold = 0.01f;
	public int insurancePayout = 1;
	private float insuranceCount;
	private float lastInsuraceCheckTime;

	[Header("Blasted")]
	public float blastDamageThreshold = 10.0f;
	public string blastState = "Blast";
	public string blastedStateValue = "Blasted";
	public string unblastedStateValue = "Not_Blasted";
	public float blastDuration = 5.0f;
	public string blastAudio = "Play_SINE_WAVE";
	public string stopBlastAudio = "Stop_SINE_WAVE";
	/// <summary>
	/// -1 means no blast effect is active.
	/// </summary>
	private float lastBlastTime = -1;

	[Header("Resurrect")]
	public float preResurrectDelay = 2.0f;
	public float resurrectDelay = 5.0f;
	public string resurrectAudioEvent = "";
	public float extraHealth;

	private bool m_invulnerable;
	public bool invulnerable {
		get { return m_invulnerable; }
		set { m_invulnerable = value; }
	}

	protected FL_PlayerInventory m_inventory;
	/// <summary>
	/// The component is looked up on first use and cached; if it is absent, every access repeats
	/// the lookup.
	/// </summary>
	protected FL_PlayerInventory FL_Inventory {
		get {
			if(m_inventory == null) {
				m_inventory = transform.GetComponent<FL_PlayerInventory>();
			}
			return m_inventory;
		}
	}

	/// <summary>
	/// Audio is posted only on transitions: entering Low plays the alarm and shock once, leaving
	/// Low stops the alarm, and entering Dead plays the flatline unless heartStarterPending marks a
	/// scheduled resurrection.
	/// </summary>
	protected void SetWiseState(bool heartStarterPending = false) {
		AudioState newAudioState;
		if(CurrentHealth <= 0.0f) {
			newAudioState = AudioState.Dead;
		} else if(CurrentHealth < lowHealth && !CampaignMode.hasModifier(CampaignMode.Modifier.Key.BRITTLE_PLAYER)) {
			newAudioState = AudioState.Low;
		} else {
			newAudioState = AudioState.Normal;
		}

		// While the engine is not initialized, currentAudioState stays as it was, so the
		// transition is sent on a later call.
		if(newAudioState != currentAudioState && AkSoundEngine.IsInitialized()) {
			AkSoundEngine.SetState("PlayerHealth", newAudioState.ToString());
			if(newAudioState == AudioState.Low && currentAudioState != AudioState.Low) {
				AkSoundEngine.PostEvent("Play_Player_Low_Health_Alarm", gameObject);
				AkSoundEngine.PostEvent("Play_Player_Low_Health_Shock", gameObject);
			} else if(newAudioState != AudioState.Low && currentAudioState == AudioState.Low) {
				AkSoundEngine.PostEvent("Stop_Player_Low_Health_Alarm", gameObject);
			}
			if(newAudioState == AudioState.Dead && currentAudioState != AudioState.Dead && !heartStarterPending) {
				AkSoundEngine.PostEvent("Play_Flatline", gameObject);
			}
			currentAudioState = newAudioState;
		}

		// Checked on every call, so the blast effect ends on the first Update after blastDuration
		// even with no new damage.
		if(lastBlastTime >= 0 && Time.time > lastBlastTime + blastDuration) {
			AkSoundEngine.SetState(blastState, unblastedStateValue);
			AkSoundEngine.PostEvent(stopBlastAudio, gameObject);
			lastBlastTime = -1;
		}
	}

	/// <summary>
	/// Clears pending insurance, blast audio and invulnerability, so a re-enabled player starts
	/// fresh.
	/// </summary>
	protected override void OnEnable() {
		base.OnEnable();
		SetWiseState();
		insuranceCount = 0;
		lastInsuraceCheckTime = Time.time;
		lastBlastTime = -1;
		AkSoundEngine.SetState(blastState, unblastedStateValue);
		AkSoundEngine.PostEvent(stopBlastAudio, gameObject);
		invulnerable = false;
	}

	protected override void OnDisable() {
		extraHealth = 0;
		CurrentHealth = Mathf.Min(CurrentHealth, MaxHealth);
		invulnerable = false;
	}

	/// <summary>
	/// Wraps a raw amount as Unknown-type damage with no source, so it still runs the full pipeline
	/// below.
	/// </summary>
	public override void Damage(float damage) {
		Damage(new vp_DamageInfo(damage, null, vp_DamageInfo.DamageType.Unknown));
	}

	/// <summary>
	/// Any RadResist level halves radiation damage; higher levels add nothing more.
	/// </summary>
	public float getRadiationDamageMultiplier() {
		if(PlayerPersistence.instance.GetComponent<Upgrades>().getLevel("RadResist") > 0) {
			return 0.5f;
		} else {
			return 1;
		}
	}

	public float getFireDamageMultiplier() {
		if(PlayerPersistence.instance.GetComponent<Upgrades>().getLevel("FireResist") > 0) {
			return 0.5f;
		} else {
			return 1;
		}
	}

	/// <summary>
	/// Scaling order is type resistance, then the difficulty multiplier (skipped for KillZone
	/// damage and for NPC sources that ignore difficulty), then the NPC-damage modifier for
	/// Enemy-tagged original sources, then rounding up. For example, 7 fire damage with FireResist
	/// and a 1.5 multiplier gives 7 × 0.5 × 1.5 = 5.25, which becomes 6.
	/// </summary>
	public override void Damage(vp_DamageInfo damageInfo) {
		if(enabled == false) {
			return;
		}
		if(!vp_Utility.IsActive(gameObject)) {
			return;
		}
		if(invulnerable) {
			return;
		}
		// Ignoring hits once health is zero keeps the death path from running twice.
		if(CurrentHealth <= 0.0f) {
			return;
		}
		if(damageInfo != null) {
			if (damageInfo.Source != null) {
				Source = damageInfo.Source;
			}
			if (damageInfo.OriginalSource != null) {
				OriginalSource = damageInfo.OriginalSource;
			}
		}
		float damage = damageInfo.Damage;

		if(damageInfo.Type == vp_DamageInfo.DamageType.Radiation) {
			damage *= getRadiationDamageMultiplier();
		} else if(damageInfo.Type == vp_DamageInfo.DamageType.Fire) {
			damage *= getFireDamageMultiplier();
		}
        if (damageInfo.Type == vp_DamageInfo.DamageType.Bullet && m_Source == Transform) //no self bullet damage
        {
            return;
        }

        if (damageInfo.Type != vp_DamageInfo.DamageType.KillZone && Campaign.instance != null) {
			NPCController npcController = Source.gameObject.GetComponent<NPCController>();
			if(npcController == null || !npcController.ignoreDifficulty) {
				damage *= Campaign.instance.difficultyPlayerDamageMultipliers[(int)Campaign.instance.difficulty];
			}
		}

		if(OriginalSource != null && OriginalSource.tag == "Enemy") {
			damage *= CampaignMode.getModifier(CampaignMode.Modifier.Key.DAMAGE_FROM_NPCS_SCALE).value;
		}

		// Rounding up makes any positive hit cost at least 1 health; 0.2 becomes 1.
		damage = (float)Mathf.CeilToInt(damage);

        // Snapshots the currently displayed value before health drops, so the display slides from
        // where it was instead of jumping.
        recentHealth = OnValue_RecentHealth;
                recentHealthCooldown = 1f;

                    // Negative damage heals up to MaxHealth + extraHealth. For example, 30 health
                    // taking 50 damage with minHealth 0 ends at 0.
                    CurrentHealth = Mathf.Max(Mathf.Min(CurrentHealth - damage, MaxHealth + extraHealth), minHealth);
		if(damageInfo.Type == vp_DamageInfo.DamageType.Radiation && Analytics.missionStats != null) {
			Analytics.missionStats.radiationDamage += damage;
		}

		Character character = GetComponent<Character>();
		// Only hits the player survives count: 25 damage at MaxHealth 100 adds 0.25.
		if(CurrentHealth > 0.0f && character != null && character.hasTrait(CharacterTrait.Tag.INSURED)) {
			insuranceCount += damage / MaxHealth;
		}

		bool heartStarterPending = false;
		if(CurrentHealth <= 0.0f) {
			// When a Resurrect unit is spent, the Dead activity starts and the others stop, but
			// Die is never called; Resurrect later restores full health.
			if(FL_Inventory != null && FL_Inventory.TryRemoveUnits(FL_Inventory.GetUnitType("Resurrect"), 1, false)) {
				Player.Dead.Start(0);
				Player.Run.Stop(0);
				Player.Jump.Stop(0);
				Player.Crouch.Stop(0);
				Player.Zoom.Stop(0);
				Player.Attack.Stop(0);
				Player.Reload.Stop(0);
				Player.Climb.Stop(0);
				Player.Interact.Stop(0);

				notifyNPCsOfDeath();

				vp_Timer.In(preResurrectDelay, PreResurrect);
				vp_Timer.In(resurrectDelay, Resurrect);

				AkSoundEngine.PostEvent(resurrectAudioEvent, gameObject);
				heartStarterPending = true;
			} else {
				if(Analytics.enabled) {
					string deathSource;
					if(damageInfo.OriginalSource != null) {
						deathSource = damageInfo.OriginalSource.name;
					} else if(damageInfo.Source != null) {
						deathSource = damageInfo.Source.name;
					} else {
						deathSource = "";
					}

					const string cloneSuffix = "(Clone)";
					// Removes the last seven characters, so "Turret(Clone)" is reported as
					// "Turret".
					if(deathSource.IndexOf(cloneSuffix) > 0) {
						deathSource = deathSource.Substring(0, deathSource.Length - cloneSuffix.Length);
					}

					string damageType = damageInfo.Type.ToString();
					postDeathToAnalytics(deathSource, damageType);
				}

				if(m_InstaKill) {
					SendMessage("Die");
				} else {
					// Die runs after a random delay between MinDeathDelay and MaxDeathDelay.
					vp_Timer.In(Random.Range(MinDeathDelay, MaxDeathDelay), delegate() {
						SendMessage("Die");
					});
				}
			}
		}

		// Everything from here on also runs for the fatal hit.
		FPPlayer.HUDDamageFlash.Send(damageInfo);

		switch(damageInfo.Type) {
		case vp_DamageInfo.DamageType.Normal:
		default:
			AkSoundEngine.PostEvent("Play_Player_Mvox_Damage", gameObject);
			break;
		case vp_DamageInfo.DamageType.Radiation:
			AkSoundEngine.PostEvent("Play_Player_Radiation_Damage", gameObject);
			break;
		case vp_DamageInfo.DamageType.Asphyxiation:
			AkSoundEngine.PostEvent("Play_Player_O2_Damage", gameObject);
			break;
		case vp_DamageInfo.DamageType.Fire:
			break;
		case vp_DamageInfo.DamageType.Electrical:
			AkSoundEngine.PostEvent("Play_Prefab_Sparks", gameObject);
			break;
		}

		PlayerPersistence.instance.rumble.onDamage(damage, damageInfo.Type);

		// Uses the unscaled amount; every qualifying hit extends the window, but the state and
		// sound start only on the first one.
		if(damageInfo.Type == vp_DamageInfo.DamageType.Explosion && damageInfo.Damage >= blastDamageThreshold) {
			if(lastBlastTime < 0.0f) {
				AkSoundEngine.SetState(blastState, blastedStateValue);
				AkSoundEngine.PostEvent(blastAudio, gameObject);
			}
			lastBlastTime = Time.time;
		}

		if(damageInfo.Source != null) {
			m_DamageAngle = vp_3DUtility.LookAtAngleHorizontal(FPCamera.Transform.position, FPCamera.Transform.forward, damageInfo.Source.position);
			// Within 30 degrees of the view direction, the factor grows with the angle times
			// 0.033; 15 degrees gives about 0.5, and beyond 30 degrees it is 1.
			m_DamageAngleFactor = Mathf.Abs(m_DamageAngle) > 30 ? 1 : Mathf.Lerp(0, 1, Mathf.Abs(m_DamageAngle) * 0.033f);
			// Shake scales with raw damage relative to MaxHealth; its sign follows the side the
			// source is on.
			FPPlayer.HeadImpact.Send(((damageInfo.Damage / MaxHealth) * CameraShakeFactor * m_DamageAngleFactor) * (m_DamageAngle < 0 ? 1 : -1));
		}

		SetWiseState(heartStarterPending);
	}

	public void postDeathToAnalytics(string source, string damageType) {
		// Reports turn "0" when there is no campaign.
		string campaignTurn = Campaign.instance != null ? Campaign.instance.turn.ToString() : "0";
		Analytics.postEvent("death", new string[] { "source", "damage_type", "campaign_turn" }, new string[] { source, damageType, campaignTurn });
	}

	public void notifyNPCsOfDeath() {
		foreach(NPCController npc in NPCController.all) {
			npc.onPlayerDeath();
		}
	}

	private void PreResurrect() {
		// Expects an FL_PainHUD on the same object.
		transform.GetComponent<FL_PainHUD>().OnPreResurrect();
	}
	
	private void Resurrect() {
		Player.Dead.Stop(0);
		// Extra health is discarded, so a revived player has exactly MaxHealth.
		CurrentHealth = MaxHealth;
		extraHealth = 0;
		transform.GetComponent<FL_PainHUD>().OnResurrect();
	}

	/// <summary>
	/// If the mission handles the death itself, the base death and inventory clearing are skipped.
	/// Otherwise the mission is told, or without a mission the campaign advances after 3 seconds.
	/// </summary>
	public override void Die() {
		if(Mission.instance != null && Mission.instance.handleDeath(this)) {
			return;
		}

		base.Die();

		notifyNPCsOfDeath();

		FL_Inventory.missionInventory?.Clear();

		if(Mission.instance != null) {
			Mission.instance.onDeath();
		} else {
			ProgressCampaignAfterDeath(3.0f);
		}
	}

	protected override void Reset() {
		// Puts all health-related audio back to normal before the base reset: plays the
		// after-flatline sound, forces the Normal state and stops the alarm and blast sounds.
		AkSoundEngine.PostEvent("Play_Flatline_After", gameObject);
		AkSoundEngine.SetState("PlayerHealth", AudioState.Normal.ToString());
		AkSoundEngine.PostEvent("Stop_Player_Low_Health_Alarm", gameObject);
		AkSoundEngine.SetState(blastState, unblastedStateValue);
		AkSoundEngine.PostEvent(stopBlastAudio, gameObject);

		base.Reset();
	}

	public void ResetState() {
		// Public entry point for the protected Reset.
		Reset();
	}

	/// <summary>
	/// Clears the map at once; after delay seconds it resets the player and sets invulnerable,
	/// which only OnEnable, OnDisable or the setter clear. A non-ironman campaign, or an ironman
	/// one with zero respawns, reloads through the demo dialog or the Loading sequence; otherwise
	/// it returns to the main menu.
	/// </summary>
	public void ProgressCampaignAfterDeath(float delay) {
		if(Campaign.instance != null) {
			Campaign.instance.clearMap();
			vp_Timer.In(delay, delegate() {
				Reset();
				invulnerable = true;
				if(!Campaign.instance.ironman || Campaign.instance.respawns == 0) {
					if(Campaign.instance.demoMode && DemoRestartDialog.hasInstance) {
						DemoRestartDialog.instance.show();
					} else {
						Campaign.instance.respawning = true;
						Campaign.instance.loadFlowSequence("Loading");
						Campaign.instance.isSafe = false;
						Campaign.instance.Save();
					}
				} else {
					Campaign.instance.loadMainMenu(true);
				}
			});
		}
	}

	/// <summary>
	/// extraHealth is not saved.
	/// </summary>
	public void AddKeys(SaveData saveData) {
		saveData["playerDamageHandler.CurrentHealth"] = CurrentHealth;
		saveData["playerDamageHandler.MaxHealth"] = MaxHealth;
		
	}

	/// <summary>
	/// Missing keys keep the current values; the final clamp keeps loaded health within the loaded
	/// maximum.
	/// </summary>
	public void ReadKeys(SaveData saveData) {
		CurrentHealth = saveData.GetValue("playerDamageHandler.CurrentHealth", CurrentHealth);
		MaxHealth = saveData.GetValue("playerDamageHandler.MaxHealth", MaxHealth);
		CurrentHealth = Mathf.Min(CurrentHealth, MaxHealth);
	}

	protected override void Update() {
		SetWiseState();

        // Healing moves the baseline at once and cancels the lag, so the display only lags after
        // damage.
        if (CurrentHealth > recentHealth) {
                recentHealth = CurrentHealth;
                recentHealthCooldown = 0;
        } else if (recentHealthCooldown > 0) {
            // With a curve whose last key is at 0.5 seconds, the cooldown goes from 1 to 0 in 0.5
            // seconds, and the baseline then snaps to current health.
            recentHealthCooldown = Mathf.Max(recentHealthCooldown - Time.deltaTime / recentHealthAnim.keys[recentHealthAnim.length - 1].time, 0);
            if (recentHealthCooldown == 0)
            {
                recentHealth = CurrentHealth;
            }
        }

        if(Time.time - lastInsuraceCheckTime >= insuranceCheckInterval) {
			if(insuranceCount >= insuranceThreshold) {
				// With a count of 0.035, a threshold of 0.01 and a payout of 1, the player gets 3,
				// and the modulo below leaves 0.005.
				int numPayed = Mathf.FloorToInt(insuranceCount / insuranceThreshold) * insurancePayout;

				FL_FPPlayerEventHandler player = PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();

				player.ChangeMerits.Try(numPayed);

				FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
				FL_UnitType nanobot = inventory.GetUnitType("Nanobot") as FL_UnitType;
				string count = numPayed.ToString() + " " + (numPayed < 2 ? nanobot.singularName : nanobot.pluralName);
				// When LocTools.JKorR() is true, the text uses the plural name followed by "xN"
				// instead.
				if(LocTools.JKorR()) {
					count = nanobot.pluralName + " x" + numPayed.ToString();
				}

				player.LogMessage.Send(new FL_NewHUD.LogInfo(I2.Loc.ScriptLocalization.Get("Log/Insured"), count, nanobot.logIcon, 0, nanobot.notifySound, false));

				insuranceCount = insuranceCount % insuranceThreshold;
			}

			lastInsuraceCheckTime = Time.time;
		}

		// Damage still applies scaling, invulnerability and minHealth to this hit.
		if(transform.position.y <= killFloor && CurrentHealth > 0) {
			Damage(new vp_DamageInfo(CurrentHealth, transform, vp_DamageInfo.DamageType.Fall));
		}
	}

	protected virtual float OnValue_RadiationMultiplier {
		get {
			return getRadiationDamageMultiplier();
		}
	}
	
	/// <summary>
	/// The setter caps health at MaxHealth + extraHealth and sets no lower bound.
	/// </summary>
	protected override float OnValue_Health {
		get {
			return CurrentHealth;
		}
		set {
			CurrentHealth = Mathf.Min(value, MaxHealth + extraHealth);
		}
	}
	
	protected override float OnValue_MaxHealth {
		get {
			return MaxHealth;
		}
		set {
			MaxHealth = value;
			CurrentHealth = Mathf.Max(CurrentHealth, MaxHealth + extraHealth);
		}
	}
	
	/// <summary>
	/// Setting extra health also refills health to MaxHealth + extraHealth.
	/// </summary>
	protected virtual float OnValue_ExtraHealth {
		get {
			return extraHealth;
		}
		set {
			extraHealth = value;
			CurrentHealth = MaxHealth + extraHealth;
		}
	}
	
	/// <summary>
	/// Raising the minimum lifts current health up to it at once.
	/// </summary>
	protected virtual float OnValue_MinHealth {
		get {
			return minHealth;
		}
		set {
			minHealth = value;
			CurrentHealth = Mathf.Max(CurrentHealth, minHealth);
		}
	}

    /// <summary>
    /// Blends from current health toward the baseline by the curve value, sampled at elapsed time:
    /// a cooldown of 1 samples time 0, and a cooldown of 0 samples the last key. The setter ignores
    /// what is assigned.
    /// </summary>
    protected virtual float OnValue_RecentHealth
    {
        get
        {
            return Mathf.Lerp(CurrentHealth, recentHealth, recentHealthAnim.Evaluate((1f - recentHealthCooldown) * recentHealthAnim.keys[recentHealthAnim.length - 1].time));
        }
        set
        {

        }
    }


    /// <summary>
    /// Sends Die at once, without the resurrect check or death delay in Damage.
    /// </summary>
    void po(){
        SendMessage("Die");
    }
}
