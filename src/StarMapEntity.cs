/*
 * Base for everything placed on the campaign star map. It holds the location, gives empty virtual
 * hooks for turns, drawing and events, and handles self-destruct, explosions and save/load. update
 * returns true while the entity is busy. The countdown set by selfDestruct runs there and ends in
 * destroy and then playExplosion, which spawns the map's explosion animation at the entity's drawn
 * offset. save writes keys under "campaign.entity.<index>." through the addKeys chain.
 * fromSaveData rebuilds the entity by prefab name and location, then calls readKeys on it.
 */
using System;
using UnityEngine;
using FrostLib;

public class StarMapEntity : MonoBehaviour
{
	public enum RenderPass
	{
		BACKGROUND,
		FOREGROUND
	}
	
	protected CampaignLocation location;
	
	public bool destroyed;	
	public Sprite explodingSprite;
	public string RTPC;	

	public bool vulnerableToBomb = true;

	protected float selfDestructCountdown;

	public virtual void setLocation(CampaignLocation newLocation)
	{	
		location = newLocation;	
	}
	
	public virtual void takeTurn()
	{
	}	
	
	public virtual void onPlayerTurn(string action)
	{
	}
	
	public virtual CampaignLocation getLocation()
	{
		return location;
	}
	
	public virtual bool canSpawnAt(CampaignLocation location)
	{
		return true;
	}
	
	public virtual void draw(Rect drawArea, RenderPass pass, int locationIndex, int locationCount)
	{
	}	
	
	public virtual bool update()
	{
		// A countdown of 0 means none is running.
		if (selfDestructCountdown > 0f)
		{
			selfDestructCountdown = Mathf.Max(selfDestructCountdown - Time.deltaTime, 0f);
			if (selfDestructCountdown <= 0f)
			{
				destroy();
                playExplosion();
            }                
            else
			{
				// Busy while counting down. On the frame it fires, it returns false after
				// exploding.
				return true;
			}
		}		
		return false;
	}
			
	public virtual bool done()
	{
		return false;
	}

    public virtual void onBoardAtLocation()
    {
    }

    public virtual void onPlayerArriveAtLocation()
    {
    }
	
	public virtual void onEntityArriveAtLocation(StarMapEntity arrivingEntity)
	{		
	}
	
	public virtual bool canTorpedo()
	{
		return false;
	}
	
	public virtual void torpedo()
	{
	}

    public virtual void destroy()
    {
        destroyed = true;

        if (Achievements.instance != null)
        {
            Achievements.instance.onStarmapEntityDestroyed(this);
        }
    }
	
	public void selfDestruct(float seconds)
	{
		// Only shortens a running countdown. With 3 seconds left, a call with 5 is ignored and a
		// call with 1 applies.
		if (selfDestructCountdown == 0f || seconds < selfDestructCountdown)
		{
			selfDestructCountdown = seconds;
		}
	}
	
	public bool isSelfDestructing()
	{
		return selfDestructCountdown>0f;
	}
	
	public virtual void playExplosion()
	{
		Campaign campaign = Campaign.instance;
		StarMap starMap = StarMap.getInstance();
		// The map's entityExplosion prefab is cast to an animation entity so it can take angle,
		// offset and an extra frame.
		AnimationStarMapEntity explosion = campaign.addStarMapEntity(starMap.entityExplosion, location) as AnimationStarMapEntity;
		explosion.setRandomAngle();
		explosion.setOffset(getOffsetFromLocationX(), getOffsetFromLocationY());

		if (explodingSprite != null)
		{
			// The entity's own sprite is shown first: additive, keeping the entity's facing angle
			// rather than the explosion's random one, for a duration sampled at random from the
			// map's curve.
			explosion.prependFrame(explodingSprite.texture, starMap.entityExplosionFirstFrameDurations.Evaluate(UnityEngine.Random.value), Color.white, true, false, getFacingAngle());
		}
	}

	public virtual float getOffsetFromLocationX()
	{
		return 0f;
	}

	public virtual float getOffsetFromLocationY()
	{
		return 0f;
	}
	
	public virtual float getFacingAngle()
	{
		return 0f;
	}
	
	public bool save(SaveData saveData, int index)
	{
		// Subclasses that return false from getsSaved are skipped, and the caller gets false.
		if (!getsSaved())
		{
			return false;
		}
		
		if (location==null)
		{ //failsafe for out-of-scene entities - shouldn't happen
			return false;
		}
		
		addKeys(saveData, "campaign.entity."+index+".");
		
		return true;
	}
	
	public virtual bool getsSaved()
	{
		return true;
	}

	public virtual void addKeys(SaveData saveData, string prefix)
	{
		// Stores the object name, which fromSaveData later uses to find the prefab.
		saveData[prefix+"prefab"] = this.name;
		saveData[prefix+"x"] = location.x;
		saveData[prefix+"y"] = location.y;
	}
	
	public static void fromSaveData(SaveData saveData, int index)
	{		
		string prefix = "campaign.entity."+index+".";
		
		Campaign campaign = Campaign.instance;
		
		int x = saveData.GetValue<int>(prefix+"x");
		int y = saveData.GetValue<int>(prefix+"y");
		CampaignLocation location = campaign.getLocation(x, y);
		// An entity whose saved location no longer exists is dropped without any log.
		if (location == null)
		{
			return;
		}
		
		string prefabName = saveData.GetValue<string>(prefix+"prefab");
		StarMapEntity prefab = campaign.getStarMapEntityPrefab(prefabName);
		if (prefab==null)
		{
			Debug.LogError("Star map entity prefab not found: " + prefabName);
			return;
		}
				
		StarMapEntity entity = campaign.addStarMapEntity(prefab, location);
		
		entity.readKeys(saveData, prefix);
	}
	
	public virtual void readKeys(SaveData saveData, string prefix)
	{
		// explodingSprite is not written to save data, so it is copied back from the prefab with
		// the same name.
		StarMapEntity prefab = Campaign.instance.getStarMapEntityPrefab(this.name);
		if (prefab != null)
		{
			explodingSprite = prefab.explodingSprite;
		}
	}	
}
