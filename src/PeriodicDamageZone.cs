/*
 * Hurts or irradiates player and entity colliders inside a trigger: one initial hit on entry, then
 * another every damagePeriod seconds until they leave, die or go inactive. nextDamageTimes maps
 * each tracked collider to its next hit time; OnTriggerEnter adds entries, and OnTriggerExit and
 * Update remove them. Once the pathfinding tile handler has run, the zone tags its area on the
 * graph. With a non-negative lifespan, it destroys itself that many seconds after being enabled.
 * Radiation is sent as an event to a RadiationHandler rather than dealt as direct damage.
 */
using UnityEngine;
using System.Collections.Generic;

public class PeriodicDamageZone : MonoBehaviour {

	public vp_DamageInfo.DamageType damageType;

	public float initialDamage = 20f;
	public float damagePeriod = 1.0f;
	public float damage = 10f;
	
	public float lifespan = -1f;
	protected bool tagsInitialized = false;
		
	protected float startTime;

	protected Dictionary<Collider, float> nextDamageTimes;
	
	/// <summary>
	/// These static buffers are shared by every zone and cleared at the start of each Update pass,
	/// so they only hold data for the zone currently updating. They are needed because entries
	/// cannot be changed or removed while nextDamageTimes is being enumerated.
	/// </summary>
	public static List<Collider> expiredList = new List<Collider>();
	public static Dictionary<Collider, float> nextDamageTimesUpdates = new Dictionary<Collider, float>();
	
	public float maxRadiation = -1f;
	public float multiplier = 1f;
	
	public string audioEnterEvent;
	public string audioExitEvent;
	
	private bool audioPlaying = false;
	private bool radiationAudioPlaying = false;

	public bool setAvoidancePathTag = true;
	
	protected virtual void Awake() {
		nextDamageTimes = new Dictionary<Collider, float>();
	}

	/// <summary>
	/// Clearing on enable drops colliders tracked before a disable, and resetting startTime makes
	/// lifespan count from the latest enable.
	/// </summary>
	protected virtual void OnEnable()
	{
		nextDamageTimes.Clear();
		
		startTime = Time.time;	
	}

	protected virtual void OnDisable()
	{
		if( audioPlaying && audioExitEvent != null && audioExitEvent != string.Empty ) {
			AkSoundEngine.PostEvent(audioExitEvent, gameObject); 
		}
		
		if( radiationAudioPlaying ) {
			AkSoundEngine.PostEvent("Stop_Player_Radiation_Enter", PlayerPersistence.instance.gameObject); 
			
		}
	}
	
	public void updateTag(int tag) {
		Collider collider = GetComponent<Collider>();
		
		//create bounds first and then expand it to get the affected grid area of the zone
		Pathfinding.GraphUpdateObject guo = new Pathfinding.GraphUpdateObject(collider.bounds);
		// Expand grows the total size, so the bounds widen by one default AI radius on each side
		// in x and z, and the y extent stays the same.
		guo.bounds.Expand(new Vector3(2*(AIData.DEFAULT_AI_RADIUS), 0f, 2*(AIData.DEFAULT_AI_RADIUS)));
		
		//update the physics
		guo.modifyTag = true;
		guo.setTag = tag;
		guo.updatePhysics = false;
		AstarPath.active.UpdateGraphs (guo);
	}
	
	
	/// <summary>
	/// Prefers the single handler found for the collider; if there is none, it collects every
	/// handler in the collider's children, which may give an empty list.
	/// </summary>
	protected List<vp_DamageHandler> getDamageHandlers(Collider collider) {
		vp_DamageHandler mainDamageHandler = vp_DamageHandler.GetDamageHandlerOfCollider (collider);
		if(mainDamageHandler == null) {
			return new List<vp_DamageHandler>(collider.GetComponentsInChildren<vp_DamageHandler>());
		} else {
			List<vp_DamageHandler> handlers = new List<vp_DamageHandler>();
			handlers.Add (mainDamageHandler);
			return handlers;
		}
	}

	
	void OnTriggerEnter(Collider collider)
	{
		//player and entity physics layers
		if(collider.gameObject.layer != 30 &&
			collider.gameObject.layer != 25
		) {
			return;
		}
		
		if(nextDamageTimes.ContainsKey(collider)) {
			return;
		}

		List<vp_DamageHandler> targets = getDamageHandlers(collider);
		// Skips colliders with no handler, or with a single handler already at zero health; with
		// several handlers, the collider is tracked whatever their health.
		if(targets.Count < 1 || (targets.Count == 1 && targets[0].CurrentHealth <= 0.0f)) {
			return;
		}
		
		//apply the initial effect upon entering
		ApplyEffect(collider, initialDamage);
		
		// The first periodic hit comes one damagePeriod after entry, and the dictionary entry
		// makes a repeated enter return early without a second initial hit.
		nextDamageTimes.Add(collider, Time.time + damagePeriod);
		
		if( damageType == vp_DamageInfo.DamageType.Radiation ) {
			// Only the first handler is checked for the player type, so the radiation sound starts
			// only when the player's handler is first in the list.
			if(targets[0] is FL_PlayerDamageHandler) {
				AkSoundEngine.PostEvent("Play_Player_Radiation_Enter", collider.gameObject); 
				radiationAudioPlaying = true;
			}
		}

		if( collider.gameObject.layer == 30 &&
			audioEnterEvent != null && audioEnterEvent != string.Empty
		) {
			AkSoundEngine.PostEvent(audioEnterEvent, gameObject); 
			audioPlaying = true;
		}
	}
	
