/*
 * Runs the post-mission debrief page. Start sorts the player's mission inventory into a junk
 * container and five side containers (major parts, fuel, food, warp, torpedo), lays them out, and
 * works out each item's arrival delay, stow or recycle delay, and target on the profile display.
 * Each frame LateUpdate updates the items, moves the state on when their animations finish, draws
 * every panel and handles the single next button. setState skips phases that have nothing to
 * animate. On FINISHED it clears the mission inventory and saves the campaign. The state runs
 * UNSEEN, POPULATING, POPULATED, STOWING, STOWED, RECYCLING, FINISHED, and onArriveAt starts it.
 */
using UnityEngine;
using System.Collections.Generic;

using I2.Loc;
using Code.UI;
using FrostweepGames.Plugins.GoogleCloud.TextToSpeech.Examples;
using Wise;

public class DebriefV2 : MonoBehaviour, IPageNavigateListener {

    /// <summary>
    /// Set in Start and cleared in OnDisable, but only while it still points at this component.
    /// </summary>
    public static DebriefV2 instance;

    /// <summary>
    /// The states go in order. The next button moves one step at a time, while setState can jump
    /// over a phase whose item group is empty.
    /// </summary>
    public enum State {
        UNSEEN,
        POPULATING,
        POPULATED,
        STOWING,
        STOWED,
        RECYCLING,
        FINISHED,
    }

    [Header("Layout")]

    public TMPro.TextMeshPro regularFont;
    public TMPro.TextMeshPro emphasisFont;

    public Color profileHighlight;
    public Color profileShadow;

    public Texture titleBackground;
    public Color titleBackgroundColor;
    public TMPro.TextMeshPro titleFont;
    public float titleDrop;

    public Texture sideIllustration;
    public TMPro.TextMeshPro sideIllustrationTextFont;
    public float sideIllustrationTextX;
    public float sideIllustrationTextY;
    public float sideIllustrationTextWidth;
    public float sideIllustrationTextHeight;

    public Texture stowIllustration;
    public Texture recycleIllustration;
    public Texture exitIllustration;

    public Vector2 nextPageButtonOffset;

    public TMPro.TextMeshPro salvageTitleFont;
    public Vector2 salvageTitleOffset;

    [Header("Side Containers")]

    public Sprite sideContainerBackground;
    public Color majorPartBackground;
    public Color coreResourceBackground;

    public Vector2 sideContainerSize;
    public float sideContainerTopMargin;
    public float sideContainerBottomMargin;
    public float sideContainerLeftMarginSmall;
    public float sideContainerLeftMarginLarge;
    public float sideContainerInnerMargin;
    public float sideContainerInnerSpacing;
    public float sideContainerInnerDrop;
    public float sideContainerTitledInnerDrop;
    public Vector2 sideContainerTitleOffset;

    [Header("Junk Container")]

    public Texture mainBackground;
    public Color mainBackgroundColor;
    public float mainBackgroundDrop;

    public float junkAreaLeft;
    public float junkAreaRight;
    public float junkAreaTop;
    public float junkAreaBottom;

    public float junkGroupSpacing;
    public float junkGroupMargin;
    public float junkGroupLineHeight;

    public float itemLabelXOffset = -3.0f;
    public float itemGroupLabelDrop = 58.0f;

    [Header("Salvage Items")]

    public float itemLabelDrop;
    public float itemArrivalTime;
    public float itemArrivalDelay;
    public float itemArrivalDelayHalflife = 5.0f;
    public float itemArrivalVert;
    public float itemArrivalMaxHoriz;

    public float itemStowTime;
    /// <summary>
    /// Base gap between two items stowed from the same container. It halves every
    /// itemStowDelayHalflife items.
    /// </summary>
    public float itemStowDelay;
    public float itemStowDelayHalflife = 5.0f;
    public float itemRecycleDelay;
    public float itemRecycleDelayHalflife = 5.0f;
    /// <summary>
    /// Extra gap added before each non-empty core container after the first, so the containers stow
    /// one after another.
    /// </summary>
    public float containerProcessDelay;

    public RecycleEffect recycleEffect;

    /// <summary>
    /// Starts as UNSEEN, the first enum value. setState resets stateTime to zero and LateUpdate
    /// adds the frame time to it.
    /// </summary>
    private State state;
    private float stateTime;

    private PageManager pageManager;
    [HideInInspector]
    public ProfileDisplay profileDisplay;

