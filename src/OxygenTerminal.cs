/*
 * Holds a pool of oxygen as a fraction, where 1 equals one full player supply, and tops the
 * player's OxygenSupply up from that pool on use. The follow-up text shows what is left as minutes
 * and seconds. The pool starts at 1 in Start, onSpawn replaces it with the spawn parameter, and a
 * successful hack resets it to 1 and refills the player. The first instance to wake becomes the
 * static instance.
 */
using UnityEngine;

public class OxygenTerminal : Terminal {
	
	public static OxygenTerminal instance = null;
	
	private float oxygenAvailable = 0f;
	
	public float multiplier = 1f;
	
	/// <summary>
	/// Converts the pool into seconds of player supply, rounded up; with 0.5 left and a
	/// defaultTimeSeconds of 120, this gives 60.
	/// </summary>
	private float oxygenSecondsAvailable {
		get {
			return (Mathf.CeilToInt(oxygenAvailable * playerOxygen.defaultTimeSeconds));
		}
	}
	
	private OxygenSupply m_playerOxygen = null;
	
	private OxygenSupply playerOxygen {
		get {
			if( m_playerOxygen == null ) {
				m_playerOxygen = PlayerPersistence.instance.GetComponent<OxygenSupply>();
			}
			return m_playerOxygen;
		}
	}
	
	void Awake() {
		if( instance == null ) {
			instance = this;
		} else {
			Debug.LogWarning("More than one oxygen terminal instance", null);
		}
	}
	
	public override void Start () {
		if(started) {
			return;
		}
		
		oxygenAvailable = 1f;
		multiplier = 1f;
		
		base.Start();
		
	}
	
	public override bool isCurrentlyUsable (FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		return isUsable(0) && player.Oxygen.Get() < player.MaxOxygen.Get(); 	
	}
	
	public override bool isUsable (int buttonID = 0)
	{
		return base.isUsable (0) && oxygenAvailable > 0;
	}
	
	/// <summary>
	/// Moves only what the player lacks. With the player at 0.3 and 0.5 available, 0.7 is needed,
	/// so the player gets 0.5 and the pool empties. With 0.9 available, the player reaches 1 and
	/// 0.2 stays in the pool.
	/// </summary>
	public override void use (FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		float oxygenNeeded = Mathf.Max(1 - playerOxygen.oxygen, 0);
		if( oxygenNeeded > oxygenAvailable ) {
			playerOxygen.oxygen += oxygenAvailable;
			oxygenAvailable = 0;  
		} else {
			playerOxygen.oxygen = 1;
			oxygenAvailable = Mathf.Max(oxygenAvailable - oxygenNeeded, 0);
		}
		
		base.use (player, buttonID);
	}
	
	public override void onSpawn (SpawnEventData data)
	{
		if(data != null) {
			oxygenAvailable = data.spawnParam;
		}
		
		base.onSpawn (data);
	}
	
	public override string getUseText (int buttonID = 0)
	{
		return I2.Loc.ScriptLocalization.Get("Interact/Oxygen");
	}
		
	public override string getFollowupText (int buttonID = 0)
	{
		// Formats the seconds as two-digit minutes and seconds, so 125 seconds shows as 02:05.
		return (Mathf.FloorToInt(oxygenSecondsAvailable/60)).ToString("D2") + ":" + (Mathf.FloorToInt(oxygenSecondsAvailable%60)).ToString("D2") + " " + I2.Loc.ScriptLocalization.Get("Interact/SecondsAvailable");
	}
		
	public override string getUseFailText (FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		return I2.Loc.ScriptLocalization.Get("Interact/OxygenFull");
	}
	
	public override void onHackSuccess (HackEventData data)
	{
		OxygenSupply playerOxygen = PlayerPersistence.instance.GetComponent<OxygenSupply>();
		if(playerOxygen != null) {
			playerOxygen.oxygen = 1;
		}
		
		oxygenAvailable = 1f;
		
		multiplier = CampaignMode.getModifier (CampaignMode.Modifier.Key.OXYGEN_TERMINAL_CAPACITY_MULT).value;
		
		base.onHackSuccess(data);
	}
	
}