	void OnTriggerExit(Collider collider)
	{	
		if(nextDamageTimes.ContainsKey(collider)) {
			nextDamageTimes.Remove(collider);		
		}
		
		vp_DamageHandler mainDamageHandler = vp_DamageHandler.GetDamageHandlerOfCollider (collider);
		if(damageType == vp_DamageInfo.DamageType.Radiation) {
			if(mainDamageHandler is FL_PlayerDamageHandler) {
				AkSoundEngine.PostEvent("Stop_Player_Radiation_Enter", collider.gameObject); 
				radiationAudioPlaying = false;
			}
		}
		
		if( collider.gameObject.layer == 30 &&
			audioExitEvent != null && audioExitEvent != string.Empty
		) {
			AkSoundEngine.PostEvent(audioExitEvent, gameObject); 
			audioPlaying = false;
		}
		
	}

	protected virtual void Update() {
		if(lifespan >= 0 && Time.time > startTime + lifespan) {
			vp_Utility.Destroy(this.gameObject);
		}

		//check to make sure tile handler has been initialized
		if(setAvoidancePathTag && !tagsInitialized && Pathfinding.TileHandlerHelper.instance.lastUpdateTime >= 0) {
			updateTag(4);
			tagsInitialized = true;
		}
		
		if( nextDamageTimes.Count > 0 ) {
			
			expiredList.Clear();
			nextDamageTimesUpdates.Clear();
			
			foreach(Collider collider in nextDamageTimes.Keys) {
				
				//check if object isn't valid or has been destroyed
				if( collider == null || !collider.gameObject.activeInHierarchy ) {
					expiredList.Add(collider);
					continue;
				}
				
				//check if the damage hander dead
				vp_DamageHandler dmh = vp_DamageHandler.GetDamageHandlerOfCollider(collider);
				if( dmh != null && dmh.CurrentHealth <= 0.0f) {
					expiredList.Add(collider);
					continue;
				}				

				//if the time is up for the next damage shot, apply damage
				if( nextDamageTimes[collider] >= 0 && nextDamageTimes[collider] <= Time.time ) {
					ApplyEffect(collider, damage);
					nextDamageTimesUpdates[collider] = nextDamageTimes[collider] + damagePeriod;
				}
			}
			
			//increment the damage times
			foreach(Collider collider in nextDamageTimesUpdates.Keys) {
				nextDamageTimes[collider] = nextDamageTimesUpdates[collider];
			}
						
			//delete collectors that are expired
			foreach(Collider collider in expiredList) {
				nextDamageTimes.Remove(collider);
			}
		}
	}
	
	
	protected virtual void ApplyEffect(Collider collider, float damage) {
		
		List<vp_DamageHandler> targets = getDamageHandlers(collider);
		foreach(vp_DamageHandler dmh in targets) {
		
			//if player is protected then skip the player only
			if(dmh is FL_PlayerDamageHandler) {
				// While SanitationTerminal.isProtected is set, only the player's handler is
				// skipped; other handlers in the list are still processed.
				if( SanitationTerminal.isProtected) {
					continue;
				}
			}

			if(damageType != vp_DamageInfo.DamageType.Radiation) {
				dmh.Damage(new vp_DamageInfo(damage, transform, damageType));
			} else {

				RadiationHandler handler = dmh.GetComponent<RadiationHandler>();
				if(handler == null) {
					return;
				} 
				
				UnityEngine.EventSystems.ExecuteEvents.ExecuteHierarchy<FL_Events.IRadiationHandler>( handler.gameObject, new RadiationEventData( UnityEngine.EventSystems.EventSystem.current, this.gameObject, damage, maxRadiation, multiplier ), FL_Events.onIrradiate );
				
			}
		}

		
	}	
	
}