    private SalvageItemContainer junkSalvageContainer;
    private SalvageItemContainer majorPartSalvageContainer;
    private SalvageItemContainer fuelSalvageContainer;
    private SalvageItemContainer foodSalvageContainer;
    private SalvageItemContainer warpSalvageContainer;
    private SalvageItemContainer torpedoSalvageContainer;

    /// <summary>
    /// allSalvageContainers holds the junk container plus the side containers.
    /// coreSalvageContainers holds only the side containers, in slot order, and that order sets the
    /// stow sequence.
    /// </summary>
    private List<SalvageItemContainer> allSalvageContainers = new List<SalvageItemContainer>();
    private List<SalvageItemContainer> coreSalvageContainers = new List<SalvageItemContainer>();

    /// <summary>
    /// salvageItems lists core items first and junk last. coreSalvageItems is the same list without
    /// the junk.
    /// </summary>
    private List<SalvageItem> salvageItems = new List<SalvageItem>();
    private List<SalvageItem> coreSalvageItems = new List<SalvageItem>();

    /// <summary>
    /// Computed once in Start, in a 1920x1080 layout space.
    /// </summary>
    private float titleLeft;
    private float titleRight;
    private float titleTop;
    private float titleBottom;

    private float mainPanelLeft;
    private float mainPanelRight;
    private float mainPanelTop;
    private float mainPanelBottom;

