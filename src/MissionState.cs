/*
 * Tracks two per-mission map flags for the player: whether the full map is owned and whether it
 * has been hacked. A reset message clears both, except that a forward-thinker player may roll to
 * keep the full map and gets a log entry saying so. The component registers with the player event
 * handler on its own object while enabled.
 */
using UnityEngine;
using I2.Loc;

public class MissionState : MonoBehaviour {
	#region Public variables: MissionState
	public bool hasFullMap;
	public bool hasHackedMap;
	
	public float forwardThinkerChance; //chance to start the game with the full map downloaded
	#endregion

	#region Protected properties: MissionState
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
	#endregion

	#region Reset
	protected virtual void OnMessage_ResetMissionState()
	{
        reset();
	}

    #endregion

    #region Messages: MissionState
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

    #region Helpers
    private void reset()
	{
		// Both checks must pass: with forwardThinkerChance 0.3, a forward thinker starts with the
		// full map on about 30% of resets, and other players never do.
		if(Player.HasTrait.Send(CharacterTrait.Tag.FORWARD_THINKER) && Random.value < forwardThinkerChance)
		{
			hasFullMap = true;
			Player.LogMessage.Send (new FL_NewHUD.LogInfo (ScriptLocalization.Get("Log/Downloaded"), ScriptLocalization.Get("Log/MapInfo"), null, 0f, null, false));
		}
		else
		{
			hasFullMap = false;
		}
		
		hasHackedMap = false;
	}
    #endregion

    #region OnValue Methods
    protected virtual bool OnValue_HasFullMap
	{
		get { return hasFullMap; }
		set { hasFullMap = value; }
	}
	protected virtual bool OnValue_HasHackedMap
	{
		get { return hasHackedMap; }
		set { hasHackedMap = value; }
	}

	#endregion

	#region Protected variables: MissionState
	protected FL_FPPlayerEventHandler m_Player;
	#endregion
}
