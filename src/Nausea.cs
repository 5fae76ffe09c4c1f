/*
 * Drives a timed nausea effect on the player's view. add sets an end time, and each Update moves a
 * 0–1 effect multiplier toward full strength and back down as that time nears. The multiplier
 * scales camera shake and saturation, while the hue cycles on a cloned post-processing profile.
 * When the time passes, on disable or on an end message, end clears the multiplier, resets the
 * shake, restores post-processing and switches the "Garbage" audio state back.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class Nausea : MonoBehaviour {
	#region Protected variables: Nausea
	private PostProcessingProfile toxicProfile;
	private FL_FPCamera m_fpCamera;
	private PostProcessingProfile origProfile;
	private PostProcessingBehaviour m_ppb;
	private FL_WeaponHandler m_weaponHandler;

	[Header ("Sound parameters")]
	public float shakeAmplitude;
	public float shakeSpeed = 0.15f;
	public float shakeX;
	public float shakeY;
	public float shakeZ;
	public float spreadMultiplier;

	public float rampUpFraction 	= 0.25f; //fraction quarter of time
	public float rampDownFraction 	= 0.5f; //fraction half of time
	public float maxDuration 		= 15f;
	
	public float effectMultiplier;
	private float endTime 			= -1f;
	private bool active;
	private bool initialised;

	[Header ("Audio parameters")]
	public string activeAudioState;
	public string inactiveAudioState;

	private FL_FPPlayerEventHandler playerEvent;
	#endregion

	#region Private properties: Nausea
	private FL_FPCamera fpCamera
	{
		get
		{
			if (m_fpCamera == null)
			{
				m_fpCamera = PlayerPersistence.instance.getMainCamera ();
			}			
			return m_fpCamera;
		}
	}
	private PostProcessingBehaviour ppb
	{
		get
		{
			if (m_ppb == null)
			{
				m_ppb = PlayerPersistence.instance.getMainCamera ().GetComponent<PostProcessingBehaviour>();
			}			
			return m_ppb;
		}
	}
	private FL_WeaponHandler weaponHandler
	{
		get
		{
			if (m_weaponHandler == null)
			{
				m_weaponHandler = PlayerPersistence.instance.GetComponent<FL_WeaponHandler>();
			}
			return m_weaponHandler;
		}
	}

    #endregion

    #region Public properties: Nausea
    /// <summary>
    /// Both ramp times scale ToxicZone.getDuration() by a fraction, so a duration of 8 with the
    /// defaults gives a 2 second ramp-up and a 4 second ramp-down.
    /// </summary>
    public float rampDownTime {	get { return ToxicZone.getDuration () * rampDownFraction; } }
	public float rampUpTime { get {	return ToxicZone.getDuration () * rampUpFraction; } }
    #endregion

    #region Messages: Nausea
    private void OnEnable ()
	{
		playerEvent = GetComponent<FL_FPPlayerEventHandler>();

		if (playerEvent != null)
		{
			playerEvent.Register(this);
		}
		// Cleared so that the next Update sets the inactive audio state again after the component
		// is re-enabled.
		initialised = false;				
	}
	private void OnDisable ()
	{
		if (playerEvent != null)
		{
			playerEvent.Unregister(this);
		}
		end ();
	}

	private void end()
	{
		effectMultiplier = 0f;
        endTime = -1f;
        active = false;

        if (PlayerPersistence.instance != null)
        {
	        fpCamera.ShakeSpeed = 0f;
			fpCamera.ShakeAmplitude = new Vector3(10f,10f,0f);
			// Post-processing is restored only while the cloned toxic profile is still in place,
			// so any other profile is left alone.
			if (ppb.profile == toxicProfile) {
				PlayerPersistence.instance.GetComponent<Character> ().applyPostProcessing ();
			}       
	        weaponHandler.ApplyCharacter ();
	    }
		AkSoundEngine.SetState ("Garbage", inactiveAudioState);		
	}
	#endregion
	
	#region OnValue method: Nausea
	protected virtual bool OnValue_IsNauseous
	{
		get
		{
			// True only between an add call and its end time; an endTime of -1 means no effect.
			return endTime >= 0f && Time.time < endTime;
		}
	}

	protected void OnMessage_EndNausea()
	{
		end();
	}
	#endregion

	#region Private methods: Nausea
	public void add(float duration)
    {
		if (SanitationTerminal.isProtected)
		{
			return;
		}
        // Overwrites rather than extends, so a shorter call replaces a longer remaining duration.
        endTime = Time.time + duration;
	}

	void Update()
	{	
		if (!initialised) {
			AkSoundEngine.SetState ("Garbage", inactiveAudioState);			
			initialised = true;
		}
		float t = Time.time;

		if (endTime >= 0f)
		{
			if (t >= endTime)
			{
				end();
			}
			else
			{
				// The target stays at full strength until rampDownTime before the end and then
				// drops to zero, so the multiplier falls early enough to reach zero near endTime.
				float f = t >= 0f && t <= endTime - rampDownTime ? 1f : 0f;	
				if (effectMultiplier < f)
				{
					if (rampUpTime > 0f)
					{
						effectMultiplier += Time.deltaTime / rampUpTime;
					}
					else
					{
						effectMultiplier = f;
					}
				}
				else if (effectMultiplier > f)
				{
					if (rampDownTime > 0f)
					{
						effectMultiplier -= Time.deltaTime / rampDownTime;
					}
					else
					{
						effectMultiplier = f;
					}
				}
				// The clamp keeps the stepped value within 0–1 when a frame overshoots.
				effectMultiplier = Mathf.Max (Mathf.Min (effectMultiplier, 1f), 0f);

				if (!ppb.profile.colorGrading.enabled)
				{
					// Cloning lets color grading be turned on without changing the profile that
					// was in use before.
					toxicProfile = Instantiate (ppb.profile) as PostProcessingProfile;
	                toxicProfile.colorGrading.enabled = true;
					ppb.profile = toxicProfile;
				}	
				if (!active)
                {
					AkSoundEngine.SetState ("Garbage", activeAudioState);
	            }
	            
				fpCamera.ShakeSpeed = shakeSpeed;
				fpCamera.ShakeAmplitude = new Vector3(shakeX * effectMultiplier, shakeY * effectMultiplier, shakeZ * effectMultiplier);				

				if (ppb.profile == toxicProfile)
				{
					var colGradSettings = new ColorGradingModel.Settings();    
					colGradSettings = ColorGradingModel.Settings.defaultSettings;
					// The hue sweeps from -180 to 180 every second, so at Time.time 10.25 it is
					// -90. Saturation goes from 2 with no effect to 1 at full strength.
					colGradSettings.basic.hueShift = ((Time.time % 1f) * 360f) - 180f;
					colGradSettings.basic.saturation = 2f - effectMultiplier;
					ppb.profile.colorGrading.settings = colGradSettings;
				}
				weaponHandler.ApplyCharacter ();
				active = true;
			}
		}

	}
	#endregion
}