    private void Start() {
        instance = this;
        pageManager = GetComponent<PageManager>();
        // Turned off so this component drives drawing: LateUpdate calls pageManager.draw itself
        // each frame.
        pageManager.drawsSelf = false;
        profileDisplay = pageManager.getProfileDisplay();

        // The title spans from four gutters past the profile display to four gutters before the
        // side illustration. Its height scales titleBackground to that width and keeps the aspect
        // ratio. For example, a 400x100 texture over an 800-wide span is 200 tall, plus half a
        // gutter.
        titleLeft = pageManager.getProfileDisplay().width + FUI.gutter * 4.0f;
        titleRight = 1920.0f - sideIllustration.width - FUI.gutter * 4.0f;
        titleTop = FUI.gutter * 0.5f;
        titleBottom = titleBackground.height * ((titleRight - titleLeft) / titleBackground.width) + FUI.gutter * 0.5f;

        mainPanelLeft = pageManager.getProfileDisplay().width + FUI.gutter * 4.0f;
        mainPanelRight = 1920.0f - sideIllustration.width - FUI.gutter * 4.0f;
        // The main panel starts one gutter below the title and runs to half a gutter above the
        // bottom edge.
        mainPanelTop = titleBottom + FUI.gutter;
        mainPanelBottom = 1080.0f - FUI.gutter * 0.5f;

        // Centered at mainPanelRight minus half the background width, so its right edge meets the
        // panel's right edge. Vertically it sits at the panel's middle, moved down by
        // mainBackgroundDrop.
        junkSalvageContainer = new JunkSalvageItemContainer(
            mainPanelRight - mainBackground.width * 0.5f, (mainPanelTop + mainPanelBottom) * 0.5f + mainBackgroundDrop, mainBackgroundColor, mainBackground.width, mainBackground.height,
            junkAreaLeft, junkAreaRight, junkAreaTop, junkAreaBottom);
        allSalvageContainers.Add(junkSalvageContainer);

        // The post-increment gives the major-part container slot 0 and the torpedo container slot
        // 4. That slot order sets both the vertical position and the order of
        // coreSalvageContainers.
        int sideIndex = 0;
        majorPartSalvageContainer = makeSideSalvageContainer(sideIndex++, majorPartBackground, null);
        fuelSalvageContainer = makeSideSalvageContainer(sideIndex++, coreResourceBackground, "fuel");
        foodSalvageContainer = makeSideSalvageContainer(sideIndex++, coreResourceBackground, "food");
        warpSalvageContainer = makeSideSalvageContainer(sideIndex++, coreResourceBackground, "warp");
        torpedoSalvageContainer = makeSideSalvageContainer(sideIndex++, coreResourceBackground, "torpedo");

        PlayerPersistence persistence = PlayerPersistence.instance;
        FL_PlayerInventory inventory = persistence.GetComponent<FL_PlayerInventory>();

        List<FL_UnitType> missionInventory = inventory.missionInventory;
        foreach (FL_UnitType unit in missionInventory) {
            //Set any "guaranteed unique" tutorial location to completed
            var startBiome = Campaign.instance.tutorialLocations.Find(x => x.completed == false && x.guaranteedItem == unit) ;
            if (startBiome != null) {
                startBiome.completed = true;
            }
            // Parts go by isMajor. Other units go by their salvage type name. A unit whose name is
            // none of the four cases leaves container null, so it gets no SalvageItem and is never
            // shown.
            SalvageItemContainer container = null;
            PartItem partItem = unit as PartItem;
            if (partItem != null) {
                if(partItem.isMajor()) {
                    container = majorPartSalvageContainer;
                } else {
                    container = junkSalvageContainer;
                }
            } else {
                switch(unit.getSalvageType().name) {
                    case "Fuel":
                        container = fuelSalvageContainer;
                        break;
                    case "Food":
                        container = foodSalvageContainer;
                        break;
                    case "Warp":
                        container = warpSalvageContainer;
                        break;
                    case "Torpedo":
                        container = torpedoSalvageContainer;
                        break;
                }
            }

            if (container != null) {
                SalvageItem salvageItem = new SalvageItem(unit);
                container.addItem(salvageItem);
            }
        }

        // Layout has to wait until every item has been added, because each container arranges its
        // full item list.
        foreach (SalvageItemContainer container in allSalvageContainers) {
            container.layoutForItems();
        }

        // coreSalvageItems is copied before the junk items are appended, so it holds only
        // side-container items.
        salvageItems.AddRange(majorPartSalvageContainer.items);
        salvageItems.AddRange(fuelSalvageContainer.items);
        salvageItems.AddRange(foodSalvageContainer.items);
        salvageItems.AddRange(warpSalvageContainer.items);
        salvageItems.AddRange(torpedoSalvageContainer.items);
        coreSalvageItems.AddRange(salvageItems);
        salvageItems.AddRange(junkSalvageContainer.items);

        float arrivalDelay = 0.0f;
        // Each item's delay is the running sum of increments that halve every
        // itemArrivalDelayHalflife items. With itemArrivalDelay 0.2 and halflife 5, item 1 waits
        // 0.2 and the step at item 5 is 0.1. The total never goes above about 0.2 / (1 - 0.5^0.2)
        // ≈ 1.55 seconds.
        for (int si = 0; si < salvageItems.Count; ++si) {
            salvageItems[si].arrivalDelay = arrivalDelay;
            arrivalDelay += itemArrivalDelay * Mathf.Pow(0.5f, si / itemArrivalDelayHalflife);
        }

        float itemProcessDelay = 0.0f;
        bool firstContainerProcessed = false;
        // One delay counter runs across all core containers, so a later container stows only after
        // the earlier ones. Empty containers are skipped and add no gap.
        for (int ci = 0; ci < coreSalvageContainers.Count; ++ci) {
            SalvageItemContainer container = coreSalvageContainers[ci];

            if (container.items.Count == 0) continue;

            // firstContainerProcessed becomes true only once an item has been scheduled. So the
            // container gap goes before the second and later non-empty containers, never before
            // the first.
            if (ci != 0 && firstContainerProcessed) {
                itemProcessDelay += containerProcessDelay;
            }

            for (int i = 0; i < container.items.Count; ++i) {

                // The first item of each container adds nothing. The exponent uses i - 1, so the
                // second item gets the full itemStowDelay and later gaps halve from there.
                if (i != 0) {
                    itemProcessDelay += itemStowDelay * Mathf.Pow(0.5f, (i - 1) / itemStowDelayHalflife);
                }

                SalvageItem item = container.items[i];
                item.setProcessState(State.STOWING);
                item.processDelay = itemProcessDelay;

                // i is the item's index inside its own container. The profile display turns the
                // salvage type and that index into a landing slot and a tab.
                item.setTargetPosition(profileDisplay.getItemTargetX(item.unit.getSalvageType(), i), profileDisplay.getItemTargetY(item.unit.getSalvageType(), i));
                item.processTargetTab = profileDisplay.getItemTargetTab(item.unit.getSalvageType());
                firstContainerProcessed = true;
            }
        }

        // Recycling starts only after stowing ends, so junk delays count again from zero.
        itemProcessDelay = 0.0f;
        for (int i = 0; i < junkSalvageContainer.items.Count; ++i) {

            if (i != 0) {
                itemProcessDelay += itemRecycleDelay * Mathf.Pow(0.5f, (i - 1) / itemRecycleDelayHalflife);
            }

            SalvageItem item = junkSalvageContainer.items[i];
            item.setProcessState(State.RECYCLING);
            item.processDelay = itemProcessDelay;

            // Junk holds only non-major PartItems, so the cast holds. Each item flies toward the
            // slot for the unit type of its first destruct component, and that list needs at least
            // one entry or the indexing throws.
            FL_UnitType salvageType = ((PartItem)item.unit).destructComponents[0].componentItem;
            item.setTargetPosition(profileDisplay.getItemTargetX(salvageType, i), profileDisplay.getItemTargetY(salvageType, i));
            item.processTargetTab = profileDisplay.getItemTargetTab(salvageType);
        }
    }

