/*
 * Holds loot in a vp_Inventory and moves it to the player when the container is opened. The
 * contents and the locked flag come from level state in init. State is OPEN, CLOSED or LOCKED: a
 * LOCKED container cannot be opened until a hack reaching level 1 moves it to CLOSED, and low
 * power blocks opening entirely. give logs each item, queues staggered grab sounds and reports the
 * pickup to the mission, and Update plays the queued sounds as their delays run out. Every enabled
 * container is kept in a shared static list.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

[RequireComponent(typeof(vp_Inventory))]
public class Container : MonoBehaviour, FL_Events.IHackTarget
{
    public enum Type { NORMAL, TREASURE_BOT }
    public Type type = Type.NORMAL;

    public enum State { OPEN, CLOSED, LOCKED }
    public const float START_LOCKED_IF_RARE = 1.0f;
    public const float START_LOCKED_IF_COMMON = 0.0f;
    public State state = State.OPEN;

    public bool excludeFromModuleState = false;

    /// <summary>
    /// Filled in init; onHackSuccess reads it without a null check, so init must run first.
    /// </summary>
    HackPanel[] hackPanels;
    vp_Inventory inventory;
    /// <summary>
    /// Banks filled from cache items; their log entries pass true as the final LogInfo flag.
    /// </summary>
    List<vp_UnitBankInstance> cachedUnitBanks = new List<vp_UnitBankInstance>();

    TORVATRA.DMMapIcon icon;
    /// <summary>
    /// Created on first access. Containers join it in OnEnable and leave it in OnDisable.
    /// </summary>
    private static List<Container> _all = null;

    public float pickupNotificationDelay = 0.25f;

    [Header("Audio")]
    public string openContainer = "Play_Container_Open_Default";
    public string triedToOpenLockedContainer = "Play_Container_Open_Fail_Locked_Default";

    public float grabDelay = 0.125f;
    public float grabInterval = 0.1f;

    List<GrabAudioEvent> delayedGrabSounds = new List<GrabAudioEvent>();

    /// <summary>
    /// A grab sound and its remaining delay in seconds, counted down in Update.
    /// </summary>
    public class GrabAudioEvent
    {
        public string audio;
        public float delay;

        public GrabAudioEvent(string audio, float delay)
        {
            this.audio = audio;
            this.delay = delay;
        }
    }

    public static List<Container> all
    {
        get
        {
            if (_all == null)
                _all = new List<Container>();
            return _all;
        }
    }

    void Awake()
    {
        ensureInventoryFound();
        icon = GetComponent<TORVATRA.DMMapIcon>();
    }

    protected virtual void OnEnable()
    {
        all.Add(this);
    }

    protected virtual void OnDisable()
    {
        all.Remove(this);
    }

    void ensureInventoryFound()
    {
        if (inventory == null)
            inventory = GetComponent<vp_Inventory>();
    }
    
    public void init(LevelInstance.ContainerState containerState)
    {
        ensureInventoryFound();
        // When excludeFromModuleState is set, or there is no saved state, no items are added.
        if(!excludeFromModuleState && containerState != null)
        {
            foreach(LevelInstance.ContainerItem item in containerState.contents)
            {
                inventory.TryGiveUnits(LevelSummaryCollection.getDrop(item.unitType), item.count);

                if(item.isCache)
                {
                    vp_UnitBankInstance bank = inventory.GetInternalUnitBank(LevelSummaryCollection.getDrop(item.unitType));
                    if (!cachedUnitBanks.Contains(bank))
                        cachedUnitBanks.Add(bank);
                }
            }
        }
        // An empty container is always set to OPEN. A non-empty container with no saved state
        // keeps its serialized state.
        if (inventory.InternalUnitBanks.Count < 1)
            setState(State.OPEN);
        else if (containerState != null)
        {
            if (containerState.locked)
                setState(State.LOCKED);
            else
                setState(State.CLOSED);
        }


        hackPanels = GetComponentsInChildren<HackPanel>();
        if (hackPanels.Length > 0)
        {
            foreach (HackPanel hackPanel in hackPanels)
            {
                // Unlocked containers get vacant panels at hack level 1; locked ones stay at level
                // 0.
                if (!getIsLocked()) hackPanel.makeVacant();
                hackPanel.setHackLevel(getIsLocked() ? 0 : 1, 0);
            }
        }
        if (PowerTerminal.instance != null && hackPanels != null && hackPanels.Length > 0)
        {
            foreach (HackPanel hackPanel in hackPanels)
            {
                // Under low power, the occupied panels lose power immediately.
                if (hackPanel != null && !hackPanel.isVacant && PowerTerminal.powerState == PowerTerminal.PowerState.LOW)
                    hackPanel.losePower();
            }
        }
    }

    public void setState(State state)
    {
        this.state = state;
        switch(state)
        {
            // Opening removes the map icon and broadcasts the Open animation. CLOSED and LOCKED
            // only set up the icon again.
            case State.OPEN:
                if(icon != null)
                    icon.OnDestroy();
                BroadcastMessage("OnStateChange", new FL_Animator.AnimStateMessage(AnimState.Open, gameObject), SendMessageOptions.DontRequireReceiver);
                break;
            case State.LOCKED:
            case State.CLOSED:
                if (icon != null)
                    icon.Init();
                break;
        }
    }

    /// <summary>
    /// Returns true only when the transfer succeeded and the type is an FL_UnitType; a count of 0
    /// or less returns false at once.
    /// </summary>
    public bool give(vp_UnitType unitType, int count, FL_PlayerInventory playerInventory, FL_FPPlayerEventHandler playerEventHandler, ref float accumulatedGrabDelay, string logText)
    {
        if (count <= 0)
            return false;

        bool success;
        // Nanobots, matched by asset name, are paid as merits rather than added as inventory
        // units.
        if (unitType.name == "Nanobot")
            success = playerEventHandler.ChangeMerits.Try(count);
        else
            success = vp_TargetEventReturn<vp_UnitType, int, bool>.SendUpwards(playerInventory, "TryGiveUnits", unitType, count, vp_TargetEventOptions.DontRequireReceiver);

        AmmoItem ammo = (unitType as AmmoItem);
        // If this is ammo for the equipped weapon and its magazine is empty, a reload starts. This
        // check runs whether or not the transfer succeeded.
        if (ammo != null)
        {
            FL_UnitBankType bankType = playerEventHandler.CurrentWeaponUnitBankType.Get();
            if (bankType != null)
            {
                if (playerEventHandler.CurrentWeaponAmmoCount.Get() == 0)
                {
                    AmmoItem currentWeaponAmmo = bankType.Unit as AmmoItem;
                    if (ammo == currentWeaponAmmo)
                        playerEventHandler.Reload.TryStart(true);
                }
            }
        }

        if (success && playerEventHandler != null)
        {
            FL_UnitType type = unitType as FL_UnitType;
            if (type != null)
            {
                vp_UnitBankInstance bank = inventory.GetInternalUnitBank(unitType);
                // One item logs the singular name; 3 items log "3" followed by the name for that
                // count.
                string itemString = count < 2 ? type.singularName : count.ToString() + " " + type.getNameForCount(count);

                JunkItem junk = type as JunkItem;
                // Junk that breaks into one component type also shows the total yield: 2 junk at 3
                // each adds "(6 …)".
                if (junk != null && junk.destructComponents.Length == 1)
                {
                    itemString += " (" + count * junk.destructComponents[0].count + " " + junk.destructComponents[0].componentItem.getNameForCount(count * junk.destructComponents[0].count) + ")";
                }

                playerEventHandler.LogMessage.Send(new FL_NewHUD.LogInfo(ScriptLocalization.Get("Log/" + logText),
                    itemString,
                    type.logIcon,
                    pickupNotificationDelay,
                    type.notifySound,
                    (type as PartItem && (type as PartItem).isMajor()) ||
                    cachedUnitBanks.Contains(bank)));

                if (type.grabSound != null && type.grabSound != string.Empty)
                {
                    // Sounds are staggered. With the defaults, the first plays at 0.125 s and the
                    // next at 0.225 s and 0.325 s.
                    delayedGrabSounds.Add(new GrabAudioEvent(type.grabSound, accumulatedGrabDelay));
                    accumulatedGrabDelay += grabInterval;
                }
                
                if (Mission.instance != null)
                    Mission.instance.onContainerPickup(type, count);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true whenever the container is neither locked nor without power, even when the
    /// requested state already holds. The transfer runs only when the requested state differs from
    /// the current one.
    /// </summary>
    public bool requestOpenState(bool openRequested)
    {
        if (state != State.LOCKED && PowerTerminal.powerState != PowerTerminal.PowerState.LOW)
        {
            if (openRequested != (state == State.OPEN))
            {
                FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
                FL_FPPlayerEventHandler playerEventHandler = PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();
                if (inventory != null)
                {
                    bool gainedItem = false;
                    float accumulatedGrabDelay = grabDelay;

                    foreach(vp_UnitBankInstance bank in this.inventory.InternalUnitBanks)
                        gainedItem = give(bank.UnitType, bank.Count, inventory, playerEventHandler, ref accumulatedGrabDelay, "Salvaged") || gainedItem;

                    //Scavenge bonus
                    int scavengeUpgradeLevel = playerEventHandler.GetUpgradeLevel.Send("Scavenger");
                    if (scavengeUpgradeLevel > 0)
                    {
                        ScavengeData scavenge = PlayerPersistence.instance.GetComponent<ScavengeData>();
                        // Upgrade level 1 reads index 0 of scavengeDataByLevel.
                        if (Random.value < scavenge.scavengeDataByLevel[scavengeUpgradeLevel - 1].chance)
                        {
                            ScavengeLevel.ScavengeItem item = scavenge.scavengeDataByLevel[scavengeUpgradeLevel - 1].items[Random.Range(0, scavenge.scavengeDataByLevel[scavengeUpgradeLevel - 1].items.Length)];
                            // Random.Range with ints excludes the maximum, so the +1 makes
                            // maxCount possible: min 2 and max 4 gives 2 to 4.
                            gainedItem = give(item.unitType, Random.Range(item.minCount, item.maxCount + 1), inventory, playerEventHandler, ref accumulatedGrabDelay, "Scavenged") || gainedItem;
                        }
                    }
                    
                    if(gainedItem && playerEventHandler.HasTrait.Send(CharacterTrait.Tag.YAHOO))
                    {
                        WiseAudioPropagator propagator = PlayerPersistence.instance.GetComponent<WiseAudioPropagator>();
                        if(propagator != null)
                            propagator.Play("Play_Player_Yahoo", "playervoice", false, true, 1f, null, true, false);
                    }
                }

                setState(openRequested ? State.OPEN : State.CLOSED);
                WiseAudioPropagator wiseAudio = GetComponent<WiseAudioPropagator>();
                if (wiseAudio != null)
                    wiseAudio.Play(openContainer);

                if (openRequested)
                {
                    if (type == Type.TREASURE_BOT)
                        Achievements.instance.onTreasureBotContainerOpened();
                }
            }
            return true;
        }
        else
        {
            // A locked container, or low power, plays the locked sound and returns false.
            WiseAudioPropagator wiseAudio = GetComponent<WiseAudioPropagator>();
            if (wiseAudio != null)
                wiseAudio.Play(triedToOpenLockedContainer);
        }
        return false;
    }

    public bool getIsLocked()
    {
        return state == State.LOCKED;
    }

    public bool getIsOpen()
    {
        return state == State.OPEN;
    }

    public void onHackSuccess(HackEventData data)
    {
        // Only a hack reaching level 1 unlocks the container, and it moves to CLOSED rather than
        // OPEN.
        if(data.newHackLevel == 1 && state == State.LOCKED)
            setState(State.CLOSED);

        // Every panel is set to the new hack level so they stay in step.
        if (hackPanels.Length > 0)
        {
            foreach(HackPanel hackPanel in hackPanels)
                hackPanel.setHackLevel(data.newHackLevel, 0.0f);
        }
    }

    public void onHackFail(HackEventData data)
    {
        if (icon != null)
            icon.OnDestroy();
    }

    public void canHack(HackEventData data)
    {
        // Hacking is always allowed, whatever the state.
        data.canHack = true;
    }

    public void removeItems()
    {
        inventory.Clear();
    }

    public void Update()
    {
        // The index moves forward only when nothing was removed, so RemoveAt does not cause the
        // next event to be skipped.
        for(int i = 0; i < delayedGrabSounds.Count; )
        {
            GrabAudioEvent audioEvent = delayedGrabSounds[i];
            audioEvent.delay -= Time.deltaTime;
            if (audioEvent.delay <= 0.0f)
            {
                WiseAudioPropagator propagator = GetComponent<WiseAudioPropagator>();
                if (propagator != null)
                {
                    propagator.Play(audioEvent.audio);
                }
                delayedGrabSounds.RemoveAt(i);
            }
            else
                i++;
        }
    }

    public void restorePower()
    {
        // Only occupied panels change power; vacant or destroyed panels are skipped.
        if (hackPanels != null && hackPanels.Length > 0)
        {
            foreach (HackPanel hackPanel in hackPanels)
            {
                if (hackPanel != null && !hackPanel.isVacant)
                    hackPanel.restorePower();
            }
        }
    }

    public void losePower()
    {
        if (hackPanels != null && hackPanels.Length > 0)
        {
            foreach (HackPanel hackPanel in hackPanels)
            {
                if (hackPanel != null && !hackPanel.isVacant)
                    hackPanel.losePower();
            }
        }
    }
}
