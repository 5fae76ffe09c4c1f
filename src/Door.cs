/// <summary>
/// Keeps one door in an open, closed or locked state and mirrors each change into its moving parts,
/// the pathfinding graph tags around them, the audio portal, the map shape layer and the hack
/// panels. Start picks the initial state once, by chance or by location traits, and collects the
/// child parts. Triggers from DoorOpener objects, hacks and power changes then all go through
/// requestOpenState or setIsLocked. Every enabled door is listed in the static all list.
/// </summary>
public class Door : UnityEngine.MonoBehaviour, FL_Events.IHackTarget, UnityEngine.EventSystems.IEventSystemHandler
{
	public enum State
	{
		OPEN,
		CLOSED,
		LOCKED
	}

	public class Mover
	{
		public FL_Mover mover;

		public UnityEngine.Bounds bounds;

		public Mover(FL_Mover mover)
		{
			this.mover = mover;
		}

		/// <summary>
		/// Retags the graph under this mover; the bounds grow by two AI radii in x and z, one
		/// radius per side, so nodes within an agent radius of the door also take the tag.
		/// </summary>
		public void updateTag(Door.State state, AIData.GraphTags? tag = null, bool secure = false)
		{
			Pathfinding.GraphUpdateObject graphUpdateObject = new Pathfinding.GraphUpdateObject(this.bounds);
			graphUpdateObject.bounds.Expand(new UnityEngine.Vector3(2f * AIData.DEFAULT_AI_RADIUS, 0f, 2f * AIData.DEFAULT_AI_RADIUS));
			graphUpdateObject.modifyTag = true;
			if (!tag.HasValue)
			{
				switch (state)
				{
				case Door.State.OPEN:
					graphUpdateObject.setTag = (int)AIData.GraphTags.OpenDoor;
					break;
				case Door.State.CLOSED:
					graphUpdateObject.setTag = (int)AIData.GraphTags.ClosedDoor;
					break;
				case Door.State.LOCKED:
					// A given tag overrides the state; secure only matters for the locked tag.
					graphUpdateObject.setTag = (int)((!secure) ? AIData.GraphTags.LockedDoor : AIData.GraphTags.SecureLockedDoor);
					break;
				}
			}
			else
			{
				graphUpdateObject.setTag = (int)tag.Value;
			}
			// Only tags change; walkability is not recomputed from physics.
			graphUpdateObject.updatePhysics = false;
			AstarPath.active.UpdateGraphs(graphUpdateObject);
		}
	}

	public bool secure;

	[UnityEngine.RangeAttribute(0f, 1f)]
	public float startOpen = 0.5f;

	[UnityEngine.RangeAttribute(0f, 1f)]
	public float startLocked = 0.25f;

	public TORVATRA.DMMapShape mapShape;

	public int openLayer;

	public int closedLayer;

	private Door.State m_state;

	/// <summary>
	/// Lazily created by all; doors join in OnEnable and leave in OnDisable.
	/// </summary>
	private static System.Collections.Generic.List<Door> _all;

	private System.Collections.Generic.List<Door.Mover> movers;

	private Portal portal;

	private DoorPanel[] doorPanels;

	private HackPanel[] hackPanels;

	protected Door.CanHackResult canHackResult = Door.CanHackResult.UNSURE;

	private bool tagsInitialized;

	/// <summary>
	/// Holds the openers currently inside the trigger; the door closes only when this set is empty.
	/// </summary>
	private System.Collections.Generic.HashSet<DoorOpener> doorOpeners = new System.Collections.Generic.HashSet<DoorOpener>();

	private bool started;

	/// <summary>
	/// Shared by all doors, so pending graph updates are flushed once per tile handler update
	/// rather than once per door.
	/// </summary>
	public static float lastTileHandlerHelperUpdateTime = -1f;

	protected enum CanHackResult
	{
		YES,
		NO,
		UNSURE
	}

	public static System.Collections.Generic.List<Door> all
	{
		get
		{
			if (Door._all == null)
			{
				Door._all = new System.Collections.Generic.List<Door>();
			}
			return Door._all;
		}
	}

	public Door.State state
	{
		get
		{
			return this.m_state;
		}
	}

	private void OnEnable()
	{
		Door.all.Add(this);
		// Clearing the flag lets Start run again after re-enabling, which rolls a new initial
		// state.
		this.started = false;
	}

	private void OnDisable()
	{
		Door.all.Remove(this);
	}

