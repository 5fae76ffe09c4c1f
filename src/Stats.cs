using UnityEngine;

public class Stats : vp_Component
{
	FL_FPPlayerEventHandler m_Player;
	Upgrades m_upgrades;

	public int baseHack = 2;
	public int hackDelta = 1;

	public float baseCritChance = 0.05f; //sharp eye's 5% chance
	public float hackCritMult = 0.05f; //sharp eye's 5% per level

	/// <summary>
	/// Any value of zero or more overrides every hack class; -1 turns the override off.
	/// </summary>
	int spoofedHackSkill = -1;

	protected FL_FPPlayerEventHandler Player
	{
		get
		{
			// Cache Player component on first access
			if (m_Player == null) {
				m_Player = ((Component)transform).GetComponent<FL_FPPlayerEventHandler>();
			}
			
			return m_Player;
		}
	}

	Upgrades upgrades
	{
		get
		{
			// Cache upgrades on first access
			if (m_upgrades == null) {
				m_upgrades = GetComponent<Upgrades>();
			}
			
			return m_upgrades;
		}
	}

	protected override void OnEnable()
	{
		if (Player != null)
			Player.Register(this);
	}
	
	protected override void OnDisable()
	{
		if (Player != null)
			Player.Unregister(this);
	}

	public int getHackSkillLevel()
	{
		return upgrades.getLevel("HackSkill");
	}

	public int getHackCritLevel()
	{
		return upgrades.getLevel("HackCrit");
	}

	public int getHackDoorLevel()
	{
        return upgrades.getLevel("HackDoor");
	}

	public int getHackContainerLevel()
	{
        return upgrades.getLevel("HackContainer");
	}

	public int getHackTurretLevel()
	{
        return upgrades.getLevel("HackTurret");
	}

	public int getHackSkillForClass(HackPanel.HackClass hackClass)
	{
		if (spoofedHackSkill >= 0)
		{
			return spoofedHackSkill;
		}

        int level;
        switch (hackClass)
        {
            // Unlisted classes get level zero.
            case HackPanel.HackClass.CONTAINER: level = upgrades.getLevel("HackContainer"); break;
            case HackPanel.HackClass.DOOR: level = upgrades.getLevel("HackDoor"); break;
            case HackPanel.HackClass.TURRET: level = upgrades.getLevel("HackTurret"); break;
            case HackPanel.HackClass.ROBOT: level = upgrades.getLevel("HackRobot"); break;
            case HackPanel.HackClass.TERMINAL: level = upgrades.getLevel("HackTerminal"); break;
            default: level = 0; break;
        }
        return level;
	}

	protected virtual int OnMessage_HackSkill(HackPanel.HackClass hackClass)
	{
		int skill = getHackSkillForClass(hackClass);

		return skill;
	}

	//the higher the number, the faster the sliding tumbler moves across the horizontal axis
	protected virtual int OnMessage_HackSpeed(HackPanel.HackClass hackClass)
	{
		return Player.HasTrait.Send(CharacterTrait.Tag.AUTHORITATIVE) ? 2 : 1; //default appears to be one
	}

	protected virtual int OnMessage_MinHack(HackPanel.HackClass hackClass)
	{
		// For example, the defaults at skill 1 and class level 1 give a range of 2 to 4. Both
		// bounds are floored at zero.
		return Mathf.Max(baseHack + getHackSkillLevel() + getHackSkillForClass(hackClass) - 1 - hackDelta, 0);
	}

	protected virtual int OnMessage_MaxHack(HackPanel.HackClass hackClass)
	{
		return Mathf.Max(baseHack + getHackSkillLevel() + getHackSkillForClass(hackClass) - 1 + hackDelta, 0);
	}

	//chance from 0 to 1 that the sliding tumbler will rest in the exact center
	protected virtual float OnMessage_HackCritChance(HackPanel.HackClass hackClass)
	{
		if (hackClass == HackPanel.HackClass.CONTAINER && Player.HasTrait.Send(CharacterTrait.Tag.LOCKPICKER))
		{
			return 1;
		}

		// For example, the default values at crit level 2 give 0.15; the result is not capped at
		// 1.
		return baseCritChance + getHackCritLevel() * hackCritMult; //sharp eye increases change of critical crack by 0.05 per level * hack crit level
	}

	protected virtual void OnMessage_SpoofHackSkill(int hackSkill)
	{
		spoofedHackSkill = hackSkill;
	}
}
