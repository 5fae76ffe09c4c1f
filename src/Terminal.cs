/*
 * Terminal is a base for interactive terminals. Each enabled instance is kept in a shared static
 * list. On Start it caches the child light, map icon, hack panels and audio. It resyncs them with
 * usability through refresh after use, spawn, hack success and power changes. Subclasses override
 * isUsable, isCurrentlyUsable and the UI text getters. TerminalButton, a child interactable, asks
 * the parent ITerminal for those answers to build its prompt and crosshair, forwards presses to
 * use, and swaps its own material each frame by usability and power state.
 */
using UnityEngine;
using static FL_Events;
using System.Collections.Generic;
using I2.Loc;
using Rewired;

public class Terminal : MonoBehaviour, ISpawnHandler, ITerminal, IHackTarget {

	public string useAudioEvent;
	protected WiseAudioPropagator wiseAudio;

	/// <summary>
	/// Shared by every Terminal subclass and created lazily by the all property.
	/// </summary>
	private static List<Terminal> _all;
	
	private Light terminalLight;
	private TORVATRA.DMMapIcon mapIcon;

	
	protected HackPanel[] hackPanels;

	[HideInInspector]
	public bool started = false;

	public static List<Terminal> all {
		get {
			if( _all == null ) {
				_all = new List<Terminal>();
			}
			return _all;
		}
	}
	
	/// <summary>
	/// Enabled terminals join the shared list and disabled ones leave it, so membership follows the
	/// enabled state.
	/// </summary>
	protected virtual void OnEnable(){
		all.Add(this);
	}
	
	protected virtual void OnDisable(){
		all.Remove(this);
	}

	public virtual void Start () {

		// Subclasses may run Start before Unity does; the flag makes later calls return early so
		// panels are not reset twice and refresh does not repeat.
		if( started ) {
			return;
		}
	
		terminalLight = GetComponentInChildren<Light>();
		mapIcon = GetComponentInChildren<TORVATRA.DMMapIcon>();
		hackPanels = GetComponentsInChildren<HackPanel>();

		if( hackPanels.Length>0 ) {
			foreach( HackPanel panel in hackPanels ) {
				// Every panel starts at hack level zero.
				panel.setHackLevel(0);
			}

		}
		wiseAudio = GetComponentInChildren<WiseAudioPropagator>();


		// Light, icon and ambient audio take their first state from isUsable here, which can run
		// before a subclass finishes its own Start.
		refresh();
		started = true;
	}


	/// <summary>
	/// The base terminal is never usable by a player; subclasses override this.
	/// </summary>
	public virtual bool isCurrentlyUsable(FL_FPPlayerEventHandler player, int buttonID = 0 ) {
		return false;
	}

	/// return true if terminal can be used
	public virtual bool isUsable(int buttonID = 0)
	{
		// Usable unless the global power state is LOW.
		return ( PowerTerminal.powerState != PowerTerminal.PowerState.LOW );
	}

	/// Returns whether or not the terminal is in a hackable state.
	public virtual bool isHackable()
	{
		if (hackPanels.Length > 0)
		{
			// Only the first panel decides hackability; with no panels the terminal is not
			// hackable.
			return hackPanels[0].canHack();
		}
		return false;
	}