	public void Start()
	{
		if (this.started)
		{
			return;
		}
		this.started = true;
		if (this.startOpen >= 1f)
		{
			this.m_state = Door.State.OPEN;
		}
		else if (this.startOpen <= 0f)
		{
			this.m_state = Door.State.CLOSED;
		}
		else
		{
			this.m_state = ((this.startOpen > UnityEngine.Random.value) ? Door.State.OPEN : Door.State.CLOSED);
		}
		// NO_DOOR_LOCK blocks the random lock, but LOCKDOWN locks the door even on such a
		// location.
		if (((this.startLocked >= 1f || this.startLocked > UnityEngine.Random.value) && !Campaign.currentLocationHasTrait(ShipTrait.Tag.NO_DOOR_LOCK)) || Campaign.currentLocationHasTrait(ShipTrait.Tag.LOCKDOWN))
		{
			this.m_state = Door.State.LOCKED;
		}
		this.movers = new System.Collections.Generic.List<Door.Mover>();
		FL_Mover[] childMovers = base.GetComponentsInChildren<FL_Mover>();
		for (int i = 0; i < childMovers.Length; i++)
		{
			UnityEngine.GameObject moverObject = childMovers[i].gameObject;
			this.movers.Add(new Door.Mover(childMovers[i]));
			// Movers are snapped rather than moved, so the door begins in place: 1 is the open end
			// and 0 the closed one.
			this.movers[i].mover.snapTo((this.m_state != Door.State.OPEN) ? 0 : 1);
			if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.DOOR_SPEED_OVERRIDE))
			{
				this.movers[i].mover.MoveSpeed = CampaignMode.getModifier(CampaignMode.Modifier.Key.DOOR_SPEED_OVERRIDE).value;
			}
			UnityEngine.Collider[] colliders = moverObject.GetComponents<UnityEngine.Collider>();
			// The first collider sets the bounds and the rest are merged in; a mover with no
			// colliders keeps default bounds.
			bool first = true;
			for (int j = 0; j < colliders.Length; j++)
			{
				UnityEngine.Collider collider = colliders[j];
				if (first)
				{
					this.movers[i].bounds = new UnityEngine.Bounds(collider.bounds.center, collider.bounds.size);
					first = false;
				}
				else
				{
					this.movers[i].bounds.Encapsulate(collider.bounds);
				}
			}
		}
		this.portal = base.GetComponentInChildren<Portal>();
		if (this.portal != null)
		{
			this.portal.propagatesAudio = (this.m_state == Door.State.OPEN);
			this.portal.locked = (this.m_state == Door.State.LOCKED);
		}
		this.doorPanels = base.GetComponentsInChildren<DoorPanel>();
		this.hackPanels = base.GetComponentsInChildren<HackPanel>();
		if (this.hackPanels.Length > 0)
		{
			HackPanel[] panels = this.hackPanels;
			for (int k = 0; k < panels.Length; k++)
			{
				HackPanel hackPanel = panels[k];
				hackPanel.setHackLevel((!this.getIsLocked()) ? 1 : 0, 0f);
			}
		}
	}

	private void OnTriggerStay(UnityEngine.Collider collider)
	{
		// A secure locked door ignores openers entirely, so even one that unlocks doors cannot
		// open it.
		if (this.secure && this.getIsLocked())
		{
			return;
		}
		DoorOpener opener = collider.gameObject.GetComponent<DoorOpener>();
		if (opener != null && opener.opensDoors && opener.enabled)
		{
			// Stay fires every physics step, so while the opener remains inside it is re-added and
			// the open request is repeated; requestOpenState changes nothing once the door is
			// open.
			this.doorOpeners.Add(opener);
			this.requestOpenState(true, opener.unlocksDoors, null);
		}
	}

	private void OnTriggerExit(UnityEngine.Collider collider)
	{
		if (this.secure && this.getIsLocked())
		{
			return;
		}
		DoorOpener opener = collider.gameObject.GetComponent<DoorOpener>();
		if (opener != null && opener.enabled)
		{
			if (opener.opensDoors)
			{
				this.doorOpeners.Remove(opener);
			}
			if (this.doorOpeners.Count > 0)
			{
				// Prunes openers destroyed while inside, which Unity reports as null and which
				// would otherwise hold the door open.
				this.doorOpeners.RemoveWhere((DoorOpener x) => x == null);
			}
			// Doors stay as they are while power is low, and openers that do not close doors leave
			// them open.
			if (this.doorOpeners.Count == 0 && opener.closesDoors() && opener.enabled && PowerTerminal.powerState != PowerTerminal.PowerState.LOW)
			{
				this.requestOpenState(false, opener.unlocksDoors, null);
			}
		}
	}

	private void Update()
	{
		// Tags are written once, after the tile handler has reported an update (a lastUpdateTime
		// of zero or more).
		if (!this.tagsInitialized && Pathfinding.TileHandlerHelper.instance.lastUpdateTime >= 0f)
		{
			if (Door.lastTileHandlerHelperUpdateTime < Pathfinding.TileHandlerHelper.instance.lastUpdateTime)
			{
				AstarPath.active.FlushGraphUpdates();
				Door.lastTileHandlerHelperUpdateTime = Pathfinding.TileHandlerHelper.instance.lastUpdateTime;
			}
			for (int i = 0; i < this.movers.Count; i++)
			{
				this.movers[i].updateTag(this.m_state, null, this.secure);
			}
			this.tagsInitialized = true;
		}
	}

	public bool requestToggle()
	{
		return this.requestOpenState(this.m_state != Door.State.OPEN, false, null);
	}

	public bool requestOpenState(bool openRequested, bool canUnlock = false, AIData.GraphTags? tag = null)
	{
		// A caller allowed to unlock turns a locked door into a closed one first, so the request
		// below can then open it.
		if (this.m_state == Door.State.LOCKED && canUnlock)
		{
			this.m_state = Door.State.CLOSED;
			this.portal.locked = false;
			if (this.hackPanels.Length > 0)
			{
				HackPanel[] panels = this.hackPanels;
				for (int i = 0; i < panels.Length; i++)
				{
					HackPanel hackPanel = panels[i];
					hackPanel.setHackLevel(1, 0f);
				}
			}
		}
		if (this.m_state == Door.State.LOCKED)
		{
			return false;
		}
		// Nothing is redone when the door is already in the requested state, yet the call still
		// returns true; false means only that the door stayed locked.
		if (openRequested != (this.m_state == Door.State.OPEN))
		{
			this.m_state = ((!openRequested) ? Door.State.CLOSED : Door.State.OPEN);
			if (this.portal != null)
			{
				this.portal.propagatesAudio = (this.m_state == Door.State.OPEN);
			}
			foreach (Door.Mover doorMover in this.movers)
			{
				doorMover.mover.GoTo((this.m_state != Door.State.OPEN) ? 0 : 1);
				doorMover.updateTag(this.m_state, tag, this.secure);
			}
			if (this.mapShape != null)
			{
				if (this.m_state == Door.State.OPEN)
				{
					this.mapShape.layer = this.openLayer;
				}
				else
				{
					this.mapShape.layer = this.closedLayer;
				}
				// Any state change regenerates the whole map.
				TORVATRA.DMMap.instance.Generate();
			}
		}
		return true;
	}

	public bool getIsLocked()
	{
		return this.m_state == Door.State.LOCKED;
	}

	public void setIsLocked(bool locked)
	{
		// Such locations refuse locking but still allow unlocking.
		if (Campaign.currentLocationHasTrait(ShipTrait.Tag.NO_DOOR_LOCK) && locked)
		{
			return;
		}
		// Locking forces OPEN first so requestOpenState sees a change and closes the door with the
		// locked tag, then sets LOCKED. Unlocking likewise sets CLOSED so that the door then
		// opens.
		if (locked)
		{
			this.m_state = Door.State.OPEN;
			this.requestOpenState(false, false, new AIData.GraphTags?((!this.secure) ? AIData.GraphTags.LockedDoor : AIData.GraphTags.SecureLockedDoor));
			this.m_state = Door.State.LOCKED;
			this.portal.locked = true;
		}
		else
		{
			this.m_state = Door.State.CLOSED;
			this.requestOpenState(true, false, null);
			this.portal.locked = false;
		}
		if (this.hackPanels.Length > 0)
		{
			HackPanel[] panels = this.hackPanels;
			for (int i = 0; i < panels.Length; i++)
			{
				HackPanel hackPanel = panels[i];
				hackPanel.setHackLevel((!locked) ? 1 : 0, 0f);
			}
		}
	}

	public void onHackFail(HackEventData data)
	{
	}

	public void onHackSuccess(HackEventData data)
	{
		// Hack level 1 unlocks and 0 locks; other levels change nothing.
		if (data.newHackLevel == 1)
		{
			this.setIsLocked(false);
		}
		else if (data.newHackLevel == 0)
		{
			this.setIsLocked(true);
		}
	}

	public void canHack(HackEventData data)
	{
		// The trait check runs once and its answer is cached.
		if (this.canHackResult == Door.CanHackResult.UNSURE)
		{
			this.canHackResult = ((!Campaign.currentLocationHasTrait(ShipTrait.Tag.NO_DOOR_LOCK)) ? Door.CanHackResult.YES : Door.CanHackResult.NO);
		}
		data.canHack = (this.canHackResult == Door.CanHackResult.YES && !this.isBusy());
	}

	public void restorePower()
	{
		// Restoring power closes the door without unlocking it, whereas losePower opens every
		// door, locked ones too.
		this.requestOpenState(false, false, null);
		DoorPanel[] panels = this.doorPanels;
		for (int i = 0; i < panels.Length; i++)
		{
			DoorPanel doorPanel = panels[i];
			doorPanel.restorePower();
		}
		HackPanel[] hacks = this.hackPanels;
		for (int j = 0; j < hacks.Length; j++)
		{
			HackPanel hackPanel = hacks[j];
			hackPanel.restorePower();
		}
	}

	public void losePower()
	{
		this.requestOpenState(true, true, null);
		DoorPanel[] panels = this.doorPanels;
		for (int i = 0; i < panels.Length; i++)
		{
			DoorPanel doorPanel = panels[i];
			doorPanel.losePower();
		}
		HackPanel[] hacks = this.hackPanels;
		for (int j = 0; j < hacks.Length; j++)
		{
			HackPanel hackPanel = hacks[j];
			hackPanel.losePower();
		}
	}

	public bool isBusy()
	{
		if (!this.started)
		{
			// Runs Start early if needed, so that doorPanels is filled before it is read.
			this.Start();
		}
		DoorPanel[] panels = this.doorPanels;
		for (int i = 0; i < panels.Length; i++)
		{
			DoorPanel doorPanel = panels[i];
			if (doorPanel.isBusy())
			{
				return true;
			}
		}
		return false;
	}
}
