/*
 * Drives the player's heads-up display. Each LateUpdate it reads player state through
 * FL_FPPlayerEventHandler values and redraws health, oxygen, ammo, radiation, objectives, log
 * messages, prompts, merits and screen effects. While a map mode is active it draws the fullscreen
 * map instead, with ship traits, a legend and hover popups. The OnMessage_ and OnValue_ members
 * are the entry points for the event handler this component registers with in OnEnable; most of
 * them only store state that the next LateUpdate turns into UI. Every mode change goes through
 * setMode, which swaps the normal and layout UI roots, points the shared DMMap at the minimap or
 * fullscreen image, and starts or stops the map audio loop. Init runs at Start and after each
 * scene load, but only on the object holding PlayerPersistence.instance.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;
using TORVATRA;
using TMPro;
using Rewired;

public class FL_NewHUD : MonoBehaviour
{
    /// <summary>
    /// Static, so it affects every instance: it turns off the HUD camera in LateUpdate and makes
    /// getMode report MODE_DISABLED, without changing the stored mode.
    /// </summary>
    public static bool hideCheat = false;

    /// <summary>
    /// Time-based on/off toggler for one GameObject, driven by Time.time, so it stands still while
    /// timeScale is zero. Call Start, then Update every frame; End or an elapsed duration restores
    /// the object's active state from before Start. Example with onDuration 0.2, offDuration 0.2,
    /// delay 1 and repetitions 3, starting inactive: the object is held visible for 1s, then blinks
    /// three times, and each burst is followed by another 1s visible hold.
    /// </summary>
    [System.Serializable]
    public class BlinkControl
    {
        public GameObject gameObject;
        public float onDuration;
        public float offDuration;
        /// <summary>
        /// Negative means no hold before blinking. Otherwise Update keeps the state fixed for this
        /// many seconds after startTime.
        /// </summary>
        public float delay = -1f;
        /// <summary>
        /// Negative means blink forever. Otherwise, after this many off-to-on changes, startTime is
        /// reset so the delay hold repeats; with a negative delay the reset has no visible effect.
        /// </summary>
        public int repetitions = -1;

        protected bool on = false;
        protected float startTime;
        protected float endTime;
        protected bool startOn;
        /// <summary>
        /// -1 marks the control as stopped; IsRunning tests this field alone.
        /// </summary>
        protected float lastStateChangeTime = -1f;
        protected int repCount;

        /// <summary>
        /// The first state is the opposite of the object's current active state, so the change is
        /// visible at once. A negative duration, the default, runs until End is called; otherwise
        /// Update calls End once Time.time reaches endTime.
        /// </summary>
        public void Start(float duration = -1f)
        {
            startOn = gameObject.activeSelf;
            on = !startOn;
            startTime = Time.time;
            lastStateChangeTime = Time.time;
            repCount = 0;

            if (duration >= 0f)
                endTime = Time.time + duration;
            else
                endTime = -1f;
        }

        /// <summary>
        /// Puts the object back to the active state it had when Start ran, and marks the control
        /// stopped.
        /// </summary>
        public void End()
        {
            on = startOn;
            gameObject.SetActive(on);
            lastStateChangeTime = -1f;
        }

        public bool IsRunning()
        {
            return lastStateChangeTime >= 0f;
        }

        /// <summary>
        /// Does nothing unless Start has run. The final SetActive runs every running frame,
        /// including during the delay hold, so the object is forced to the current state even if
        /// other code changed it.
        /// </summary>
        public void Update()
        {
            if(IsRunning())
            {
                if (endTime >= 0f && Time.time >= endTime)
                {
                    End();
                    return;
                }

                // While inside the delay window, the last change time is pinned to now so the
                // first toggle after the delay waits a full on or off duration. The repetition
                // count is also cleared so each burst counts from zero.
                if(delay >= 0f && (Time.time - startTime) <= delay)
                {
                    lastStateChangeTime = Time.time;
                    repCount = 0;
                }

                if(delay < 0f || Time.time - startTime > delay)
                {
                    if (on)
                    {
                        if (Time.time > lastStateChangeTime + onDuration)
                        {
                            lastStateChangeTime = Time.time;
                            on = false;
                        }
                    }
                    else
                    {
                        if (Time.time > lastStateChangeTime + offDuration)
                        {
                            lastStateChangeTime = Time.time;
                            on = true;

                            // Only off-to-on changes count as a repetition.
                            repCount++;
                        }
                    }

                    if (repetitions >= 0 && repCount >= repetitions)
                        startTime = Time.time;
                }

                gameObject.SetActive(on);
            }

        }
    }

    /// <summary>
    /// Inspector slot for one ship trait card on the fullscreen map; UpdateMapMode fills at most
    /// three of them.
    /// </summary>
    [System.Serializable]
    public class TraitDisplay
    {
        public GameObject trait;
        public Image background;
        public TextMeshProUGUI title;
        public TextMeshProUGUI detail;
    }

    /// <summary>
    /// One reusable on-screen log row. Rows are pooled in logBoxes and lent to a LogMessage while
    /// it is shown.
    /// </summary>
    [System.Serializable]
    public class LogBox
    {
        public GameObject baseObject;
        public TextMeshProUGUI actionTextTMP;
        public TextMeshProUGUI objectTextTMP;
        public Image icon;
        public Image background;
        public Image specialBackground;
        public Image starburst;
    }

    /// <summary>
    /// Content of one HUD log entry, sent through OnMessage_LogMessage. UpdateNormalMode
    /// upper-cases both strings; null strings become empty.
    /// </summary>
    public class LogInfo
    {
        public string actionMsg;
        public string objectMsg;
        public Sprite image;
        //Allows a log message to wait preDelay seconds before actually displaying itself
        public float preDelay;
        /// <summary>
        /// Posted to the sound engine when the entry appears, unless it is null or empty.
        /// </summary>
        public string audioEvent;
        /// <summary>
        /// Switches the row to the special background and starburst instead of the normal
        /// background.
        /// </summary>
        public bool isSpecial;

        public LogInfo(string actionMsg, string objectMsg, Sprite image = null, float preDelay = 0f, string audioEvent = null, bool isSpecial = false)
        {
            this.actionMsg = actionMsg;
            this.objectMsg = objectMsg;
            this.image = image;
            this.preDelay = preDelay;
            this.audioEvent = audioEvent;
            this.isSpecial = isSpecial;
        }
    }

    [Header("Ship Info")]
    protected float startShowShipTime = -1.0f;
    public float showShipDelay = 0.5f;
    public float showShipDuration = 4.0f;
    protected string shipName = string.Empty;
    protected string shipType = string.Empty;

    [Header("Module")]

    protected string lastModuleName = null;
    /// <summary>
    /// Time the current module name started; the typing effect and moduleDisplayTime are measured
    /// from here.
    /// </summary>
    protected float newModuleTime = 0f;
    public float moduleDisplayTime = 3.0f;
    public TextMeshProUGUI moduleNameText = null;

    /// <summary>
    /// Set to false when the map opens by gamepad, so the exit button does not react to the same
    /// press. UpdateMapMode sets it back to true once the map button is released.
    /// </summary>
    protected bool mapExitButtonEnabled = true;

    [Header("Map")]

    public GameObject map = null;
    public Canvas HUDCanvas = null;
    public GameObject iconContainer = null;
    public RawImage minimapImage = null;
    public RectTransform miniUIPosition = null;
    public RectTransform fullscreenUIPosition = null;
    public RawImage overlayImage = null;
    public BlinkControl minimapBlinkControl;

    public AnimationCurve mapOpenPlayerBounce;
    
    /// <summary>
    /// Runs from 1 down to 0 while the player icon bounce plays after opening the map; also gates
    /// the single GC.Collect that follows.
    /// </summary>
    protected float mapOpenCooldown = 0.0f;
    protected bool wantMapOpenGC = false;
    protected DMMapIcon playerMapIcon;
    /// <summary>
    /// Becomes true only once a mouse moves further than mapMousePositionThreshold from where it
    /// was when the map opened. Hover popups are skipped until then, and setMode clears it on each
    /// map open.
    /// </summary>
    protected bool mousePointerHasMoved;
    /// <summary>
    /// When true, the map modes make wantPause return true; OnMessage_TogglePauseFullscreenMap
    /// flips it.
    /// </summary>
    protected bool pauseFullscreenMap = true;
    protected Vector3 mapStartMousePosition;
    public float exitLayoutPromptYOffset = -100f;
    public float mapMousePositionThreshold = 10f;

    public float iconSelectScale = 1.1f;
    public RawImage fullScreenMapImage = null;
    public TextMeshProUGUI mapShipName;
    public TextMeshProUGUI mapShipClass;
    public Sprite badTraitBackground;
    public Sprite goodTraitBackground;
    public Sprite mysteryTraitBackground;
    public Color badTraitTitleColor;
    public Color goodTraitTitleColor;
    public Color mysteryTraitTitleColor;
    public TraitDisplay[] traitDisplays;
    public GameObject legendEntries;
    public GameObject legendBackground;

    public GameObject mapPopup;
    public float popupOffsetY = 0.0F;
    /// <summary>
    /// Icon hovered in the previous map frame. The popup sound plays only when the hovered icon
    /// differs from this one.
    /// </summary>
    private DMMapIcon lastPopupIcon;


    [Header("Log")]

    public List<LogBox> logBoxes;
    /// <summary>
    /// Minimum seconds between two log entries appearing, unless no entry is currently shown.
    /// </summary>
    public float logAddInterval = 0.5f;
    /// <summary>
    /// Seconds a log entry stays on screen before its row goes back to the pool.
    /// </summary>
    public float logDisplayInterval = 3f;
    public float logHeight = 55f;
    /// <summary>
    /// Entries currently shown, oldest first; each holds a borrowed LogBox.
    /// </summary>
    protected Queue<LogMessage> logMessageDisplay = new Queue<LogMessage>();
    /// <summary>
    /// Entries waiting for their preDelay to run out and a free slot in time.
    /// </summary>
    protected List<LogMessage> logMessageList = new List<LogMessage>();
    /// <summary>
    /// A very large negative value, so Time.time minus it exceeds logAddInterval for the first
    /// entry.
    /// </summary>
    protected float lastLogDisplayTime = -3.402823E+38f;

    [Header("Objectives")]

    public GameObject objectives;
    public GameObject layoutModeObjectiveParent;
    public GameObject[] objectiveObjects;
    public TextMeshProUGUI[] objectiveTexts;
    public Image[] objectiveIcons;
    /// <summary>
    /// Objectives added by other systems; UpdateObjectives shows them before the built-in part,
    /// fuel and power objectives.
    /// </summary>
    public List<ObjectiveInfo> customObjectives = new List<ObjectiveInfo>();
    public Sprite powerIcon;
    public BlinkControl objectiveBlinkControl;

    protected FL_FPPlayerEventHandler playerEvent;
    protected FL_FPInteractManager interactManager;
    protected RoomTracker roomTracker;
    protected FL_PlayerInventory inventory;

    [Header("Security")]

    public GameObject securityDown = null;
    public TextMeshProUGUI securityText = null;
    public TextMeshProUGUI securityCountText = null;
    /// <summary>
    /// Above zero it is a countdown in seconds. Exactly -2 shows the deactivated banner with no
    /// count. Any other value, including the -1 set by Init, falls through to the security alarm
    /// check.
    /// </summary>
    protected float securityDeactivateTimeRemaining;
    public GameObject securityAlert = null;
    public TextMeshProUGUI securityAlertText = null;

    [Header("Interact")]

    public GameObject interactContainer = null;
    public TextMeshProUGUI interactText = null;
    public SimplePolygon interactBoxPolygon;
    public SimplePolygon interactBoltPolygon;
    public Color useColor;
    public Color hackColor;
    public Color notPossibleColor;
    public float interactWithButtonExtraTextWidth = 10f;
    public float interactWithButtonLeftMargin = 10f;
    public float interactWithButtonRightMargin = 10f;

    public GameObject interactInfoContainer = null;
    public TextMeshProUGUI interactInfoText = null;

    public Image interactButtonImage;

    [Header("Audio")]
    public string interactHoverUse = "Play_HUD_Hover_Use";
    public string interactHoverHack = "Play_HUD_Hover_Hack";
    public string interactHoverNotPossible = "Play_HUD_Hover_Not_Possible";
    public string mapPopupAudioEvent = "Play_UI_hover_info";

    /// <summary>
    /// Last non-null interact info, kept to tell when the looked-at object changes so the hover
    /// sound plays once per target.
    /// </summary>
    protected InteractInfo m_interactInfo;

    [Header("Merits")]

    public GameObject meritsContainer = null;
    public TextMeshProUGUI meritsText = null;
    public float meritsDecreaseDelay = 0f;
    public float meritsIncreaseDelay = 0f;
    public string meritsDecreaseEvent;
    public string meritsDecreaseStartEvent;
    public string meritsIncreaseEvent;
    public string meritsIncreaseFinalEvent;
    
    /// <summary>
    /// The merits counter stays visible until this time even when no count animation is running.
    /// </summary>
    protected float displayMeritsUntilTime;
    /// <summary>
    /// Target of the merits count animation; -1 means no animation is running.
    /// </summary>
    protected int meritsChangeTo;
    protected int meritsCurrentCount;
    protected float meritsNextChangeTime;
    /// <summary>
    /// Seconds between single steps of the animated count, set in OnMessage_ShowChangeMerits.
    /// </summary>
    protected float meritsTick;
    public float meritsDefaultTick = 0.1f;
    /// <summary>
    /// True only for the first animated frame after a new change, so the decrease start sound plays
    /// once.
    /// </summary>
    protected bool newMeritsChange = false;

    [Header("Prompt")]

    public GameObject prompt;
    public TextMeshProUGUI promptText;
    public GameObject promptBackground;
    /// <summary>
    /// Prompt text and optional action shown by UpdateNormalMode; null hides the prompt.
    /// </summary>
    public PromptData currentPrompt;

    public Image promptButtonImage;
    public BlinkControl promptBlinkControl;

    [Header("Pain")]

    public GameObject pain;
    public RectTransform painRect;
    public Image painImage;
    public float painDuration;
    /// <summary>
    /// Mirroring step for the pain overlay. OnMessage_HUDDamageFlash cycles through the four values
    /// so repeated hits flip the image.
    /// </summary>
    enum PainPhase
    {
        ONE,
        TWO,
        THREE,
        FOUR,
    }
    PainPhase painPhase = 0;
    /// <summary>
    /// -1 until the first hit after Init; while below zero the first hit does not change the
    /// mirroring.
    /// </summary>
    private float lastPainTime;

    public GameObject death;

    protected FL_PainHUD painHUD;

    [Header("Oxygen Loss")]

    public GameObject oxygenLoss;
    public Image oxygenLossImage;
    public float oxygenLossDuration;
    private float lastOxygenLossTime;
    public Color oxygenLossColor;

    [Header("Oil")]

    public Image oilHit;
    public Image oilSplatter;
    public Image oilDrips;
    public RectTransform oilRect;
    public float oilRemoveDuration = 10f;
    public float oilOffscreenPercent = 0.3f;
    public float oilHitDuration = 0.2f;

    private float oilHitStartTime;
    /// <summary>
    /// -1 when no oil is shown. It holds the last frame the player was oily and drives the fade-out
    /// afterwards.
    /// </summary>
    private float lastOilyTime = -1f;
    public float oilFadeDuration = 0.5f;

    [Header("Tea")]

    public GameObject caffeinated;
    protected Image caffeinatedImage;
    public Sprite caffeinated1;
    public Sprite caffeinated2;
    public float caffeinatedFrameDuration;
    /// <summary>
    /// -1 when the caffeine icon is off; otherwise the time the current animation frame was shown.
    /// </summary>
    public float lastCaffeinatedFrameTime;
    public BlinkControl caffeinatedBlinkControl;
    /// <summary>
    /// Remaining caffeine time, in seconds, at or below which the icon starts blinking.
    /// </summary>
    public float blinkCaffeinatedTime = 3f;

    public enum MODE
    {
        MODE_NONE = 0,
        MODE_NORMAL,
        MODE_FULLSCREEN_MAP,
        MODE_MAP_MACHINE,
        MODE_HACKED_MACHINE,
        MODE_DISABLED,
    }
    protected MODE mode;
    /// <summary>
    /// Uses unscaled time, so it keeps working while the map pauses the game. UpdateMapMode draws
    /// the exit button only once unscaled time is past this, which means the frame after the mode
    /// was entered.
    /// </summary>
    public float modeEntryTime;

    public enum OVERLAY_MODE
    {
        OVERLAY_NONE = 0,
        OVERLAY_MODAL,
    }
    protected OVERLAY_MODE overlayMode = OVERLAY_MODE.OVERLAY_NONE;

    /// <summary>
    /// Playing ID of the map ambience loop; zero means no loop is playing. Every map mode starts it
    /// only when it is zero, and normal and disabled modes stop it.
    /// </summary>
    protected uint mapAudioLoopID;

    private bool inPausedMode;

    public Color scrabledNameColor;

    /// <summary>
    /// The level's featured part for the current campaign location, or null when there is no
    /// location or no level instance.
    /// </summary>
    protected PartItem featuredPart
    {
        get
        {
            if(currentLocation != null && currentLocation.getLevelInstance() != null)
                return currentLocation.getLevelInstance().getFeaturedPart();
            else
                return null;
        }
    }

    #region Init
    /// <summary>
    /// Caches sibling components. caffeinated must already be assigned, since its child Image is
    /// looked up here.
    /// </summary>
    protected virtual void Awake()
    {
        playerEvent = GetComponent<FL_FPPlayerEventHandler>();
        interactManager = GetComponent<FL_FPInteractManager>();
        roomTracker = GetComponent <RoomTracker>();
        inventory = GetComponent<FL_PlayerInventory>();
        playerMapIcon = GetComponent<TORVATRA.DMMapIcon>();
        caffeinatedImage = caffeinated.GetComponentInChildren<Image>();
        currentPrompt = null;
    }

    /// <summary>
    /// Register and Unregister are paired with enable and disable, as is the scene-load
    /// subscription that re-runs Init after each scene load.
    /// </summary>
    protected virtual void OnEnable()
    {
        if(playerEvent != null)
            playerEvent.Register(this);
        SceneManager.sceneLoaded += DoOnLevelWasLoaded;
    }

    protected virtual void OnDisable()
    {
        if(playerEvent != null)
            playerEvent.Unregister(this);
        SceneManager.sceneLoaded -= DoOnLevelWasLoaded;
    }

    private void Start()
    {
        painHUD = GetComponent<FL_PainHUD>();
        Init();
    }

    /// <summary>
    /// Destroys every child of iconContainer, removing map icons left from the previous scene,
    /// before Init builds the map again.
    /// </summary>
    void DoOnLevelWasLoaded(Scene scene, LoadSceneMode mode)
    {
        if(iconContainer != null)
        {
            List<Transform> children = new List<Transform>();
            foreach (Transform child in iconContainer.transform)
            {
                children.Add(child);
            }
            foreach (Transform child in children)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
        Init();
    }

    /// <summary>
    /// Counts every BuildMap call over this component's life, including those from Init.
    /// BuildMapFailed uses it both for the retry delay and for the retry limit.
    /// </summary>
    int buildMapAttempts;
    /// <summary>
    /// Points the shared DMMap at this HUD's canvas and images. It does nothing when no DMMap
    /// exists yet; exceptions are left to the caller, which routes them to BuildMapFailed.
    /// </summary>
    private void BuildMap()
    {
        buildMapAttempts += 1;
        TORVATRA.DMMap map = TORVATRA.DMMap.instance;
        if(map != null)
        {
            // disable old canvas that was inside prefab
            if(map.canvas != null && map.canvas != HUDCanvas)
                map.canvas.enabled = false;
            map.StartFromPlayer(HUDCanvas, iconContainer, minimapImage, miniUIPosition, fullscreenUIPosition, overlayImage);
        }
    }
    /// <summary>
    /// Schedules another BuildMap with a wait of attempts / 4 seconds, so after the first failure
    /// it waits 0.25s, after the second 0.5s, and so on. It stops retrying once more than 10 calls
    /// have been made.
    /// </summary>
    private void BuildMapFailed()
    {
        Debug.Log("Map Building Failed: " + buildMapAttempts);

        if (buildMapAttempts > 10)
        {
            Debug.Log("Maximum build map attemts reached ABORTING MAP BUILD!");
            return;
        }

        buildMapCoroutine = BuildMapAfterDelay((float)buildMapAttempts/4);
        StartCoroutine(buildMapCoroutine);
    }
    IEnumerator buildMapCoroutine;

    /// <summary>
    /// Stops its own enumerator before rebuilding, so the loop does not wait and rebuild again. A
    /// failed rebuild instead goes through BuildMapFailed, which starts a new coroutine with a
    /// longer wait.
    /// </summary>
    IEnumerator BuildMapAfterDelay(float waitTime)
    {
        while (true)
        {
            yield return new WaitForSeconds(waitTime);
            Debug.Log("Rebuilding Map after Dealy: " + Time.time);
            StopCoroutine(buildMapCoroutine);

            try
            {
                BuildMap();
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception);
                BuildMapFailed();
            }
        }
    }

    /// <summary>
    /// Only the HUD on the object holding PlayerPersistence.instance initializes; any other copy
    /// returns before touching shared state. The order matters: the mode is forced to normal before
    /// the map is built, and ship info comes from the campaign first, with LevelInfo as a fallback.
    /// </summary>
    void Init()
    {
        var playerPersistObj = GetComponent<PlayerPersistence>();
        if(playerPersistObj != PlayerPersistence.instance)
            return;

        // force re-applies normal mode even when the stored mode is already normal, so the UI
        // roots and map image are set again after a scene load.
        setMode(MODE.MODE_NORMAL, true);

        try
        {
            BuildMap();
        }
        catch (System.Exception exception)
        {
            Debug.LogException(exception);
            BuildMapFailed();
        }

        currentLocation = null;
        shipName = string.Empty;
        shipType = string.Empty;

        if (Campaign.instance != null)
        {
            currentLocation = Campaign.instance.currentLocation;
            if (currentLocation != null)
            {
                var levelInstance = currentLocation.getLevelInstance();
                if (levelInstance != null)
                {
                    startShowShipTime = Time.time + showShipDelay;
                    shipName = levelInstance.getTitle();
                    shipType = currentLocation.getDisplayShipClass();
                }
            }
        }

        // Campaign data wins. The level defaults are used only when the campaign gave no name or
        // class.
        if (shipName == string.Empty && LevelInfo.instance != null)
        {
            shipName = LevelInfo.instance.data.defaultShipName;
        }
        if (shipType == string.Empty && LevelInfo.instance != null)
        {
            shipType = ScriptLocalization.GetSafe("Ship/" + LevelInfo.instance.data.shipClass);
        }

        // Rows still borrowed by shown entries go back to the pool, then every row is hidden.
        // Entries still waiting in logMessageList are dropped.
        foreach (LogMessage logMessage in logMessageDisplay)
        {
            logBoxes.Add(logMessage.logBox);
        }
        foreach (LogBox logBox in logBoxes)
        {
            logBox.baseObject.SetActive(false);
        }
        logMessageDisplay.Clear();
        logMessageList.Clear();

        securityDeactivateTimeRemaining = -1f;
        securityDown.SetActive(false);
        securityAlert.SetActive(false);

        playerEvent.ResetMissionState.Send();

        spoofFeaturedPart = null;

        // -1 for both values leaves the merits counter hidden until a new change or an interact
        // cost shows it.
        displayMeritsUntilTime = -1;
        meritsChangeTo = -1;

        currentPrompt = null;
        prompt.SetActive(false);

        chokingTextMesh.gameObject.SetActive(false);

        lastPainTime = -1f;
        lastOxygenLossTime = -1f;

        death.SetActive(false);

        oilHit.gameObject.SetActive(false);
        oilHitStartTime = -1f;

        caffeinated.gameObject.SetActive(false);
        lastCaffeinatedFrameTime = -1f;
    }
    #endregion

    #region Mode And Overlay management
    public void setOverlayMode(OVERLAY_MODE overlayMode, string text = null)
    {
        if(this.overlayMode != overlayMode)
        {
            this.overlayMode = overlayMode;
        }
    }

    public void dismissOverlay()
    {
        setOverlayMode(OVERLAY_MODE.OVERLAY_NONE);
    }

    /// <summary>
    /// Same minimap config choice as the normal branch of setMode, but only applied while in normal
    /// mode: the no-minimap ship trait takes precedence over the sixth-sense character trait.
    /// </summary>
    public void ApplyCharacter()
    {
        if(mode == MODE.MODE_NORMAL)
        {
            if (Campaign.getCurrentShipTraits().Contains(ShipTrait.Tag.NO_MINIMAP))
            {
                TORVATRA.DMMap.instance.LoadConfig(2);
            }
            else if (playerEvent.HasTrait.Send(CharacterTrait.Tag.SIXTH_SENSE))
            {
                TORVATRA.DMMap.instance.LoadConfig(5);
            }
            else
            {
                TORVATRA.DMMap.instance.LoadConfig(0);
            }
        }
    }

    /// <summary>
    /// Without force, asking for the current mode does nothing. Each map mode loads its own DMMap
    /// config: 3 for the plain fullscreen map, 1 for the map machine, 4 for the hacked map. Normal
    /// mode loads 2, 5 or 0 as in ApplyCharacter.
    /// </summary>
    public void setMode(MODE mode, bool force = false)
    {
        if(force || this.mode != mode)
        {
            switch(mode)
            {
            case MODE.MODE_NORMAL:
                this.mode = MODE.MODE_NORMAL;
                normalModeObject.SetActive(true);
                layoutModeObject.SetActive(false);
                // Objectives live under the normal UI root in normal mode and under
                // layoutModeObjectiveParent in the map modes, so one set of objects serves both
                // layouts.
                objectives.transform.SetParent(normalModeObject.transform);
                    if (TORVATRA.DMMap.instance != null)
                {
                    //Setup minimap stuff
                    TORVATRA.DMMap.instance.SwitchImage(minimapImage);
                    if (Campaign.getCurrentShipTraits().Contains(ShipTrait.Tag.NO_MINIMAP))
                    {
                        TORVATRA.DMMap.instance.LoadConfig(2);
                    }
                    else if (playerEvent.HasTrait.Send(CharacterTrait.Tag.SIXTH_SENSE))
                    {
                        TORVATRA.DMMap.instance.LoadConfig(5);
                    }
                    else
                    {
                        TORVATRA.DMMap.instance.LoadConfig(0);
                    }
                }
                if(mapAudioLoopID != 0)
                {
                    AkSoundEngine.StopPlayingID(mapAudioLoopID);
                    mapAudioLoopID = 0;
                }
                break;
            // Disabled mode shows the normal UI root but leaves the objectives parent and map
            // image as they were. It only stops the map audio.
            case MODE.MODE_DISABLED:
                this.mode = MODE.MODE_DISABLED;
                    normalModeObject.SetActive(true);
                    layoutModeObject.SetActive(false);
                    if (mapAudioLoopID != 0)
                    {
                        AkSoundEngine.StopPlayingID(mapAudioLoopID);
                        mapAudioLoopID = 0;
                    }
                    break;
            case MODE.MODE_FULLSCREEN_MAP:
                this.mode = MODE.MODE_FULLSCREEN_MAP;
                if(Analytics.missionStats != null)
                    Analytics.missionStats.mapOpenCount += 1;
                normalModeObject.SetActive(false);
                layoutModeObject.SetActive(true);
                objectives.transform.SetParent(layoutModeObjectiveParent.transform);
                if(TORVATRA.DMMap.instance != null)
                {
                    TORVATRA.DMMap.instance.SwitchImage(fullScreenMapImage);
                    TORVATRA.DMMap.instance.LoadConfig(3);
                }
                // Keeps the hover popup drawn above the other children of its parent.
                mapPopup.transform.SetAsLastSibling();
                AkSoundEngine.PostEvent("Play_UI_Map_Activate", this.gameObject);
                if(mapAudioLoopID == 0)
                {
                    mapAudioLoopID = AkSoundEngine.PostEvent("Play_UI_Map_Active_Loop", this.gameObject);
                }
                // Records where the mouse was at map open; UpdateMapMode enables hover popups only
                // after the mouse moves away from here.
                mousePointerHasMoved = false;
                mapStartMousePosition = Input.mousePosition;
                break;
            case MODE.MODE_MAP_MACHINE:
                this.mode = MODE.MODE_MAP_MACHINE;
                normalModeObject.SetActive(false);
                layoutModeObject.SetActive(true);
                objectives.transform.SetParent(layoutModeObjectiveParent.transform);
                if(TORVATRA.DMMap.instance != null)
                {
                    TORVATRA.DMMap.instance.SwitchImage(fullScreenMapImage);
                    TORVATRA.DMMap.instance.LoadConfig(1);
                }
                mapPopup.transform.SetAsLastSibling();
                AkSoundEngine.PostEvent("Play_UI_Map_Activate", this.gameObject);
                if(mapAudioLoopID == 0)
                {
                    mapAudioLoopID = AkSoundEngine.PostEvent("Play_UI_Map_Active_Loop", this.gameObject);
                }
                mousePointerHasMoved = false;
                mapStartMousePosition = Input.mousePosition;
                break;
            case MODE.MODE_HACKED_MACHINE:
                this.mode = MODE.MODE_HACKED_MACHINE;
                normalModeObject.SetActive(false);
                layoutModeObject.SetActive(true);
                objectives.transform.SetParent(layoutModeObjectiveParent.transform);
                if(TORVATRA.DMMap.instance != null)
                {
                    TORVATRA.DMMap.instance.SwitchImage(fullScreenMapImage);
                    TORVATRA.DMMap.instance.LoadConfig(4);
                }
                mapPopup.transform.SetAsLastSibling();
                    AkSoundEngine.PostEvent("Play_UI_Map_Activate", this.gameObject);
                if (mapAudioLoopID == 0)
                {
                    mapAudioLoopID = AkSoundEngine.PostEvent("Play_UI_Map_Active_Loop", this.gameObject);
                }
                mousePointerHasMoved = false;
                mapStartMousePosition = Input.mousePosition;
                break;
            }
            modeEntryTime = Time.unscaledTime;
        }
    }

    /// <summary>
    /// Reported mode for other systems. hideCheat makes it read as disabled, while this class's own
    /// checks keep using the stored mode.
    /// </summary>
    public MODE getMode()
    {
        if (hideCheat)
            return MODE.MODE_DISABLED;
        else
            return mode;
    }
    #endregion

    #region Update
    /// <summary>
    /// Handles the map toggle first, so a mode change takes effect in this frame's update. It then
    /// runs either the normal HUD update or the map update; disabled mode runs neither.
    /// </summary>
    private void LateUpdate()
    {
        hudCamera.enabled = !hideCheat && (Mission.instance == null || !Mission.instance.hideUI());

        if (vp_Input.GetButtonDown("Map"))
        {
            // The map button is ignored while the pause menu, demo restart dialog, death or
            // respawn screen, or load screen is showing.
            if ((PauseMenu.instance == null || !PauseMenu.instance.isShowing())
                && (DemoRestartDialog.instance == null || !DemoRestartDialog.instance.isShowing)
                && !painHUD.isDrawingDeathOrRes()
                && (LoadScreen.instance == null || !LoadScreen.instance.showLoadScreen))
            {
                if (mode == MODE.MODE_NORMAL)
                {
                    mapOpenCooldown = 1f;
                    wantMapOpenGC = true;

                    // A hacked map takes precedence over a full map, which takes precedence over
                    // the plain fullscreen map.
                    if (playerEvent.HasHackedMap.Get())
                    {
                        setMode(MODE.MODE_HACKED_MACHINE);
                    }
                    else if (playerEvent.HasFullMap.Get())
                    {
                        setMode(MODE.MODE_MAP_MACHINE);
                    }
                    else
                    {
                        setMode(MODE.MODE_FULLSCREEN_MAP);
                    }
                    if (FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD)
                    {
                        mapExitButtonEnabled = false;
                    }
                    // Calls ProfileDisplay.LateUpdate directly right after the layout root is
                    // activated, so its content is refreshed in this frame.
                    layoutModeObject.GetComponentInChildren<ProfileDisplay>().LateUpdate();
                }
                else
                {
                    // With a gamepad, the map button does not close the map here; closing goes
                    // through the exit button drawn in UpdateMapMode.
                    if (FUI.getCursorInputType() != FUI.CursorInputType.GAMEPAD)
                        closeMap();
                }
                if (Mission.instance != null)
                {
                    // Called after any accepted map press, with the mode as it is after the press,
                    // even when the mode did not change.
                    Mission.instance.onHUDMode(mode);
                }
            }
        }

        if(
            mode == MODE.MODE_FULLSCREEN_MAP
                || mode == MODE.MODE_HACKED_MACHINE
                || mode == MODE.MODE_MAP_MACHINE
            )
        {
            if(painHUD.isDrawingDeathOrRes())
            {
                // Closes silently, so the map never stays open over the death or respawn screen.
                closeMap(false);
            }
        }

        if(mode == MODE.MODE_NORMAL)
        {
            UpdateNormalMode();
        }
        else if(
                mode == MODE.MODE_FULLSCREEN_MAP
                || mode == MODE.MODE_HACKED_MACHINE
                || mode == MODE.MODE_MAP_MACHINE
            )
        {
            UpdateMapMode();
        }
    }

    /// <summary>
    /// Runs every frame while a map mode is active and rebuilds all map-side UI from scratch:
    /// player icon bounce, ship header, trait cards, legend, hover popup, objectives and the exit
    /// button.
    /// </summary>
    private void UpdateMapMode()
    {
        if(mapOpenCooldown > 0f)
        {
            // Needs at least one key in mapOpenPlayerBounce, and a last key time above zero. The
            // cooldown falls from 1 to 0 over the last key's time in unscaled seconds, so the
            // curve is evaluated from its start to its end. Example: last key at 0.5s; at cooldown
            // 0.6 the curve is read at 0.2.
            mapOpenCooldown = Mathf.Max(mapOpenCooldown - Time.unscaledDeltaTime / mapOpenPlayerBounce.keys[mapOpenPlayerBounce.length - 1].time, 0f);
            playerMapIcon.localScaleMultiplier = mapOpenPlayerBounce.Evaluate((1f - mapOpenCooldown) * mapOpenPlayerBounce.keys[mapOpenPlayerBounce.length - 1].time);
        }
        else if(wantMapOpenGC)
        {
            // Runs once per map opening, after the bounce has finished.
            System.GC.Collect();
            wantMapOpenGC = false;
        }

        mapShipClass.text = shipType.ToUpper();
        if(shipName != null)
        {
            mapShipName.gameObject.SetActive(true);
            mapShipName.text = "\"" + shipName.ToUpper() + "\"";
        }
        else
        {
            mapShipName.gameObject.SetActive(false);
        }

        // traitDisplays needs at least three entries. All three are hidden, then filled in trait
        // order, skipping tutorial-only traits, until three are shown.
        for(int i = 0; i < 3; i++)
        {
            traitDisplays[i].trait.SetActive(false);
        }

        int traitCount = 0;
        if (Campaign.instance != null)
        {
            LevelInstance levelInstance = Campaign.instance.getCurrentLevelInstance();
            if (levelInstance != null)
            {
                for (int i = 0; i < levelInstance.traitTags.Count && traitCount < 3; i++)
                {
                    ShipTrait trait = Campaign.instance.shipTraits.getFromTag(levelInstance.traitTags[i]);
                    if (trait.tutorialOnly)
                        continue;

                    traitDisplays[traitCount].trait.SetActive(true);
                    // With the hidden-traits modifier, every card shows the mystery look and text
                    // instead of the real trait.
                    if (CampaignMode.hasModifier(CampaignMode.Modifier.Key.SHIP_TRAITS_HIDDEN_IN_STARMAP))
                    {
                        traitDisplays[traitCount].background.sprite = mysteryTraitBackground;
                        traitDisplays[traitCount].title.color = mysteryTraitTitleColor;
                        traitDisplays[traitCount].title.text = ScriptLocalization.Get("NPC/Unknown");
                        traitDisplays[traitCount].detail.text = "?";
                    }
                    else
                    {
                        if (trait.alignment == ShipTrait.Alignment.NON_POSITIVE)
                        {
                            traitDisplays[traitCount].background.sprite = badTraitBackground;
                            traitDisplays[traitCount].title.color = badTraitTitleColor;
                        }
                        else
                        {
                            traitDisplays[traitCount].background.sprite = goodTraitBackground;
                            traitDisplays[traitCount].title.color = goodTraitTitleColor;
                        }
                        traitDisplays[traitCount].title.text = ScriptLocalization.Get("Ship Trait/" + trait.tag);
                        traitDisplays[traitCount].detail.text = ScriptLocalization.Get("Ship Trait Tooltip/" + trait.tag);
                    }
                    traitCount++;
                }
            }
        }

        // One legend entry per distinct sprite name, taken from visible icons not marked
        // noLegendEntry; the first icon seen for a name is kept.
        Dictionary<string, Image> iconImages = new Dictionary<string, Image>();
        foreach (DMMapIcon icon in TORVATRA.DMMap.instance.icons)
        {
            if (icon.noLegendEntry || !icon.iconGO.activeSelf)
                continue;

            Image iconImage = icon.iconImage;
            if (iconImage != null && !iconImages.ContainsKey(iconImage.sprite.name))
            {
                iconImages.Add(iconImage.sprite.name, iconImage);
            }
        }

        // Once true, it stays true until the next map open; it is only set with mouse input.
        if (!mousePointerHasMoved)
            mousePointerHasMoved = FUI.getCursorInputType() == FUI.CursorInputType.MOUSE && (Input.mousePosition - mapStartMousePosition).magnitude > mapMousePositionThreshold;

        //Reset map popup
        mapPopup.SetActive(false);
        // Null when nothing is hovered; copied to lastPopupIcon after the scan.
        DMMapIcon popupIcon = null;
        if (mousePointerHasMoved)
        {
            foreach (DMMapIcon icon in TORVATRA.DMMap.instance.icons)
            {
                if (icon.iconGO.activeSelf)
                {
                    Image iconImage = icon.iconImage;
                    Text iconText = icon.iconGO.GetComponent<Text>();

                    Vector3[] positions = new Vector3[4];
                    RectTransform iconRect = null;
                    string iconSpriteName = string.Empty;

                    //First determine if the icons are images or text. 
                    if (iconImage != null)
                    {
                        iconRect = iconImage.rectTransform;
                        iconSpriteName = iconImage.sprite.name;
                    }
                    else if (iconText != null)
                    {
                        iconRect = iconText.rectTransform;

                        // Text icons carry their key in the last underscore-separated part of the
                        // GameObject name, so "a_b_c" gives "c".
                        string[] targetNameSplit = icon.iconGO.name.Split('_');

                        //Text icons have different names. We need to get the defining parts from the last array index.
                        iconSpriteName = targetNameSplit[targetNameSplit.Length - 1];

                    }

                    //Check to see if we have a valid transform to work with.
                    if (iconRect != null)
                    {

                        string popupText = ScriptLocalization.GetSafe("MapPopup/" + iconSpriteName);

                        if (popupText != null)
                        {
                            // The icon's corners are taken in world space and projected through
                            // the HUD camera, then reduced to a screen-space box compared against
                            // the mouse position, edges included.
                            iconRect.GetWorldCorners(positions);


                            //Determine the min and max of a bounding box that covers the icon
                            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
                            // Screen coordinates on screen are not negative, so zero works as the
                            // starting maximum.
                            Vector2 max = new Vector2(0f, 0f);
                            for (int i = 0; i < 4; ++i)
                            {
                                Vector3 position = hudCamera.WorldToScreenPoint(positions[i]);
                                min.x = Mathf.Min(min.x, position.x);
                                min.y = Mathf.Min(min.y, position.y);
                                max.x = Mathf.Max(max.x, position.x);
                                max.y = Mathf.Max(max.y, position.y);
                            }

                            if (Input.mousePosition.x >= min.x)
                            {
                                if (Input.mousePosition.y >= min.y)
                                {
                                    if (Input.mousePosition.x <= max.x)
                                    {
                                        if (Input.mousePosition.y <= max.y)
                                        {
                                            //Show Popup
                                            mapPopup.SetActive(true);
                                            var textBox = mapPopup.GetComponentInChildren<Text>();
                                            textBox.text = popupText;

                                            var mapPopupRect = mapPopup.GetComponent<RectTransform>();
                                            // The popup is placed below the icon by popupOffsetY
                                            // in world units.
                                            mapPopupRect.position = new Vector3(iconRect.position.x,
                                                iconRect.position.y - popupOffsetY,
                                                iconRect.position.z);

                                            icon.iconGO.transform.localScale = new Vector3(icon.iconGO.transform.localScale.x * iconSelectScale,
                                                icon.iconGO.transform.localScale.y * iconSelectScale,
                                                icon.iconGO.transform.localScale.z);

                                            popupIcon = icon;
                                            if(lastPopupIcon != popupIcon)
                                                AkSoundEngine.PostEvent(mapPopupAudioEvent, this.gameObject);

                                            // Only the first icon under the mouse gets the popup.
                                            break;
                                        }

                                    }

                                }

                            }

                        }

                    }
                }

            }
            lastPopupIcon = popupIcon;
        }


        // Every legend child is hidden first, so children beyond this frame's entry count stay
        // hidden.
        foreach (Transform legendEntry in legendEntries.transform)
        {
            legendEntry.gameObject.SetActive(false);
        }

        int legendIndex = 0;
        foreach (var entry in iconImages)
        {
            GameObject legend = legendEntries.transform.GetChild(legendIndex++).gameObject;

            if (legend != null)
            {
                legend.SetActive(true);
                legend.GetComponentInChildren<Image>().sprite
                    = entry.Value.sprite;
                legend.GetComponentInChildren<TextMeshProUGUI>().text
                    = ScriptLocalization.Get("Legend/" + entry.Key);
            }
            // The loop ends once every legend child has been used, with a warning.
            if(legendIndex >= legendEntries.transform.childCount)
            {
                Debug.LogWarning("Too many map legend entries (" + legendIndex + ")");
                break;
            }
        }

        RectTransform backgroundTransform = legendBackground.GetComponent<RectTransform>();
        // The background is scaled vertically by the entry count, so at scale 1 it is sized for
        // one entry; four entries give a scale of 4.
        backgroundTransform.localScale = new Vector3(1, legendIndex, 1);

        UpdateObjectives();

        if (Time.unscaledTime > modeEntryTime && FUI.getInstance() != null)
        {
            FUI.setProjection(1f, 1f, 0f, 0f, false, false);
            // Horizontal centre of a rect of that width placed against the right screen edge,
            // treating the rect width as pixels, converted to FUI units. Example: screen 1920,
            // rect 800 gives (1920 - 400) / 1920 ≈ 0.79 of FUI.width.
            float width = ((Screen.width - fullscreenUIPosition.rect.width + fullscreenUIPosition.rect.width / 2f) / Screen.width * FUI.width);
            if (FUI.drawButton(
                    "HUD/ExitMap",
                    null,
                    width,
                    FUI.height + exitLayoutPromptYOffset,
                    0.55f,
                    0.5f,
                    null,
                    mapExitButtonEnabled,
                    null,
                    null,
                    null,
                    null,
                    "Map"
                )
            )
            {
                closeMap();
            }
            // Re-enables the exit button once the map button is no longer held after a gamepad
            // open.
            if (!mapExitButtonEnabled && !vp_Input.GetButton("map"))
            {
                mapExitButtonEnabled = true;
            }
        }
    }

    /// <summary>
    /// Resets the player icon scale, since closing may cut the open bounce short, then returns to
    /// normal mode.
    /// </summary>
    private void closeMap(bool playAudio = true)
    {
        if(playAudio)
        {
            AkSoundEngine.PostEvent("Play_UI_Map_Turn_Off", this.gameObject);
        }
        System.GC.Collect();
        playerMapIcon.localScaleMultiplier = 1f;
        setMode(MODE.MODE_NORMAL);
    }

    /// <summary>
    /// Rebuilds the objective list every frame. All slots are hidden, then filled in order: custom
    /// objectives, the featured part, fuel, low power. Objectives past the last slot are dropped by
    /// addObjective.
    /// </summary>
    private void UpdateObjectives()
    {
        foreach (GameObject objectiveObject in objectiveObjects)
        {
            objectiveObject.SetActive(false);
        }
        
        foreach (ObjectiveInfo objectiveInfo in customObjectives)
        {
            addObjective(objectiveInfo.text, objectiveInfo.icon);
        }

        // A spoofed part takes precedence over the level's featured part. If the spoofed part is
        // already carried, the real featured part is shown instead when it is still missing.
        if(spoofFeaturedPart != null && inventory.missionInventory.Contains(spoofFeaturedPart) == false)
        {
            addObjective(spoofFeaturedPart.singularName.ToUpper(), spoofFeaturedPart.logIcon);
        }
        else if(featuredPart != null && inventory.missionInventory.Contains(featuredPart) == false)
        {
            addObjective(featuredPart.singularName.ToUpper(), featuredPart.logIcon);
        }

        // Needs LevelInfo.instance. Fuel is listed when the level does not opt out, no fuel units
        // are held, and the fuel type is not in the mission inventory.
        if (LevelInfo.instance.data.noFuelObjective == false && inventory.GetUnitCount("Fuel") < 1)
        {
            FL_UnitType fuelTankFull = inventory.GetUnitType("Fuel") as FL_UnitType;
            if (inventory.missionInventory.Contains(fuelTankFull) == false)
            {
                addObjective(fuelTankFull.singularName.ToUpper(), fuelTankFull.logIcon);
            }
        }
        
        if(PowerTerminal.powerState == PowerTerminal.PowerState.LOW)
        {
            addObjective(ScriptLocalization.Get("HUD/RestorePower"), powerIcon);
        }

        // Updated from both normal and map mode, since UpdateObjectives runs in both.
        objectiveBlinkControl.Update();
    }

    /// <summary>
    /// Per-frame update of everything in normal mode, in a fixed order: weapons, health, oxygen,
    /// radiation, module name, log, objectives, security, prompt, merits, pain, oil and caffeine.
    /// </summary>
    private void UpdateNormalMode()
    {
        if (death.activeSelf)
        {
            map.SetActive(false);
            ammo.SetActive(false);
        }
        else
        {
            // While the minimap blink runs it owns the map's active state; once it ends, the map
            // is forced back on.
            if(minimapBlinkControl.IsRunning())
            {
                minimapBlinkControl.Update();
            }
            else
            {
                map.SetActive(true);
            }

            ammo.SetActive(true);
            
            FL_UnitBankType weapon = playerEvent.CurrentWeaponUnitBankType.Get();
            if(weapon != null)
            {
                weaponNameText.text = weapon.singularName.ToUpper();

                // This local ammo hides the ammo GameObject field inside the weapon block. Outside
                // that block, as in the else branch below, ammo means the field.
                AmmoItem ammo = weapon.Unit as AmmoItem;
                if(ammo != null)
                {
                    if(ammo.HUDIcon != null)
                    {
                        ammoIcon.enabled = true;
                        ammoIcon.sprite = ammo.HUDIcon;
                    }
                    else
                    {
                        ammoIcon.enabled = false;
                    }
                }
                else
                {
                    ammoIcon.enabled = false;
                }

                Sprite weaponIconSprite = playerEvent.CurrentWeaponHUDIcon.Get();
                if(weaponIconSprite == null)
                    weaponIconSprite = weapon.HUDIcon;
                if(weaponIconSprite)
                {
                    weaponIcon.enabled = true;
                    weaponIcon.sprite = weaponIconSprite;
                }
                else
                {
                    weaponIcon.enabled = false;
                }

                if(ammo)
                {
                    ammoText.enabled = true;
                    // Weapon type 3, or a maximum of 999999 or more, shows loaded plus reserve as
                    // one number. Otherwise the counts are split: loaded 7 and reserve 24 show
                    // "07" and "024".
                    if(playerEvent.CurrentWeaponType.Get() == 3 || playerEvent.CurrentWeaponMaxAmmoCount.Get() >= 999999)
                    {
                        ammoText.text = (playerEvent.CurrentWeaponAmmoCount.Get() + playerEvent.CurrentWeaponClipCount.Get()).ToString("D2");
                        ammoInventoryText.enabled = false;
                    }
                    else
                    {
                        ammoText.text = playerEvent.CurrentWeaponAmmoCount.Get().ToString("D2");
                        ammoInventoryText.enabled = true;
                        ammoInventoryText.text =  playerEvent.CurrentWeaponClipCount.Get().ToString("D3");
                    }
                }
                else
                {
                    ammoText.enabled = false;
                    ammoInventoryText.enabled = false;
                }
            }
            else
            {
                ammo.SetActive(false);
            }
        }

        // Negative health shows as zero, rounded up: 42.3 shows "043".
        healthText.text = Mathf.CeilToInt(Mathf.Max(playerEvent.Health.Get(), 0f)).ToString("D3");
        // Red carries current health and green carries recent health, each as a fraction of max
        // plus extra health, clamped to 1 and raised to 1/2.2. Example: 25 of 100 gives about
        // 0.53.
        healthBar.color = new Color(
            Mathf.Pow(Mathf.Min(Mathf.Max(playerEvent.Health.Get(), 0f) / (playerEvent.MaxHealth.Get() + playerEvent.ExtraHealth.Get()), 1f), 1f / 2.2f),
            Mathf.Pow(Mathf.Min(playerEvent.RecentHealth.Get() / (playerEvent.MaxHealth.Get() + playerEvent.ExtraHealth.Get()), 1f), 1f / 2.2f),
            1f,
            1f);

        // Negative oxygen shows as zero. Example: 125.7 seconds shows "02:" and "05".
        oxygenMinutesText.text = Mathf.FloorToInt(Mathf.Max(playerEvent.Oxygen.Get(), 0f) / 60f).ToString("D2") + ":";
        oxygenSecondsText.text = Mathf.FloorToInt(Mathf.Max(playerEvent.Oxygen.Get(), 0f) % 60f).ToString("D2");
        oxygenBar.color = new Color(
            1f,
            1f,
            1f,
            Mathf.Max(playerEvent.OxygenCooldown.Get(), 0f));

        // The choking text blinks exactly while the oxygen supply is empty.
        if(playerEvent.IsEmpty.Get() && chokingBlinkControl.IsRunning() == false)
        {
            chokingBlinkControl.Start();
        }
        else if(playerEvent.IsEmpty.Get() == false && chokingBlinkControl.IsRunning())
        {
            chokingBlinkControl.End();
        }
        chokingBlinkControl.Update();

        if(SanitationTerminal.isProtected)
        {
            protectionParent.SetActive(true);
            radiationParent.SetActive(false);
        }
        else
        {
            protectionParent.SetActive(false);

            RadiationState radState = GetComponentInChildren<RadiationState>();
            if(radState != null && radState.radiationAmount > 0f)
            {
                radiationParent.SetActive(true);
                // Radiation amount times the rounded-up per-tick damage, scaled by the player's
                // radiation multiplier and the campaign difficulty multiplier. Example: amount 2,
                // damage 3, multiplier 1.5, difficulty 1 gives 2 * ceil(4.5) = 10, shown "010".
                float radiationTaken = radState.radiationAmount * Mathf.CeilToInt(radState.damageAmount * playerEvent.RadiationMultiplier.Get() * (Campaign.instance != null ? Campaign.instance.difficultyPlayerDamageMultipliers[(int)Campaign.instance.difficulty] : 1f));
                radiationText.text = Mathf.CeilToInt(radiationTaken).ToString("D3");
                radiationBar.color = new Color(Mathf.Pow(Mathf.Min(radiationTaken / playerEvent.MaxHealth.Get(), 1f), 1f / 2.2f), 0f, 1f, 1f);
            }
            else
            {
                radiationParent.SetActive(false);
            }
        }

        // The ship title takes precedence over module names for showShipDuration seconds after
        // startShowShipTime.
        if (startShowShipTime >= 0 && Time.time >= startShowShipTime && Time.time < startShowShipTime + showShipDuration)
        {
            moduleNameText.enabled = true;
            moduleNameText.text = shipType + " " + shipName;
        }
        else
        {
            if(roomTracker != null)
            {
                string moduleName = null;
                if(roomTracker.currentModule != null)
                {
                    moduleName = roomTracker.currentModule.moduleDisplayName;
                }
                // Empty names are ignored. A null name, when there is no current module, still
                // replaces the last name and ends the display.
                if( moduleName != string.Empty && moduleName != lastModuleName)
                {
                    lastModuleName = moduleName;
                    newModuleTime = Time.time;
                }
            }
            if(lastModuleName != null && (Time.time - newModuleTime) < moduleDisplayTime)
            {
                moduleNameText.enabled = true;
                // Types the name out at 20 characters per second: 0.35s after entering, a name
                // shows its first 7 characters.
                moduleNameText.text = lastModuleName.Substring(0, Mathf.Min(lastModuleName.Length, Mathf.FloorToInt((Time.time - newModuleTime) * 20f)));
            }
            else
            {
                moduleNameText.enabled = false;
            }
        }
        if(moduleNameText.enabled)
        {
            RectTransform rect = moduleNameText.GetComponent<RectTransform>();
            // When the radiation or protection readout is showing, the module name moves to twice
            // the radiation readout's height so they do not overlap.
            if(radiationParent.activeSelf || protectionParent.activeSelf)
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, radiationParent.GetComponent<RectTransform>().anchoredPosition.y * 2f);
            }
            else
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, radiationParent.GetComponent<RectTransform>().anchoredPosition.y);
            }
        }

        // Counts down pending delays in order and stops at the first entry whose delay has run
        // out, so at most one entry appears per frame and later entries do not count down in that
        // frame. Removing from the list is followed by the break, which ends the enumeration
        // before the list is stepped again.
        foreach (LogMessage logMessage in logMessageList)
        {
            logMessage.logInfo.preDelay -= Time.deltaTime;
            if(logMessage.logInfo.preDelay <= 0f)
            {
                if (logMessageDisplay.Count == 0 || Time.time - lastLogDisplayTime > logAddInterval)
                {
                    logMessageList.Remove(logMessage);
                    logMessageDisplay.Enqueue(logMessage);
                    logMessage.time = Time.time;

                    lastLogDisplayTime = logMessage.time;

                    // Needs at least one configured log box. The new entry is already queued, so
                    // the entry taken back here is the oldest one still shown.
                    if(logBoxes.Count == 0)
                    {
                        //Steal a log box from a log message that is still being displayed
                        LogMessage oldLogMessage = logMessageDisplay.Dequeue();
                        logBoxes.Add(oldLogMessage.logBox);
                        oldLogMessage.logBox.baseObject.SetActive(false);
                    }
                    logMessage.logBox = logBoxes[0];
                    logBoxes.RemoveAt(0);
                    logMessage.logBox.baseObject.SetActive(true);

                    logMessage.logBox.actionTextTMP.text = logMessage.logInfo.actionMsg != null? logMessage.logInfo.actionMsg.ToUpper() : string.Empty;
                    logMessage.logBox.objectTextTMP.text = logMessage.logInfo.objectMsg != null? logMessage.logInfo.objectMsg.ToUpper() : string.Empty;

                    logMessage.logBox.icon.sprite = logMessage.logInfo.image;
                    logMessage.logBox.icon.enabled = logMessage.logBox.icon.sprite != null;
                    logMessage.logBox.background.enabled = !logMessage.logInfo.isSpecial;
                    logMessage.logBox.specialBackground.enabled = logMessage.logInfo.isSpecial;
                    logMessage.logBox.starburst.enabled = logMessage.logInfo.isSpecial;
                    
                    // Scale image to 75%
                    if(logMessage.logBox.icon.sprite != null)
                    {
                        // The icon is reset to the sprite's native size, then shown at three
                        // quarters of it.
                        logMessage.logBox.icon.SetNativeSize();
                        logMessage.logBox.icon.rectTransform.localScale = new Vector3(.75f, .75f, .75f);
                    }

                    string audioEventName = logMessage.logInfo.audioEvent;
                    if(audioEventName != null && audioEventName != string.Empty)
                    {
                        AkSoundEngine.PostEvent(audioEventName, this.gameObject);
                    }
                }
                break;
            }
        }
        // Entries leave in display order, oldest first, once shown longer than logDisplayInterval,
        // and their rows go back to the pool.
        while (logMessageDisplay.Count > 0 && Time.time - logMessageDisplay.Peek().time > logDisplayInterval)
        {
            LogMessage oldestMessage = logMessageDisplay.Dequeue();
            logBoxes.Add(oldestMessage.logBox);
            oldestMessage.logBox.baseObject.SetActive(false);
        }
        // Stacks shown rows downward from zero, oldest on top: with logHeight 55, three rows sit
        // at 0, -55 and -110.
        float y = 0f;
        foreach (LogMessage logMessage in logMessageDisplay)
        {
            RectTransform rect = logMessage.logBox.baseObject.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, y);
            y -= logHeight;
        }

        UpdateObjectives();

        // Only a positive countdown decreases, so the -2 state stays fixed until a new message
        // changes it.
        if(securityDeactivateTimeRemaining > 0f)
        {
            securityDeactivateTimeRemaining -= Time.deltaTime;
        }
        if(securityDeactivateTimeRemaining > 0f)
        {
            securityDown.SetActive(true);
            securityAlert.SetActive(false);
            securityCountText.gameObject.SetActive(true);
            // Rounded up, so 3.2 seconds left shows "4".
            securityCountText.text = Mathf.CeilToInt(securityDeactivateTimeRemaining).ToString();
            securityText.text = ScriptLocalization.Get("HUD/SecurityDeactivated");
        }
        else if(securityDeactivateTimeRemaining == -2)
        {
            securityDown.SetActive(true);
            securityAlert.SetActive(false);
            securityCountText.gameObject.SetActive(false);
            securityText.text = ScriptLocalization.Get("HUD/SecurityDeactivated");
        }
        else
        {
            securityDown.SetActive(false);

            bool securityAlarmed = false;
            // The alarm shows while any active security robot on the security team exists.
            foreach (NPCController npcController in NPCController.all)
            {
                SecurityRobotController robotController = npcController as SecurityRobotController;
                if(robotController != null)
                {
                    if(robotController.team == NPCController.Team.SECURITY && robotController.isActive())
                    {
                        securityAlarmed = true;
                        break;
                    }
                }
            }

            //Check to alert the player that Security is giving chase.
            if(securityAlarmed)
            {
                securityAlert.SetActive(true);
                securityAlertText.text = ScriptLocalization.Get("HUD/SecurityAlarm");
            }
            else
            {
                securityAlert.SetActive(false);
            }
        }
        
        if(currentPrompt != null)
        {
            // The prompt layout is rebuilt when the prompt first appears or its text changes, and
            // left alone on other frames.
            if (promptBlinkControl.IsRunning() == false || promptText.text != currentPrompt.text)
            {

                promptText.rectTransform.anchoredPosition = new Vector3(0f, -4);
                promptText.text = currentPrompt.text;
                promptText.ForceMeshUpdate();

                Vector2 promptTextSize = promptText.GetPreferredValues();
                // The background is the text's preferred width plus 60 units of padding.
                promptBackground.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, promptTextSize.x + 60f);

                promptButtonImage.enabled = false;
                if(currentPrompt.action != null && RewiredUtils.hasActiveController())
                {
                    Texture promptButtonTexture = FUI.getInstance().controllerPromptsPrefab.getPromptTexture(currentPrompt.action);
                    if(promptButtonTexture != null)
                    {
                        float buttonPromptSize = promptButtonTexture.width * promptButtonImage.transform.localScale.x;

                        promptButtonImage.sprite = Sprite.Create(promptButtonTexture as Texture2D, new Rect(0, 0, promptButtonTexture.width, promptButtonTexture.height), new Vector2(promptButtonTexture.width / 2, promptButtonTexture.height / 2));
                        // With a button: the button sits left of the text centre, the text shifts
                        // right by a third of the button width, and the background grows by the
                        // full button width. Example: text 200 and button 32 give button x ≈
                        // -110.7, text x ≈ 10.7 and background 292.
                        float buttonX = (-promptTextSize.x / 2) - (buttonPromptSize / 3);

                        promptButtonImage.rectTransform.anchoredPosition = new Vector2(buttonX, 0);
                        promptButtonImage.enabled = true;
                        promptText.rectTransform.anchoredPosition = new Vector3(buttonPromptSize / 3, -4);

                        promptBackground.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, buttonPromptSize+ promptTextSize.x + 60f);
                    }
                }
            }

            if(promptBlinkControl.IsRunning() == false)
            {
                promptBlinkControl.Start();
            }

            prompt.SetActive(true);
            promptBlinkControl.Update();
        }
        else
        {
            if(promptBlinkControl.IsRunning())
            {
                promptBlinkControl.End();
            }
            prompt.SetActive(false);
        }

        // Steps the displayed count by one toward meritsChangeTo at most once per frame, every
        // meritsTick seconds. Increases post one sound per step, with a different final sound for
        // the last step. When the target is reached the animation ends and the counter stays up
        // for one more second.
        if(meritsChangeTo >= 0)
        {
            if(meritsChangeTo < meritsCurrentCount && newMeritsChange)
            {
                AkSoundEngine.PostEvent(meritsDecreaseStartEvent, this.gameObject);
            }
            newMeritsChange = false;
            meritsContainer.SetActive(true);
            if(Time.time >= meritsNextChangeTime)
            {
                if(meritsCurrentCount < meritsChangeTo)
                {
                    if(meritsCurrentCount + 1 == meritsChangeTo)
                    {
                        AkSoundEngine.PostEvent(meritsIncreaseFinalEvent, this.gameObject);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent(meritsIncreaseEvent, this.gameObject);
                    }
                    meritsCurrentCount++;
                }
                else if(meritsCurrentCount > meritsChangeTo)
                {
                    AkSoundEngine.PostEvent(meritsDecreaseEvent, this.gameObject);
                    meritsCurrentCount--;
                }

                if(meritsCurrentCount == meritsChangeTo)
                {
                    meritsChangeTo = -1;
                    displayMeritsUntilTime = Time.time + 1f;
                }
                else
                {
                    meritsNextChangeTime = Time.time + meritsTick;
                }
            }
            meritsText.text = meritsCurrentCount.ToString();
        }
        else if(Time.time < displayMeritsUntilTime)
        {
            meritsContainer.SetActive(true);
            meritsText.text = playerEvent.Merits.Get().ToString();
        }
        else
        {
            meritsContainer.SetActive(false);
        }

        // The pain flash fades from white to transparent over painDuration and hides the
        // oxygen-loss flash while it plays.
        if(lastPainTime >= 0f && Time.time < lastPainTime + painDuration)
        {
            pain.SetActive(true);
            painImage.color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0f), (Time.time - lastPainTime) / painDuration);
            oxygenLoss.SetActive(false);
        }
        else
        {
            pain.SetActive(false);
            if (lastOxygenLossTime >= 0f && Time.time < lastOxygenLossTime + oxygenLossDuration)
            {
                oxygenLoss.SetActive(true);
                oxygenLossImage.color = Color.Lerp(oxygenLossColor, new Color(oxygenLossColor.r, oxygenLossColor.g, oxygenLossColor.b, 0f), (Time.time - lastOxygenLossTime) / oxygenLossDuration);
            }
            else
            {
                oxygenLoss.SetActive(false);
            }
        }
        
        if(oilHit.gameObject.activeSelf)
        {
            // The hit splash lasts oilHitDuration from StartSlipping; a start time at or below
            // zero hides it at once.
            if(oilHitStartTime <= 0f || Time.time >= oilHitStartTime + oilHitDuration)
            {
                oilHit.gameObject.SetActive(false);
            }
        }
        if(playerEvent.IsOily.Get())
        {
            oilSplatter.gameObject.SetActive(true);
            oilSplatter.color = Color.white;
            oilDrips.gameObject.SetActive(!oilHit.gameObject.activeSelf);
            oilDrips.color = Color.white;
            if(oilDrips.gameObject.activeSelf)
            {
                // Remaining slip time. Once the hit splash is over, the drips slide down by up to
                // oilOffscreenPercent of the screen height. Example: duration 5, hit 0.2, 2.6s
                // left gives t = 0.5, a shift of 0.15 of the height (162 pixels at 1080). Both
                // offsets get the same value, so the rect moves without resizing.
                float startYTime = playerEvent.SlipEndTime.Get() - Time.time;
                if (startYTime > 0f && startYTime < OilZone.getDuration() - oilHitDuration)
                {
                    float t = 1f - ((startYTime - oilHitDuration) / (OilZone.getDuration() - oilHitDuration));
                    oilRect.offsetMax = new Vector2(0, -1 * Screen.height * oilOffscreenPercent * t);
                    oilRect.offsetMin = new Vector2(0, -1 * Screen.height * oilOffscreenPercent * t);
                }
                else
                {
                    oilRect.offsetMax = new Vector2(0, 0);
                    oilRect.offsetMin = new Vector2(0, 0);
                }
            }
            lastOilyTime = Time.time;
        }
        else if(lastOilyTime >= 0f && Time.time < lastOilyTime + oilFadeDuration)
        {
            oilSplatter.gameObject.SetActive(true);
            oilDrips.gameObject.SetActive(true);
            oilSplatter.color = new Color(1f, 1f, 1f, 1f - ((Time.time - lastOilyTime) / oilFadeDuration));
            oilDrips.color = new Color(1f, 1f, 1f, 1f - ((Time.time - lastOilyTime) / oilFadeDuration));
        }
        else
        {
            oilSplatter.gameObject.SetActive(false);
            oilDrips.gameObject.SetActive(false);
            lastOilyTime = -1f;
        }
        
        float caffeinateTime = playerEvent.RemainingCaffeinatedTime.Get();
        if (caffeinateTime > 0f)
        {
            caffeinated.gameObject.SetActive(true);

            // The icon blinks only within the last blinkCaffeinatedTime seconds of the effect.
            if(caffeinateTime <= blinkCaffeinatedTime && caffeinatedBlinkControl.IsRunning() == false)
            {
                caffeinatedBlinkControl.Start();
            }
            else if(caffeinateTime > blinkCaffeinatedTime && caffeinatedBlinkControl.IsRunning())
            {
                caffeinatedBlinkControl.End();
            }
            caffeinatedBlinkControl.Update();

            // Two-frame animation: each run starts on caffeinated1 and swaps sprites every
            // caffeinatedFrameDuration seconds.
            if (lastCaffeinatedFrameTime < 0f)
            {
                lastCaffeinatedFrameTime = Time.time;
                caffeinatedImage.sprite = caffeinated1;
            }
            else if (Time.time >= lastCaffeinatedFrameTime + caffeinatedFrameDuration)
            {
                lastCaffeinatedFrameTime = Time.time;
                if (caffeinatedImage.sprite == caffeinated1)
                    caffeinatedImage.sprite = caffeinated2;
                else
                    caffeinatedImage.sprite = caffeinated1;
            }
        }
        else
        {
            caffeinated.gameObject.SetActive(false);
            if(caffeinatedBlinkControl.IsRunning())
                caffeinatedBlinkControl.End();
            lastCaffeinatedFrameTime = -1f;
        }
    }
    #endregion

    #region Messages

    /// <summary>
    /// Uses the first inactive slot; objectiveTexts and objectiveIcons must line up index for index
    /// with objectiveObjects. When every slot is active the objective is not shown.
    /// </summary>
    protected void addObjective(string text, Sprite icon)
    {
        for (int i = 0; i < objectiveObjects.Length; ++i)
        {
            if (objectiveObjects[i].activeSelf == false)
            {
                objectiveTexts[i].text = text;
                objectiveIcons[i].sprite = icon;
                objectiveObjects[i].SetActive(true);
                return;
            }
        }
    }

    protected void OnMessage_AddObjective(ObjectiveInfo info)
    {
        this.customObjectives.Add(info);
    }

    protected void OnMessage_RemoveObjective(string text)
    {
        // Removes every custom objective whose text matches, not only the first one.
        this.customObjectives.RemoveAll((ObjectiveInfo x) => x.text == text);
    }

    protected virtual MODE OnValue_HUDMode
    {
        get
        {
            return getMode();
        }
        set
        {
            setMode(value);
        }
    }

    protected virtual OVERLAY_MODE OnValue_OverlayMode
    {
        get
        {
            return overlayMode;
        }
        set
        {
            setOverlayMode(value);
        }
    }

    /// <summary>
    /// The entry is only queued here; UpdateNormalMode applies preDelay and logAddInterval before
    /// showing it.
    /// </summary>
    protected void OnMessage_LogMessage(LogInfo info)
    {
        LogMessage logMessage = new LogMessage();
        logMessage.logInfo = info;
        logMessageList.Add(logMessage);
    }


    protected void OnMessage_Prompt(string promptText)
    {
        // No action means the prompt is drawn without a controller button.
        this.currentPrompt = new PromptData(promptText, null);
    }

    protected void OnMessage_PromptWithButton(PromptData prompt)
    {
        this.currentPrompt = prompt;
    }

    protected void OnMessage_ClearPrompt()
    {
        this.currentPrompt = null;
    }
    #endregion

    /// <summary>
    /// Pairs queued log content with its display start time and the row lent to it while shown.
    /// </summary>
    protected class LogMessage
    {
        public LogInfo logInfo;
        public float time;
        public LogBox logBox;
    }

    public class ObjectiveInfo
    {
        public string text;
        public Sprite icon;

        public ObjectiveInfo(string text, Sprite icon)
        {
            this.text = text;
            this.icon = icon;
        }
    }

    public class PromptData
    {
        public string text;
        public string action;

        public PromptData(string text, string action)
        {
            this.text = text;
            this.action = action;
        }
    }

    protected void OnMessage_BlinkMinimap(float duration)
    {
        // A negative duration blinks until End is called; otherwise it stops and restores the
        // minimap after that many seconds.
        minimapBlinkControl.Start(duration);
    }

    public UnityEngine.GameObject normalModeObject;
    public GameObject layoutModeObject;

    public Camera worldCamera;
    public Camera hudCamera;

    [Header("Weapons")]

    public GameObject ammo;

    public TextMeshProUGUI weaponNameText;
    public TextMeshProUGUI ammoText;
    public Image ammoIcon;
    public TextMeshProUGUI ammoInventoryText;
    public Image weaponIcon;

    [Header("Health")]

    public Text healthText;
    public Image healthBar;

    [Header("Oxygen")]
    
    public Text oxygenMinutesText;
    public Text oxygenSecondsText;
    public Image oxygenBar;
    public TextMeshProUGUI chokingTextMesh;

    public BlinkControl chokingBlinkControl;

    [Header("Radiation")]
    
    public GameObject radiationParent;
    public Text radiationText;
    public Image radiationBar;
    public GameObject protectionParent;

    private CampaignLocation currentLocation;

    public PartItem spoofFeaturedPart = null;

    /// <summary>
    /// Blinks the objectives for 5 seconds, but only when the spoofed part actually changes.
    /// </summary>
    protected void OnMessage_SpoofFeaturedPart(PartItem partItem)
    {
        if(spoofFeaturedPart != partItem)
        {
            spoofFeaturedPart = partItem;
            objectiveBlinkControl.Start(5);
        }
    }


    #region Interacts
    protected Color getInteractColor(InteractInfo.INTERACT_TYPE type)
    {
        switch(type)
        {
        case InteractInfo.INTERACT_TYPE.HACK:
            return hackColor;
        case InteractInfo.INTERACT_TYPE.NOT_POSSIBLE:
            return notPossibleColor;
        default:
            return useColor;
        }
    }

    protected string getInteractAudioEvent(InteractInfo.INTERACT_TYPE type)
    {
        switch(type)
        {
        case InteractInfo.INTERACT_TYPE.HACK:
            return interactHoverHack;
        case InteractInfo.INTERACT_TYPE.NOT_POSSIBLE:
            return interactHoverNotPossible;
        default:
            return interactHoverUse;
        }
    }

    /// <summary>
    /// A null info hides both interact boxes and forgets the target. Otherwise both boxes are sized
    /// to their text's preferred size around the text centre, plus padding: 30 by 60 for the main
    /// box and 30 by 20 for the follow-up box.
    /// </summary>
    protected virtual void OnMessage_InteractInfo(InteractInfo interactInfo)
    {
        if (interactInfo != null)
        {
            interactText.text = interactInfo.interactText;
            interactText.ParseInputText();
            Bounds bounds = interactText.bounds;
            Vector2 size = interactText.GetPreferredValues();

            // A button image is shown only for gamepad input when the interact is possible, and
            // the text width is widened to make room for it.
            if(FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD
                && interactInfo.interactType != InteractInfo.INTERACT_TYPE.NOT_POSSIBLE)
            {
                Texture promptButtonTexture = FUI.getInstance().controllerPromptsPrefab.getPromptTexture("Interact");
                if(promptButtonTexture != null)
                {
                    interactButtonImage.sprite = Sprite.Create(promptButtonTexture as Texture2D, new Rect(0, 0, promptButtonTexture.width, promptButtonTexture.height), new Vector2(promptButtonTexture.width / 2, promptButtonTexture.height / 2));
                    interactButtonImage.enabled = true;
                    size.x += interactWithButtonExtraTextWidth;
                    interactText.margin = new Vector4(interactWithButtonLeftMargin, 0, interactWithButtonRightMargin, 0);
                }
            }
            else
            {
                interactButtonImage.enabled = false;
                interactText.alignment = TextAlignmentOptions.Center;
                interactText.margin = new Vector4(0, 0, 0, 0);
            }

            Vector2 center = bounds.center;
            bounds.SetMinMax(new Vector3(center.x-size.x * 0.5f, center.y-size.y * 0.5f, bounds.min.z),
                             new Vector3(center.x+size.x * 0.5f, center.y+size.y * 0.5f, bounds.max.z));

            RectTransform containerRect = interactContainer.GetComponent<RectTransform>();
            containerRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bounds.size.x+30f);
            containerRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bounds.size.y+60f);

            interactBoxPolygon.color = getInteractColor(interactInfo.interactType);
            interactBoltPolygon.color = getInteractColor(interactInfo.interactType);

            interactContainer.SetActive(true);

            if(interactInfo.followupText != null && interactInfo.followupText != string.Empty)
            {
                interactInfoText.text = interactInfo.followupText;
                interactInfoText.ParseInputText();
                bounds = interactInfoText.bounds;
                size = interactInfoText.GetPreferredValues();

                center = bounds.center;
                bounds.SetMinMax(new Vector3(center.x-size.x * 0.5f, center.y-size.y * 0.5f, bounds.min.z),
                                new Vector3(center.x+size.x * 0.5f, center.y+size.y * 0.5f, bounds.max.z));

                containerRect = interactInfoContainer.GetComponent<RectTransform>();
                containerRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bounds.size.x+30f);
                containerRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bounds.size.y+20f);

                interactInfoContainer.SetActive(true);
            }
            else
            {
                interactInfoContainer.SetActive(false);
            }

            // Any merit cost keeps the merits counter visible for at least 0.1s past each message,
            // so it stays up while the interact is shown.
            if(interactInfo.meritCost != 0)
            {
                displayMeritsUntilTime = Mathf.Max(displayMeritsUntilTime, Time.time + 0.1f);
            }

            // The hover sound plays once per new target object, not on every message for the same
            // target.
            if(m_interactInfo == null || interactInfo.interactObject != m_interactInfo.interactObject)
            {
                AkSoundEngine.PostEvent(getInteractAudioEvent(interactInfo.interactType), this.gameObject);
            }

            m_interactInfo = interactInfo;
        }
        else
        {
            interactContainer.SetActive(false);
            interactInfoContainer.SetActive(false);
            m_interactInfo = null;
        }
    }
    #endregion

    #region Overlays
    protected virtual void OnMessage_OverlayInfo(OverlayInfo overlayInfo)
    {
        setOverlayMode(OVERLAY_MODE.OVERLAY_MODAL, overlayInfo.text);
    }
    #endregion

    #region Security
    protected virtual void OnMessage_SecurityDeactivate(float time)
    {
        securityDeactivateTimeRemaining = time;
    }
    #endregion

    #region Pause and Lock
    protected virtual void OnMessage_TogglePauseFullscreenMap()
    {
        pauseFullscreenMap = !pauseFullscreenMap;
    }
        
    /// <summary>
    /// Map modes pause only while pauseFullscreenMap is set; disabled mode always pauses, and
    /// otherwise a modal overlay decides. Uses the stored mode, so hideCheat does not affect it.
    /// </summary>
    public virtual bool wantPause()
    {
        if(((mode == MODE.MODE_FULLSCREEN_MAP
            || mode == MODE.MODE_HACKED_MACHINE
            || mode == MODE.MODE_MAP_MACHINE)
                && pauseFullscreenMap)
            || mode == MODE.MODE_DISABLED)
        {
            return true;
        }
        else
        {
            return overlayMode == OVERLAY_MODE.OVERLAY_MODAL;
        }
    }

    public bool wantLockCursor()
    {
        return mode == MODE.MODE_NORMAL && overlayMode != OVERLAY_MODE.OVERLAY_MODAL;
    }
    #endregion

    protected virtual void OnMessage_CharacterTrait(CharacterTrait trait)
    {

    }

    /// <summary>
    /// Starts the count from startCount, after the increase or decrease delay. The tick shrinks
    /// when the gap exceeds 5: a gap of 25 with a default of 0.1 gives 0.1 / 20 = 0.005s, though
    /// the count still moves at most one step per frame. A gap of 6 or less uses the default tick.
    /// </summary>
    protected virtual void OnMessage_ShowChangeMerits(FL_FPPlayerEventHandler.MeritChange meritChange)
    {
        this.meritsCurrentCount = meritChange.startCount;
        this.meritsChangeTo = meritChange.endCount;
        this.meritsNextChangeTime = Time.time + (this.meritsChangeTo > this.meritsCurrentCount ? this.meritsIncreaseDelay : this.meritsDecreaseDelay);
        this.meritsTick = this.meritsDefaultTick / Mathf.Max(Mathf.Abs(this.meritsCurrentCount - this.meritsChangeTo) - 5, 1);
        this.newMeritsChange = true;
    }

    protected virtual void OnMessage_HUDDamageFlash(vp_DamageInfo damageInfo)
    {
        // Null or zero damage neither flashes nor advances the mirroring.
        if(damageInfo == null || damageInfo.Damage == 0f) return;

        // From the second hit on, each hit mirrors the overlay in turn: x, then y, then both, then
        // back to normal.
        if (lastPainTime >= 0f)
        {
            switch (painPhase)
            {
            case PainPhase.ONE:
                painRect.localScale = new Vector3(-1f, 1f, 1f);
                painPhase = PainPhase.TWO;
                break;
            case PainPhase.TWO:
                painRect.localScale = new Vector3(1f, -1f, 1f);
                painPhase = PainPhase.THREE;
                break;
            case PainPhase.THREE:
                painRect.localScale = new Vector3(-1f, -1f, 1f);
                painPhase = PainPhase.FOUR;
                break;
            case PainPhase.FOUR:
                painRect.localScale = new Vector3(1f, 1f, 1f);
                painPhase = PainPhase.ONE;
                break;
            }
        }

        lastPainTime = Time.time;
    }

    protected virtual void OnMessage_OxygenLossFlash(Transform source)
    {
            lastOxygenLossTime = Time.time;
    }

    /// <summary>
    /// Starts the short oil hit splash; UpdateNormalMode hides it after oilHitDuration.
    /// </summary>
    protected virtual void OnMessage_StartSlipping()
    {
        oilHit.gameObject.SetActive(true);
        oilHitStartTime = Time.time;
    }
}