	/// use the terminal
	public virtual void use ( FL_FPPlayerEventHandler player, int buttonID = 0 ) {
		if (Analytics.enabled)
		{
			// The analytics type is the object name minus the instantiation suffix. For example,
			// "Foo(Clone)" becomes "Foo" by cutting the last 7 characters, while an index of 0 or
			// -1 leaves the name as is.
			string typeString = gameObject.name;
			int typeStringCloneCharacterIndex = typeString.IndexOf("(Clone)");
			if (typeStringCloneCharacterIndex > 0)
			{
				// Strip off "(Clone)" characters.
				const int cloneTextLength = 7; // "(Clone)".Length
				typeString = typeString.Substring(0, typeString.Length - cloneTextLength);
			}
			// The turn is reported as "0" when there is no campaign.
			string campaignTurnString = Campaign.instance != null ? Campaign.instance.turn.ToString() : "0";
			Analytics.postEvent("terminal_use", new string[] {"type", "campaign_turn" }, new string[] {typeString, campaignTurnString });
		}
	
		// Sent to this object and all its children; a receiver is not required.
		BroadcastMessage("OnStateChange", new FL_Animator.AnimStateMessage(AnimState.Use, gameObject, buttonID), SendMessageOptions.DontRequireReceiver );

		if (wiseAudio != null && useAudioEvent != string.Empty) {
			wiseAudio.Play(useAudioEvent);
		}
	
		// Using the terminal may change usability, for example by consuming a charge, so light,
		// icon and audio are recomputed.
		refresh();
	}
	
	/// <summary>
	/// Ambient audio stops whenever the terminal is unusable, but starts only when startAudio is
	/// true.
	/// </summary>
	protected virtual void refresh (bool startAudio = true) {
		refreshLight();
		refreshMapIcon();
		
		AmbientAudio ambientAudio = GetComponentInChildren<AmbientAudio>();
		if( isUsable() ) {
			if( startAudio ) {
				ambientAudio.StartAudio();
			}
		}
		else {
			ambientAudio.StopAudio();
		}
	}

	protected void refreshLight() {
		if( terminalLight!=null ) {
			terminalLight.enabled = isUsable();
		}
	}
	
	protected void refreshMapIcon() {
		if( mapIcon != null ) {
			// The icon stays enabled while the terminal is either usable or hackable.
			mapIcon.disabled = !( isUsable()||isHackable() );
		}
	}
	

	public virtual void onSpawn(SpawnEventData data) {
	    // On spawn, ambient audio is only stopped if the terminal is unusable, never started.
	    refresh( false );
	}

	/// return text for the Use option, for UI use
	public virtual string getUseText(int buttonID = 0) {
		return string.Empty;
	}
	
	/// return text for the followup info (eg. uses remaining), for UI use
	public virtual string getFollowupText(int buttonID = 0) {
		return string.Empty;
	}
	

	/// return text for the cant Use explanation, for UI use
	public virtual string getUseFailText(FL_FPPlayerEventHandler player, int buttonID = 0) {
		return string.Empty;
	}

    public virtual void onHackSuccess(HackEventData data)
    {
        // All panels take the new hack level so they stay in step.
        if( hackPanels.Length>0 ) {
			foreach( HackPanel panel in hackPanels ) {
				panel.setHackLevel( data.newHackLevel );
			}
		}
		
        refresh();
    }

    public virtual void onHackFail(HackEventData data) { }
    public virtual void canHack(HackEventData data)
    {
        // By default any hack is permitted; subclasses can refuse it.
        data.canHack = true;
    }

    /// <summary>
    /// The power change goes to every panel, then visuals and audio refresh against the new power
    /// state.
    /// </summary>
    public void restorePower()
    {
        foreach (HackPanel panel in hackPanels)
        {
            panel.restorePower();
        }

        refresh();

    }

    public void losePower()
    {
        foreach (HackPanel panel in hackPanels)
        {
            panel.losePower();
        }
        
        refresh();
    }

	public virtual int getUseCost(int buttonID) {
		return 0;
	}

}

/// <summary>
/// One pressable button of a terminal; buttonID tells the terminal which action is meant.
/// </summary>
public class TerminalButton : FL_Interactable
{
	[HideInInspector]
	public AudioSource audioSource;

	public int buttonID = 0;
	
	public Material defaultMaterial;
	public Material disabedMaterial;
	public Material unpoweredMaterial;
	public Material selectedMaterial;
	private MeshRenderer meshRenderer;
    private Material currentMaterial;

    public string buttonAudioEvent;
    public string buttonFailAudioEvent = "Play_Door_Cant_Open";

    /// <summary>
    /// Found among the parents at Start; every query below relies on it being set.
    /// </summary>
    public ITerminal terminal;

