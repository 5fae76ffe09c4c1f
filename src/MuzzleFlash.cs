using UnityEngine;

public class MuzzleFlash : MonoBehaviour
{
	public bool ForceShow
	{
		get
		{
			return m_ForceShow;
		}
		set
		{
			m_ForceShow = value;
		}
	}

	/// <summary>
	/// Duration (s) for SpriteRenderer to be rendered after a Shoot()
	/// </summary>
	public float spriteDuration = 0.1f;

	/// <summary>
	/// Duration (s) for Light to be enabled after a Shoot()
	/// </summary>
	public float lightDuration = 0.1f;

	// internal data
	protected bool m_ForceShow = false;
	protected Transform m_Transform = null;
	protected SpriteRenderer m_spriteRenderer = null;
	protected ParticleSystem m_particleSystem = null;
	protected Light m_light = null;


	private float startTime = 0;
	private bool m_ShowMesh = true;

	void Awake()
	{
		m_Transform = transform;
		m_ForceShow = false;
		// A negative startTime means no shot has happened since the flash was stopped.
		startTime = -1;

		m_spriteRenderer = GetComponent<SpriteRenderer>();
		m_particleSystem = GetComponent<ParticleSystem> ();
		m_light = GetComponent<Light>();
	}

	void Start()
	{
        GameObject weaponCamera = null;

		// find the weapon camera
		PlayerPersistence p = PlayerPersistence.instance;
		if(p != null)
        {
			Transform pCamera = p.transform.Find("Camera");
			if(pCamera != null)
			{
				Transform pWeaponCamera = pCamera.Find("WeaponCamera");
				if(pWeaponCamera != null)
				{
					weaponCamera = pWeaponCamera.gameObject;
				}
			}
		}

		// if we found it, and it is the first person, make sure we get
		// rendered in the weapon camera
		if(weaponCamera != null && (weaponCamera.transform.parent == m_Transform.parent))
		{
			// Layer 31 is assigned only when the flash shares a parent with the player's weapon
			// camera.
			gameObject.layer = FL_Layer.Weapon;
		}

		// start with the flash forcefully not showing
        if (m_spriteRenderer != null)
		    m_spriteRenderer.enabled = false;
		if(m_light != null)
		    m_light.enabled = false;

		// if lights are not permitted, disable the light component
		if(!QualityUtils.LightsPermitted())
		{
			if(m_light != null)
				m_light.enabled = false;
			// Clearing m_light keeps Update and Show from ever turning it back on.
			m_light = null;
		}
	}

	void Update()
	{
		if(m_ForceShow)
		{
			Show();
		}
		else
		{
			// only render the component for the given duration after a Shoot had occurred
            if (m_spriteRenderer != null)
				m_spriteRenderer.enabled = m_ShowMesh && (startTime > 0) && (Time.time < startTime + spriteDuration);
			if(m_light != null)
			    m_light.enabled = (startTime > 0) && (Time.time < startTime + lightDuration);
		}
	}

	public void Show()
	{
		// allow rendering of component always
		if(m_spriteRenderer != null)
		    m_spriteRenderer.enabled = true;
		if(m_light != null)
		    m_light.enabled = true;
		if (m_particleSystem != null && !m_particleSystem.isPlaying)
			m_particleSystem.Play();
	}

	public void Hide()
	{
		// disallow rendering of component
        if (m_spriteRenderer != null)
		    m_spriteRenderer.enabled = false;
		if(m_light != null)
		    m_light.enabled = false;
		if (m_particleSystem != null && m_particleSystem.isPlaying)
			m_particleSystem.Stop ();
	}

	public void Shoot()
	{
		ShootInternal (true);
	}

	public void ShootLightOnly()
	{
		ShootInternal (false);
	}

	public void ShootInternal(bool showMesh)
	{
		// allow component rendering for the given duration
		startTime = Time.time;
		m_ShowMesh = showMesh;

		// rotate the flash randomly about the Z axis to give it variety
		m_Transform.Rotate(0.0f, 0.0f, Random.Range(0, 360));

		if (m_particleSystem != null)
			m_particleSystem.Play ();
	}

	public void Stop()
	{
		startTime = -1;
		Hide ();
	}

	public bool IsPlaying()
	{
		// Stays true after the flash durations end, until Stop is called.
		return startTime >= 0;
	}
}
