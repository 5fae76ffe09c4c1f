/*
 * Runs a timed hack on a panel. Each hack level has a required skill, a step count, a cost and a
 * level to report on success. safeInit finds the receiving IHackTarget by searching this object,
 * its siblings and then each ancestor in turn. tryHack checks skill, key, power and cost, charges
 * merits and queues steps. Update then turns one light off per step and calls hack() when all
 * steps are done, and hack() reports success to the target through a reused HackEventData.
 * currentHackLevel, isHacking, progress, newProgress and resetTime are shared by all of these, and
 * safeInit must run before the lights or target are used.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using System;
using UnityEngine.EventSystems;
using static FL_Events;

public class HackPanel : MonoBehaviour {
    public enum HackClass { DOOR=0, TURRET=1, CONTAINER=2, ROBOT=3, TERMINAL=4, CLOSET=5 }
    public enum HackDifficulty { NORMAL=0, HARD=1 }

    public HackClass hackClass;
    public HackDifficulty hackDifficulty;

    protected HackEventData eventData;
    /// <summary>
    /// Upper limit on steps and lit lights for any level. getDuration clamps to it, so a configured
    /// duration of 15 still runs 10 steps.
    /// </summary>
    public static int MAX_DURATION = 10;

    public FL_UnitType unitTypeKey;

    public IHackTarget hackTarget;

    [Serializable]
    public class HackLevelData {
        public int skill;
        public int duration;
        public int cost;
        public string successDescription;
        public int successHackLevel;
        public bool logMessage = false;
        public string objectName;
        public string enableMesh;

        public int getDuration() {
            return Mathf.Min(duration, HackPanel.MAX_DURATION);
        }
    }
    public int currentHackLevel;
    /// <summary>
    /// Steps finished in the current run. Update also uses it to pick which light goes out next.
    /// </summary>
    [HideInInspector] private int progress;
    private int attempts;
    protected float attemptProgressDuration;
    [HideInInspector] public bool isHacking;
    /// <summary>
    /// Steps still queued. tryHack fills it with the full duration, and Update spends one per step.
    /// </summary>
    private int newProgress;
    private float progressStartTime;
    public bool isVacant;
    public HackLevelData [] hackLevelData;

    protected FL_FPPlayerEventHandler m_FPPlayer;
    protected FL_PlayerInventory m_inventory;
    /// <summary>
    /// Fetched lazily from the persistent player object on first use.
    /// </summary>
    protected FL_PlayerInventory inventory {
        get {
            if (m_inventory == null) {
                m_inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
            }
            return m_inventory;
        }
    }

    protected FL_FPPlayerEventHandler playerEventHandler {
        get {
            if (m_FPPlayer == null) {
                m_FPPlayer = PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>();
            }
            return m_FPPlayer;
        }
    }

    public float progressDuration = 0.4f;
    public float critDuration = 0.5f;
    
    public string hackButtonAudioEvent;
    public string hackPanelOpenAudioEvent;
    public string hackProgressAudioEvent;
    public string hackEndProgressAudioEvent;
    public string hackFailureAudioEvent;
    public string hackSuccessAudioEvent;

    public HackPanelButton hackButton;
    public GameObject hackLightsParent;
    protected List<GameObject> lights;
    protected List<MeshRenderer> lightRenderers;
    public GameObject vacantPlug;
    public GameObject receiptPrefab;

    private Animation anim;
    private bool opened;

    public string hackPrintAudioEvent = "Play_Printing_Authorized";

    private bool isInitialised;

    /// <summary>
    /// -1 means no reset is pending. Otherwise it is the time at which Update calls reset(). While
    /// it is pending, interactInfo returns null and canHack() returns false.
    /// </summary>
    protected float resetTime = -1;

    /// <summary>
    /// Checks run in priority order: already hacking, pending reset, missing key item, no level
    /// data, low power, skill too low, and finally cost against the nanobot count.
    /// </summary>
    public InteractInfo interactInfo {
        get {
            if (isHacking) {
                return new InteractInfo(hackButton.gameObject, ScriptLocalization.Get("Interact/Hacking"), null, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NONE);
            }
            if (resetTime >= 0) {
                return null;
            }
            if (unitTypeKey != null && !inventory.missionInventory.Contains(unitTypeKey)) {
                return new InteractInfo(hackButton.gameObject, ScriptLocalization.Get("Interact/FurnaceKeyRequired"), null, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NO_USE);
            }
            HackLevelData l = GetLevelData(currentHackLevel);
            if (l != null) {
                if (PowerTerminal.powerState == PowerTerminal.PowerState.LOW) {
                    return new InteractInfo(gameObject, ScriptLocalization.Get("Interact/NoPower"), null, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NO_USE);
                }
                int a = playerEventHandler.HackSkill.Send(hackClass);
                if (a >= l.skill) {
                    int c = getCost(l, a);
                    string fb = ScriptLocalization.Get("Interact/" + l.successDescription);
                    if (c > 0) {
                        string costtext;
                        FL_UnitType nanobotu = inventory.GetUnitType("Nanobot") as FL_UnitType;
                        int nanobotCount = inventory.GetUnitCount(nanobotu);
                        string nanobotString = ScriptLocalization.Get("Item/Nanobot");
                        if (c > 1)
                            nanobotString = ScriptLocalization.Get("Item/Nanobot_PLURAL");
                        costtext = c + " " + nanobotString;
                        // Some locales show the cost as "Cost: Nanobot x 3" instead of "3
                        // Nanobots".
                        if (LocTools.JKorR()) {
                            costtext = ScriptLocalization.Get("Interact/Cost") + ": " + nanobotString + " x " + c;
                        }

                        if (nanobotCount >= c) {
                            return new InteractInfo(hackButton.gameObject, fb, costtext, InteractInfo.INTERACT_TYPE.HACK, FL_Crosshair.MODE.HACK, c);
                        } else {
                            return new InteractInfo(hackButton.gameObject, fb, costtext, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NO_USE, c);
                        }
                    } else {
                        return new InteractInfo(hackButton.gameObject, fb, null, InteractInfo.INTERACT_TYPE.NORMAL, FL_Crosshair.MODE.USE, c);
                    }
                } else {
                    return new InteractInfo(hackButton.gameObject, ScriptLocalization.Get("Interact/Unskilled"), null, InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, FL_Crosshair.MODE.NO_USE);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Returns the first MonoBehaviour on this GameObject that implements IHackTarget, in
    /// GetComponents order.
    /// </summary>
    protected IHackTarget FindHackTarget(Transform transform) {
        MonoBehaviour [] components = transform.gameObject.GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour component in components) {
            if (component is IHackTarget) {
                return component as IHackTarget;
            }
        }

        return null;
    }

    /// <summary>
    /// Checks the object itself first, then every other child of its parent.
    /// </summary>
    protected IHackTarget FindHackTargetInSiblings(Transform transform) {
        IHackTarget target = FindHackTarget(transform);
        if (target != null) {
            return target;
        }
        else {
            if (transform.parent != null) {
                foreach (Transform child in transform.parent) {
                    if (child == transform) {
                        continue;
                    }
                    target = FindHackTarget(child);
                    if (target != null) {
                        return target;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Walks up the parents, checking each level and its siblings. The walk stops with null once it
    /// passes the root.
    /// </summary>
    protected IHackTarget FindHackTargetUpwards(Transform transform) {
        if (transform == null) {
            return null;
        }
        IHackTarget target = FindHackTargetInSiblings(transform);
        if (target != null) {
            return target;
        } else {
            return FindHackTargetUpwards(transform.parent);
        }
    }

    // Use this for initialization
    protected void Awake() {
        // The lights list is still empty here, so this reset() only clears state. The lights are
        // set up later by safeInit.
        anim = GetComponentInChildren<Animation>();
        opened = false;

        lights = new List<GameObject>();

        reset();
    }

    void Start() {
        safeInit();
        setHackLevel(currentHackLevel);
    }

    /// <summary>
    /// Guarded so it runs once. setHackLevel also calls it, which lets a level be set before Start.
    /// </summary>
    private void safeInit() {
        if (isInitialised) return;
        // hackLightsParent must be assigned. The order of GetComponentsInChildren fixes light
        // indexes, and the progress display depends on those indexes.
        lightRenderers = new List<MeshRenderer>(hackLightsParent.GetComponentsInChildren<MeshRenderer>());
        foreach (MeshRenderer r in lightRenderers) {
            lights.Add(r.gameObject);
        }

        hackTarget = FindHackTargetUpwards(gameObject.transform);
        if (hackTarget == null) {
            Debug.Log("Can't find hack target for hack panel on object " + gameObject.name);
        }

        isInitialised = true;
    }

    public void reset() {
        // resetTime is cleared first because canHack() below returns false while a reset is
        // pending, which would leave every light off.
        resetTime = -1;
        isHacking = false;
        progress = 0;
        attempts = 0;

        HackLevelData l = GetCurrentLevelData();
        for (int i = 0; i < lights.Count; i++) {
            if (canHack()) {
                // Shows the first getDuration() lights for a hackable panel. For example, a
                // duration of 4 lights indexes 0 to 3.
                lights[i].SetActive(l == null? false : i < l.getDuration());
            } else {
                lights[i].SetActive(false);
            }
        }
    }

    public void Update() {
        // Applies a delayed reset queued by setHackLevel.
        if (resetTime >= 0 && Time.time > resetTime) {
            reset();
        }
            
        // Advances one step each time attemptProgressDuration elapses.
        if (isHacking && Time.time - progressStartTime >= attemptProgressDuration) {
            progressStartTime = Time.time;
            HackLevelData l = GetCurrentLevelData();
            if (newProgress > 0) {
                tryPlaySound(hackProgressAudioEvent);
                // Lights go out from the end. With a duration of 4, progress 0 turns off light 3,
                // then 2, 1 and 0, and progress reaching 4 triggers hack().
                lights[l.getDuration() - progress - 1].SetActive(false);
                progress++;
                newProgress--;
                if (progress >= l.getDuration()) {
                    hack();
                }
            } else {
                // With no queued steps left, hacking stops and the lights from progress onward are
                // switched back on.
                isHacking = false;
                tryPlaySound(hackEndProgressAudioEvent);
                for (int i = progress; i < l.getDuration(); i ++) {
                    lights[i].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Can be called directly. With showFeedback false, the target is still notified but no sounds,
    /// log entry or receipt are produced.
    /// </summary>
    public void hack(bool showFeedback = true) {
        isHacking = false;
        progress = 0;
        attempts = 0;
        HackLevelData l = GetLevelData(currentHackLevel);
        if (l != null) {
            if (showFeedback) {
                tryPlaySound(hackSuccessAudioEvent);
                tryPlaySound(hackPrintAudioEvent);
            }

            // Reports a change from the current level to successHackLevel. currentHackLevel is not
            // changed here.
            primeEventData(currentHackLevel, l.successHackLevel);
            if (hackTarget != null) {
                hackTarget.onHackSuccess(eventData);
            }

            if (l.logMessage && showFeedback) {
                playerEventHandler.LogMessage.Send(new FL_NewHUD.LogInfo(ScriptLocalization.Get("Hacked/" + l.successDescription), ScriptLocalization.Get("Hacked/" + l.objectName), null, 0f ));
            }

            if (opened) {
                if (anim != null) {
                    anim.Play("HackPanel_Close");
                }
                opened = false;
            }
        }

        // The receipt is spawned even when the current level has no data.
        if (receiptPrefab != null && showFeedback) {
            vp_Utility.Instantiate(receiptPrefab, transform.position, transform.rotation);
        }
    }

    /// <summary>
    /// Only direct children are deactivated. The plug is turned on afterwards, so it shows even if
    /// it is one of those children.
    /// </summary>
    public void makeVacant() {
        // Make all of the children inactive
        for (int i = 0; i < gameObject.transform.childCount; i++) {
            GameObject child = gameObject.transform.GetChild(i).gameObject;
            child.SetActive(false);
        }
        if (vacantPlug != null) {
            vacantPlug.SetActive(true);
        }
        isVacant = true;
    }

    protected void tryPlaySound(string audioEvent) {
        // Skips empty event names.
        if (audioEvent != string.Empty) {
            AkSoundEngine.PostEvent(audioEvent, gameObject);
        }
    }

    /// <summary>
    /// Uses integer division: cost 10, divisor 1, skill 3 gives 10/1/3 = 3. A location with the
    /// FREE_HACK trait makes every hack free.
    /// </summary>
    public int getCost(HackLevelData levelData, int hackSkill) {
        if (Campaign.currentLocationHasTrait(ShipTrait.Tag.FREE_HACK)) {
            return 0;
        }
        return Mathf.FloorToInt(levelData.cost / Mathf.FloorToInt(CampaignMode.getModifier(CampaignMode.Modifier.Key.HACK_COST_DIVISOR).value) / hackSkill);
    }

    /// <summary>
    /// Returns false without starting if already hacking, there is no level data or no inventory,
    /// skill is too low, the key item is missing, or merits are short or cannot be deducted. Most
    /// of these failures play the failure sound.
    /// </summary>
    public bool tryHack(FL_FPPlayerEventHandler player) {
        if (isHacking)
            return false;

        HackLevelData l = GetLevelData(currentHackLevel);
        if (l == null) {
            return false;
        }

        if (inventory == null) {
            return false;
        }

        int hackSkill = playerEventHandler.HackSkill.Send(hackClass);
        if (hackSkill < l.skill) {
            tryPlaySound(hackFailureAudioEvent);
            return false;
        }

        if (unitTypeKey != null && !inventory.missionInventory.Contains(unitTypeKey)) {
            tryPlaySound(hackFailureAudioEvent);
            return false;
        }
        int cost = getCost(l, hackSkill);
        if (cost > 0 && player.Merits.Get() < cost) {
            tryPlaySound(hackFailureAudioEvent);
            return false;
        }
        float hackCritChance = player.HackCritChance.Send(hackClass);
        // A crit is rolled once per attempt against the player's crit chance for this hack class.
        bool crit = UnityEngine.Random.value < hackCritChance;

        // A crit waives the merit payment.
        if (cost > 0 && !crit) {
            if (!player.ChangeMerits.Try(-1*cost)) {
                tryPlaySound(hackFailureAudioEvent);
                return false;
            }
        }

        if (!opened) {
            if (anim != null) {
                tryPlaySound(hackPanelOpenAudioEvent);
                anim.Play("HackPanel_Open");
            }
            opened = true;
        }

        newProgress = l.getDuration();
        // A crit spreads critDuration over all steps, so 0.5 / 5 steps = 0.1 s each. Otherwise 0.4
        // / (skill 2 × speed 1) = 0.2 s per step, so 5 steps take 1 s.
        attemptProgressDuration = crit ? critDuration / l.getDuration() : progressDuration / (hackSkill * playerEventHandler.HackSpeed.Send(hackClass));
        isHacking = true;
        attempts++;
        progressStartTime = Time.time;

        // Tests the configured base cost, not the computed cost.
        if (l.cost == 0) {
            tryPlaySound(hackButtonAudioEvent);
        }
        return true;
    }
    /// <summary>
    /// Lazily creates a single HackEventData and afterwards only overwrites its levels, so every
    /// caller shares one instance.
    /// </summary>
    protected void primeEventData(int previousHackLevel, int newHackLevel) {
        if (eventData == null) {
            eventData = new HackEventData(EventSystem.current, playerEventHandler, previousHackLevel, newHackLevel);
        }
        else {
            eventData.previousHackLevel = previousHackLevel;
            eventData.newHackLevel = newHackLevel;
        }
    }
    /// <summary>
    /// Gives the target a say through eventData.canHack after the power, level data and target
    /// checks pass.
    /// </summary>
    public bool canHack() {
        if (!hasPower) {
            return false;
        }
        HackLevelData l = GetLevelData(currentHackLevel);
        if (l == null) {
            return false;
        }
        primeEventData(currentHackLevel, l.successHackLevel);
        
        if (hackTarget == null) {
            return false;
        }
        hackTarget.canHack(eventData);

        // Checked after the target callback, so the target is still queried while a reset is
        // pending.
        if (resetTime >= 0) return false;

        return eventData.canHack;
    }

    public void finishHack() {
        isHacking = false;
    }

    public HackLevelData GetLevelData(int hackLevel) {
        // Out-of-range levels, including negative ones or a level equal to the array length, give
        // null, which disables hacking and interaction.
        if (hackLevel >= 0 && hackLevel < hackLevelData.Length) {
            return hackLevelData[hackLevel];
        }
        else {
            return null;
        }
    }
    public HackLevelData GetCurrentLevelData() {
        return GetLevelData(currentHackLevel);
    }

    /// <summary>
    /// Toggles the first child renderer whose GameObject name contains the level's enableMesh text.
    /// Does nothing if that text is null or empty.
    /// </summary>
    protected void enableCurrentMeshRenderer(bool on) {
        HackLevelData l = GetLevelData(currentHackLevel);
        if (l == null) return;
        if (l.enableMesh == null || l.enableMesh == string.Empty) return;
        List<MeshRenderer> renderers = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
        MeshRenderer meshRenderer = renderers.Find(m => { return m.gameObject.name.Contains(l.enableMesh); });
        if (meshRenderer != null) {
            meshRenderer.enabled = on;
        }
    }

    public void setHackLevel(int hackLevel, float delay = 0f) {
        safeInit();
        // The old level's mesh is hidden before the level changes and the new one is shown after.
        enableCurrentMeshRenderer(false);
        currentHackLevel = hackLevel;
        enableCurrentMeshRenderer(true);
        // A positive delay postpones reset(), and the panel stays non-interactive until then.
        if (delay <= 0) {
            reset();
        } else {
            resetTime = Time.time + delay;
        }
    }

    private bool hasPower = true;
    public void losePower() {
        // Clearing the key means the key requirement no longer applies after power returns.
        unitTypeKey = null;
        hasPower = false;
        reset();
    }
    public void restorePower() {
        hasPower = true;
        reset();
    }
    public void setLightMaterial(Material material) {
        // Assigns the material asset directly through sharedMaterial to every light renderer.
        if (lightRenderers != null) {
            foreach (MeshRenderer light in lightRenderers) {
                light.sharedMaterial = material;
            }
        }
    }
}