    /// <summary>
    /// There are three outcomes. A usable button gives the terminal's use text, with the cost
    /// crosshair when the cost is above zero. Under LOW power it gives the no-power message.
    /// Otherwise it gives the terminal's failure text.
    /// </summary>
    public override InteractInfo getInteractInfo(FL_FPPlayerEventHandler player) {
        if (terminal.isCurrentlyUsable(player, buttonID))
        {

            return new InteractInfo(gameObject, terminal.getUseText(buttonID), terminal.getFollowupText(buttonID), InteractInfo.INTERACT_TYPE.NORMAL, terminal.getUseCost(buttonID) > 0 ? FL_Crosshair.MODE.USE_COST : FL_Crosshair.MODE.USE, terminal.getUseCost(buttonID));
        }
        else
        {
            if (PowerTerminal.powerState == PowerTerminal.PowerState.LOW)
            {
                return new InteractInfo(gameObject, ScriptLocalization.Get("Interact/NoPower"), null, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NONE);
            }
            else
            {
                return new InteractInfo(gameObject, terminal.getUseFailText(player, buttonID), terminal.getFollowupText(buttonID), InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NO_USE, terminal.getUseCost(buttonID));
            }
        }
    }

	protected override void Start () {
        base.Start();

		// GetComponentInParent also searches this object itself.
		terminal = GetComponentInParent<ITerminal>();

		if( audioSource == null ) {
			// Reuses an existing AudioSource or adds one; spatialBlend 1 makes it fully 3D.
			audioSource = GetComponent<AudioSource>()==null?gameObject.AddComponent<AudioSource>():GetComponent<AudioSource>();
			audioSource.spatialBlend = 1;
		}
		meshRenderer = GetComponent<MeshRenderer>();
        // Null ensures the first refreshMaterial call assigns a material.
        currentMaterial = null;
	}

	public override void Update() {
        refreshMaterial();
		base.Update();
	}

    protected void tryPlaySound(string audioEvent)
    {
        if (audioEvent != string.Empty)
        {
            AkSoundEngine.PostEvent(audioEvent, gameObject);
        }
    }

	/// <summary>
	/// An unusable button picks the unpowered material under LOW power and the disabled one
	/// otherwise. A usable button picks the selected material when selected and assigned, else the
	/// default. The renderer is written only when the choice changes.
	/// </summary>
	private void refreshMaterial() {
		if( meshRenderer != null ) {
			Material desiredMaterial = defaultMaterial;
			if( terminal.isUsable(buttonID)==false ) {
                if (PowerTerminal.powerState == PowerTerminal.PowerState.LOW)
                {
                    desiredMaterial = unpoweredMaterial;
                }
                else 
                {
                    desiredMaterial = disabedMaterial;
                }
				
			}
			else {
				if( selected && selectedMaterial!=null ) {
					desiredMaterial = selectedMaterial;
				}
			}

			if( currentMaterial!=desiredMaterial ) {
                currentMaterial = desiredMaterial;
				meshRenderer.material = currentMaterial;
			}
		}
	}


	/// <summary>
	/// Non-FL players get false. Otherwise the press is consumed and true is returned whether or
	/// not the terminal could be used, with the fail sound on refusal.
	/// </summary>
	public override bool TryInteract( vp_PlayerEventHandler player ) {

        FL_FPPlayerEventHandler ply = player as FL_FPPlayerEventHandler;
        if (ply == null)
        {
            return false;
        }

		if( terminal.isCurrentlyUsable(ply, buttonID)==true ) {
            tryPlaySound(buttonAudioEvent);
            terminal.use( ply, buttonID );
		}
		else {
            tryPlaySound(buttonFailAudioEvent);
		}

		return true;        
	}

	/// <summary>
	/// Interaction is refused exactly while the disabled material is the one last applied by
	/// refreshMaterial.
	/// </summary>
	public override bool canInteract() {
		return currentMaterial!=disabedMaterial;
	}
}