    /// <summary>
    /// Even slots use the small left margin and odd slots the large one, which staggers the
    /// containers. Slot tops split the space between the margins into quarters, so slot 0 sits at
    /// the top margin and slot 4 at the bottom margin. For example, with 800 usable, slot 2 is 400
    /// down.
    /// </summary>
    private SideSalvageItemContainer makeSideSalvageContainer(int index, Color color, string title) {
        SideSalvageItemContainer container = new SideSalvageItemContainer(
            mainPanelLeft + (index % 2 == 0 ? sideContainerLeftMarginSmall : sideContainerLeftMarginLarge),
            mainPanelTop + sideContainerTopMargin + (mainPanelBottom - mainPanelTop - sideContainerTopMargin - sideContainerBottomMargin) * index / 4.0f,
            color, sideContainerSize.x, sideContainerSize.y, title);
        coreSalvageContainers.Add(container);
        allSalvageContainers.Add(container);
        return container;
    }

    /// <summary>
    /// The identity check keeps a newer instance from being cleared by an older one that is being
    /// disabled.
    /// </summary>
    private void OnDisable() {
        if(instance == this) instance = null;
    }

    protected void LateUpdate() {
        // The && parts bind tighter than ||. The whole frame, drawing included, is skipped until
        // all scenes are loaded, no load screen is loading, and the page has scrolled to within 2
        // units of rest.
        if(!PageManager.master.allScenesLoaded || LoadScreen.hasInstance && LoadScreen.instance.isLoading || pageManager != null && Mathf.Abs(pageManager.scroll) >= 2.0f) return;

        // Items update before the completion checks, so those checks see this frame's progress.
        foreach (SalvageItem item in salvageItems) {
            item.update();
        }

        stateTime += Time.deltaTime;

        switch(state) {
            case State.POPULATING: {
                bool finished = true;
                foreach (SalvageItem item in salvageItems) {
                    if (item.arrival < 1.0f) {
                        finished = false;
                        break;
                    }
                }
                if(finished) {
                    setState(State.POPULATED);
                }
                break;
            }
            // Only core items count here. Junk items are waited on in RECYCLING.
            case State.STOWING: {
                bool finished = true;
                foreach (SalvageItem item in coreSalvageItems) {
                    if (item.getProcessProgress() < 1.0f) {
                        finished = false;
                        break;
                    }
                }
                if(finished) {
                    setState(State.STOWED);
                }
                break;
            }
            case State.RECYCLING: {
                bool finished = true;
                foreach (SalvageItem item in junkSalvageContainer.items) {
                    if (item.getProcessProgress() < 1.0f) {
                        finished = false;
                        break;
                    }
                }
                if(finished) {
                    setState(State.FINISHED);
                }
                break;
            }
        }

        // The highlight and shadow colors are set again every frame, right before the page manager
        // draws.
        ProfileDisplay profile = pageManager.getProfileDisplay();
        profile.highlightColor = profileHighlight;
        profile.shadowColor = profileShadow;

        pageManager.draw(true);

        //Left title
        float left = titleLeft;
        float right = titleRight;
        float top = titleTop;
        float bottom = titleBottom;

        FUI.setClipRect((left + right) * 0.5f, (top + bottom) * 0.5f, right - left, bottom - top);
        FUI.drawTexture(titleBackground, (left + right) * 0.5f, (top + bottom) * 0.5f, titleBackgroundColor, right - left, bottom - top);
        FUI.drawString(titleFont, ScriptLocalization.Get("Debrief/Title"), "debrief-title", (left + right) * 0.5f, (top + bottom) * 0.5f + titleDrop, right - left - 64.0f, bottom - top - 32.0f);

        // Right big panel

        left = FUI.width - FUI.gutter * 3.0f - sideIllustration.width;
        // The side illustration panel is anchored three gutters from the right edge and stops
        // above the strip kept for the button illustration.
        right = FUI.width - FUI.gutter * 3.0f;
        top = FUI.gutter * 0.5f;
        bottom = FUI.height - exitIllustration.height - FUI.gutter * 1.5f;

        FUI.setClipRect((left + right) * 0.5f, (top + bottom) * 0.5f, right - left, bottom - top);
        FUI.drawTexture(sideIllustration, (left + right) * 0.5f, (top + bottom) * 0.5f);
        FUI.drawString(sideIllustrationTextFont, ScriptLocalization.Get("Debrief/Side Illustration Text"), "debrief-side-text",
            sideIllustrationTextX, sideIllustrationTextY, sideIllustrationTextWidth, sideIllustrationTextHeight);

        //Back

        top = FUI.height - exitIllustration.height - FUI.gutter * 0.5f;
        // The button strip reuses the side panel's left and right and takes the bottom
        // exitIllustration-height band.
        bottom = FUI.height - FUI.gutter * 0.5f;

        // The next page is used only in FINISHED, to borrow its button labels.
        PageManager next = pageManager.getNext();

        string nextButton = null;
        string nextSubButton = null;
        string nextAudio = "Accept1";
        Texture nextIllustration = null;
        bool nextActive = true;

        // In the animated states the button shows the coming step's label but is disabled. In
        // FINISHED with no next page, the labels stay null and only the exit illustration changes.
        switch(state) {
            case State.POPULATING: {
                nextButton = "Debrief/StowButtonLabel";
                nextSubButton = "Debrief/StowButtonSubLabel";
                nextIllustration = stowIllustration;
                nextActive = false;
                break;
            }
            case State.POPULATED: {
                nextButton = "Debrief/StowButtonLabel";
                nextSubButton = "Debrief/StowButtonSubLabel";
                nextIllustration = stowIllustration;
                break;
            }
            case State.STOWING: {
                nextButton = "Debrief/StowButtonLabel";
                nextSubButton = "Debrief/StowButtonSubLabel";
                nextIllustration = stowIllustration;
                nextActive = false;
                break;
            }
            case State.STOWED: {
                nextButton = "Debrief/RecycleButtonLabel";
                nextSubButton = "Debrief/RecycleButtonSubLabel";
                nextIllustration = recycleIllustration;
                break;
            }
            case State.RECYCLING: {
                nextButton = "Debrief/RecycleButtonLabel";
                nextSubButton = "Debrief/RecycleButtonSubLabel";
                nextIllustration = recycleIllustration;
                nextActive = false;
                break;
            }
            case State.FINISHED: {
                if(next != null) {
                    nextButton = next.getNextLabel();
                    nextSubButton = next.getNextSubLabel();
                    nextAudio = "Next Page";
                }
                nextIllustration = exitIllustration;
                break;
            }
        }

        FUI.setClipRect((left + right) * 0.5f, (top + bottom) * 0.5f, right - left, bottom - top);
        FUI.drawTexture(nextIllustration, (left + right) * 0.5f, (top + bottom) * 0.5f);
        FUI.clearClipRect();
        bool nextClicked = FUI.drawButton(
            nextButton, nextSubButton,
            FUI.width - FUI.gutter * 3.0f + nextPageButtonOffset.x,
            FUI.height - FUI.gutter * 0.5f + nextPageButtonOffset.y, 1.0f, 1.0f,
            pressSound: nextAudio,
            enabled: nextActive);

        // Each press moves one state forward. setState may then carry on through empty phases, for
        // example STOWED straight to FINISHED when there is no junk.
        if (nextClicked) {
            switch(state) {
                case State.POPULATING: {
                    setState(State.POPULATED);
                    break;
                }
                case State.POPULATED: {
                    setState(State.STOWING);
                    break;
                }
                case State.STOWING: {
                    setState(State.STOWED);
                    break;
                }
                case State.STOWED: {
                    setState(State.RECYCLING);
                    break;
                }
                case State.RECYCLING: {
                    // Recycle effects are cleared before the page finishes, so none stay on screen
                    // when recycling is cut short.
                    clearRecycleEffects();
                    setState(State.FINISHED);
                    break;
                }
                case State.FINISHED: {
                    // Only FINISHED hands control back to the page manager.
                    pageManager.onNextButton();
                    break;
                }
            }
        }

        //Middle panel

        left = mainPanelLeft;
        right = mainPanelRight;
        top = mainPanelTop;
        bottom = mainPanelBottom;

        FUI.setClipRect((left + right) * 0.5f, (top + bottom) * 0.5f, right - left, bottom - top);
        // The black fill, the junk container, the salvage title and then the side containers are
        // drawn in that order, so each layer covers the one before it.
        FUI.drawColor(Color.black, (left + right) * 0.5f, (top + bottom) * 0.5f, right - left, bottom - top);
        junkSalvageContainer.draw();

        // French uses titleFont with a fixed offset and size instead of salvageTitleFont and
        // salvageTitleOffset.
        if (LocalizationManager.CurrentLanguage.Contains("French")) {
            FUI.drawString(titleFont, ScriptLocalization.Get("Debrief/Salvage Title"), "debrief-salvage-title-fr", (left + right) * 0.5f-320, (top + bottom) * 0.5f - 400.0f, 512, 64);
        }
        else {
            FUI.drawString(salvageTitleFont, ScriptLocalization.Get("Debrief/Salvage Title"), "debrief-salvage-title",
                (left + right) * 0.5f + salvageTitleOffset.x, (top + bottom) * 0.5f + salvageTitleOffset.y, right - left, bottom - top);
        }
        foreach (SalvageItemContainer container in coreSalvageContainers) {
            container.draw();
        }

        // Item bodies draw without clipping, so items can leave the main panel on their way to the
        // profile. The lower late pass is clipped to the panel, and the upper late pass draws last
        // with no clipping.
        FUI.clearClipRect();
        foreach (SalvageItem item in salvageItems) {
            item.draw();
        }

        FUI.setClipRect((left + right) * 0.5f, (top + bottom) * 0.5f, right - left, bottom - top);
        foreach (SalvageItem item in salvageItems) {
            item.drawLateLower();
        }

        FUI.clearClipRect();
        foreach (SalvageItem item in salvageItems) {
            item.drawLateUpper();
        }

        // Dialogs draw last so they sit above the whole debrief.
        DialogManager.instance.Draw();
    }

