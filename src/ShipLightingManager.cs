/*
 * Drives the ship's room lighting through every AmbientLightVolume in the scene. Start gathers the
 * volumes, drops those linked from another volume, shuffles the rest and picks a mode: static, red
 * low power, super dark low light, or a normal mix of dark, flickering and lit rooms. Each mode
 * records rooms in the matching list and tells each volume to change. FlickerLight, repeated every
 * 0.1 s, toggles the flickering list. Only the super dark modes turn the player's light on, though
 * a campaign modifier can force it on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bundle of four materials handed to every volume through InitLightMeshMaterials.
/// </summary>
[System.Serializable]
public class ShipLightingLightMeshMaterials
{
    public Material On;
    public Material Dim;
    public Material Off;
    public Material Emergecy;
}

public class ShipLightingManager : MonoBehaviour {

    /// <summary>
    /// Claimed by the first manager to Awake; later ones leave it unchanged.
    /// </summary>
    public static ShipLightingManager instance = null;

    public bool isStatic = false;

    public List<AmbientLightVolume> lightVolumes;
    public List<AmbientLightVolume> allLightVolumes;
    /// <summary>
    /// Volumes named in some volume's LinkedLightVolumes; Start removes them from lightVolumes so
    /// the mode methods never set them directly.
    /// </summary>
    public List<AmbientLightVolume> thrallLightVolumes;
    public List<AmbientLightVolume> normalRooms;
    public List<AmbientLightVolume> darkRooms;
    public List<AmbientLightVolume> flickeringRooms;
    public List<AmbientLightVolume> redRooms;
    public List<AmbientLightVolume> superDarkRooms;
	public List<AmbientLightVolume> fullBrightRooms;
	public List<AmbientLightVolume> entryRooms;
    public ShipLightingLightMeshMaterials lightMeshMaterials;
    protected Light m_playerLight;

	/// <summary>
	/// Found lazily among the persistent player's children and cached; null while no player exists.
	/// </summary>
	protected Light playerLight { get {
        if (m_playerLight == null && PlayerPersistence.instance != null)
        {
            m_playerLight = PlayerPersistence.instance.GetComponentInChildren<Light>();
        }
        return m_playerLight;
    }}

    private int flickerCountdown = 0;
    public string flickerOnAudio;
    public string flickerOffAudio;

    /// <summary>
    /// Quota fractions used by SetNormalLighting; see the worked example there.
    /// </summary>
    private float darkRoomChance = 0.33f;
    private float flickeringRoomChance = 0.1f;

    public float maxFlickerAudioDistance = 5f;

    // Use this for initialization
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        flickerCountdown = 10;

        RenderSettings.ambientLight = new Color(0.25f, 0.25f, 0.25f);

        // First call after 2 s, then every 0.1 s; a flickerCountdown of 10 delays the first
        // flicker by nearly another second.
        InvokeRepeating("FlickerLight", 2, 0.1f);

        AmbientLightVolume[] lightVolumes = FindObjectsOfType(typeof(AmbientLightVolume)) as AmbientLightVolume[];
        allLightVolumes = new List<AmbientLightVolume>(lightVolumes);
        this.lightVolumes = new List<AmbientLightVolume>(lightVolumes);

        thrallLightVolumes = new List<AmbientLightVolume>();

        foreach (AmbientLightVolume volume in this.allLightVolumes)
        {
            foreach (AmbientLightVolume thrallvolume in volume.LinkedLightVolumes)
            {
                thrallLightVolumes.Add(thrallvolume);
            }
        }
        foreach (AmbientLightVolume volume in thrallLightVolumes)
        {
            this.lightVolumes.Remove(volume);
        }

        // Shuffling makes the quota picks in SetNormalLighting fall on different rooms each load.
        ListExtensions.Shuffle(this.lightVolumes);

        if (this.isStatic)
		{
			SetStaticLighting();
		}
        else if (PowerTerminal.powerState == PowerTerminal.PowerState.LOW)
        {
            SetLowPowerLighting();
        }
        else if (Campaign.currentLocationHasTrait(ShipTrait.Tag.LOW_LIGHT))
        {
            SetDarkLighting();
        }
        else
        {
            SetNormalLighting();
        }
    }

    void OnDisable()
    {
        disablePlayerLight();
    }

    /// <summary>
    /// With init true, every volume's materials are set up and the room lists are kept; with false,
    /// only the lists are cleared.
    /// </summary>
    void InitMaterials(bool init = true)
    {
        if (init)
        {
            foreach (AmbientLightVolume volume in allLightVolumes)
            {
                volume.InitLightMeshMaterials(this.lightMeshMaterials);
            }
        }
        else
        {
            ClearRoomLists();
        }
    }

    public void SetNormalLighting(bool init = true)
    {
        // SetNormalLighting, SetLowPowerLighting and SetDarkLighting all return at once on static
        // ships.
        if (isStatic) return;
        InitMaterials(init);

        GameObject exitButton = GameObject.FindWithTag("Exit Button");

        foreach (AmbientLightVolume volume in this.lightVolumes)
        {
            if (volume.isEntry && exitButton)
            {
                float exitDistance = (Vector3.Distance(exitButton.transform.position, volume.transform.position));
                if(exitDistance < 6f)
                {
                    // Entry volumes within 6 units of the Exit Button stay lit; other entries go
                    // dark.
                    normalRooms.Add(volume);
                    volume.MakeRoomNormal();
                    continue;
                }
                darkRooms.Add(volume);
                volume.MakeRoomDark();
                continue;
            }

            if (volume.isCrawlspace)
            {
                darkRooms.Add(volume);
                volume.MakeRoomDark();
                continue;
            }

            // Example with 20 volumes: rooms go dark until 7 are dark (round 6.6), then 2 flicker
            // (round 2.0), and the rest stay lit. Entry and crawlspace rooms added above count
            // toward the dark quota.
            if (darkRooms.Count < Mathf.Round(this.lightVolumes.Count * this.darkRoomChance))
            {
                darkRooms.Add(volume);
                volume.MakeRoomDark();
                continue;
            }

            if (flickeringRooms.Count < Mathf.Round(this.lightVolumes.Count * this.flickeringRoomChance))
            {
                flickeringRooms.Add(volume);
                // Flickering rooms start dark; FlickerLight switches them later.
                volume.MakeRoomDark();
                continue;
            }

            normalRooms.Add(volume);
            volume.MakeRoomNormal();
        }

        disablePlayerLight();
    }

    /// <summary>
    /// Applies whatever the room lists already hold: flickering rooms are left to FlickerLight and
    /// the rest become normal. isStatic also makes ClearRoomLists return early, so the lists
    /// survive.
    /// </summary>
    public void SetStaticLighting(bool init = true)
	{
		InitMaterials(init);

		foreach (AmbientLightVolume volume in this.lightVolumes)
		{
			if (darkRooms.Contains(volume))
			{
				volume.MakeRoomDark();
				continue;
			}

            if (flickeringRooms.Contains(volume))
            {
                continue;
            }
            

            if (redRooms.Contains(volume))
            {
                volume.MakeRoomRed();
                continue;
            }

			if (superDarkRooms.Contains(volume))
			{
				volume.MakeRoomSuperDark();
				continue;
			}
			
			normalRooms.Add(volume);
			volume.MakeRoomNormal();
		}

		disablePlayerLight();
	}

    public void SetLowPowerLighting(bool init = true)
    {
        if (isStatic) return;
        InitMaterials(init);

        foreach (AmbientLightVolume volume in this.lightVolumes)
        {
            redRooms.Add(volume);
            volume.MakeRoomRed();
        }

        disablePlayerLight();
    }

    public void SetDarkLighting(bool init = true)
    {
        if (isStatic) return;
        InitMaterials(init);

        foreach (AmbientLightVolume volume in this.lightVolumes)
        {
            superDarkRooms.Add(volume);
            volume.MakeRoomSuperDark();
        }

        enablePlayerLight();
    }


    /// <summary>
    /// Trace: counting down from 50, 49 ticks pass quietly, then the ticks at 0 through -26
    /// flicker. At -26 the counter resets to 50, giving about 2.7 s of flicker every 7.6 s.
    /// </summary>
    void FlickerLight()
    {
        flickerCountdown--;

        if (flickerCountdown > 0)
        {
            return;
        }

        if (flickerCountdown < -25)
        {
            flickerCountdown = 50;
        }

        foreach(AmbientLightVolume room in this.flickeringRooms)
        {
            // On each tick, each flickering room is lit with a 20% chance and dark otherwise.
            if (UnityEngine.Random.value < 0.2)
            {
                room.MakeRoomNormal(true);
            }
            else
            {
                room.MakeRoomDark(true);
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
		
	}

    void ClearRoomLists()
    {
        if (isStatic) return;
        this.normalRooms.Clear();
        this.darkRooms.Clear();
        this.flickeringRooms.Clear();
        this.redRooms.Clear();
        this.superDarkRooms.Clear();
        this.fullBrightRooms.Clear();
    }

    public void MakeShipSuperDark()
    {
        ClearRoomLists();
        foreach (AmbientLightVolume volume in this.lightVolumes)
        {
            superDarkRooms.Add(volume);
            volume.MakeRoomSuperDark();
        }
        enablePlayerLight();
    }
	
	public void MakeShipFullBright()
	{
		ClearRoomLists();
		foreach (AmbientLightVolume volume in this.lightVolumes)
		{
			superDarkRooms.Add(volume);
			volume.MakeRoomFullBright();
		}
		disablePlayerLight();
	}

    public void MakeShipDark()
    {
        ClearRoomLists();
        foreach (AmbientLightVolume volume in this.lightVolumes)
        {
            darkRooms.Add(volume);
            volume.MakeRoomDark();
        }
        disablePlayerLight();
    }

    public void MakeShipNormal()
    {
        ClearRoomLists();
        foreach (AmbientLightVolume volume in this.lightVolumes)
        {
            normalRooms.Add(volume);
            volume.MakeRoomNormal();
        }
        disablePlayerLight();
    }

    /// <summary>
    /// Rooms start lit and join flickeringRooms, so FlickerLight begins toggling them on its next
    /// active tick.
    /// </summary>
    public void MakeShipFlicker()
    {
        ClearRoomLists();
        foreach (AmbientLightVolume volume in this.lightVolumes)
        {
            flickeringRooms.Add(volume);
            volume.MakeRoomNormal();
        }
        disablePlayerLight();
    }

    public void MakeShipRed()
    {
        ClearRoomLists();
        foreach (AmbientLightVolume volume in this.lightVolumes)
        {
            redRooms.Add(volume);
            volume.MakeRoomRed();
        }
        disablePlayerLight();
    }

	void enablePlayerLight()
	{
		if (playerLight != null)
		{
			// Intensity is reread from the campaign modifier on each enable.
			playerLight.intensity = CampaignMode.getModifier(CampaignMode.Modifier.Key.PLAYER_LIGHT_INTENSITY).value;
			playerLight.enabled = true;
		}
	}

	void disablePlayerLight()
	{
		// The force-on modifier turns every disable request into an enable.
		if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.PLAYER_LIGHT_FORCE_ON)) {
			enablePlayerLight();
			return;
		}

		if (playerLight != null)
		{
			playerLight.enabled = false;
		}
    }

  }