    /// <summary>
    /// True exactly in the three states that wait for item animations.
    /// </summary>
    protected bool inAnimState() {
        return state == State.POPULATING || state == State.STOWING || state == State.RECYCLING;
    }

    public void onNavigateTo() {
        WiseGlobal.instance.GetComponent<WiseMusic>().CheckMusic();
        WiseGlobal.instance.GetComponent<WiseMusic>().SetPageState(WiseMusic.PAGE_STATE.DEBRIEF);
    }
    /// <summary>
    /// Only the first arrival starts populating. Coming back later keeps the current state.
    /// </summary>
    public void onArriveAt() {
        if (state == State.UNSEEN) {
            setState(State.POPULATING);
        }

        // Runs on every arrival, whatever the state.
        CampaignDialog.instance.onArriveAtDebrief();
    }
    public void onLeave() {
    }

    public State getState() {
        return state;
    }

    /// <summary>
    /// Can call itself to skip empty phases: with no items at all, POPULATING ends at FINISHED at
    /// once, and with only junk, POPULATED goes on to STOWED. The default branch shares
    /// POPULATING's check, so UNSEEN also jumps to FINISHED when nothing was salvaged. stateTime is
    /// reset after any nested call returns.
    /// </summary>
    public void setState(State newState) {
        state = newState;
        switch (state) {
            case State.POPULATING:
            default: {
                if(salvageItems.Count == 0) {
                    setState(State.FINISHED);
                }
                break;
            }
            case State.POPULATED: {
                if(coreSalvageItems.Count == 0) {
                    setState(State.STOWED);
                }
                break;
            }
            case State.STOWING: {
                break;
            }
            case State.STOWED: {
                if(junkSalvageContainer.items.Count == 0) {
                    setState(State.FINISHED);
                }
                break;
            }
            case State.RECYCLING: {
                break;
            }
            case State.FINISHED: {
                // Clears the same list Start read and then saves the campaign, so a later debrief
                // starts from an empty inventory.
                PlayerPersistence persistence = PlayerPersistence.instance;
                FL_PlayerInventory inventory = persistence.GetComponent<FL_PlayerInventory>();
                List<FL_UnitType> missionInventory = inventory.missionInventory;
                missionInventory.Clear();
                Campaign.instance.Save(null);
                break;
            }
        }
        stateTime = 0.0f;
    }

    /// <summary>
    /// Called when recycling is cut short. It goes over every item, core ones included.
    /// </summary>
    public void clearRecycleEffects() {
        foreach (SalvageItem salvageItem in salvageItems) {
            salvageItem.clearRecycleEffect();
        }
    }
}
