/*
 * Runs a scripted tutorial sequence as a linear state machine over the Phase enum. Trigger zones,
 * interactions, input events and finished dialog lines move currentPhase forward. setPhase runs
 * the entry actions of a phase, such as dialog, prompts, music and spawns, and then records it.
 * Timed steps go through delayPhase, which holds one pending phase; Update applies it when its
 * time arrives, but only if it is still ahead of the current phase. Each prompt carries a tag in
 * currentPromptTag, so clearPrompt removes only the prompt it owns. Player death leads into the
 * Death phases, which end by handing off to campaign progression.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class ColdOpenMission : Mission {
    /// <summary>
    /// Declaration order matters because the trigger, interaction, Update and input handlers
    /// compare phases with &lt; and &gt;=, so a new phase must go at its place in the sequence.
    /// </summary>
    public enum Phase {
        Start_Delay,
        Start_1,
        Start_2,
        Start_3,
        Start_4,
        MapInstruct_Delay,
        MapInstruct,
        Supply_Delay,
        Supply_1,
        Supply_2,
        CombatWarning,
        MinimapInstruct_1,
        MinimapInstruct_2,
        ContainerInstruct,
        ContainerOpened,
        ReturnSTEV_1,
        ReturnSTEV_2,
        Danger_1,
        Danger_2,
        Danger_3,
        Docked_1,
        Docked_2,
        Ambush,
        Death_Delay,
        Death_1,
        Death_2,
        End
    }

    public Phase currentPhase;
    /// <summary>
    /// Time.time at which nextPhase should be applied; -1 means nothing is pending. Only one
    /// delayed phase is held, so a later delayPhase call replaces an earlier pending one.
    /// </summary>
    protected float nextPhaseTime;
    private Phase nextPhase;
    /// <summary>
    /// One-shot markers that keep the open and unlock prompts from being shown again after their
    /// zone was entered or their panel was used.
    /// </summary>
    private HashSet<string> flags = new HashSet<string>();
    public TORVATRA.DMMapIcon playerArrowIcon;
    /// <summary>
    /// Tag of the last prompt shown; clearPrompt compares against it so that clearing an older tag
    /// cannot remove a newer prompt.
    /// </summary>
    private string currentPromptTag = string.Empty;

    public PartItem objectivePart;
    public TORVATRA.DMMapIcon cubesArrowIcon;
    public TORVATRA.DMMapIcon exitArrowIcon;

    public Door secureDoor;
    /// <summary>
    /// Set when the hack panel with a nonzero cost is used; from then on the exit zone no longer
    /// shows its prompt.
    /// </summary>
    private bool openedSecureDoor;

    public PirateController piratePrefab;
    public GameObject pirate1Spawn;
    public GameObject pirate2Spawn;

    public GameObject stev;

    /// <summary>
    /// Destroys the GameObject of any previously registered mission so that only this one stays
    /// registered.
    /// </summary>
    protected override void Awake() {
        if (instance != null) {
            Destroy(instance.gameObject);
        }

        instance = this;
        hasInstance = true;
    }

    protected override void Start() {
        base.Start();
        // Clears any pending timer before the first phase schedules its own.
        nextPhaseTime = -1;
        setPhase(Phase.Start_Delay);
        // Holds the player's minimum health at 1 until the Ambush phase sets it to 0.
        playerEvent.MinHealth.Set(1);
        // Parents the arrow icon to the player with worldPositionStays false, then zeroes its
        // local position so it sits on the player.
        playerArrowIcon.transform.SetParent(playerEvent.gameObject.transform, false);
        playerArrowIcon.transform.localPosition = new Vector3(0, 0, 0);

        // The first object tagged Exit Button is hidden here and shown again in Docked_1; if none
        // is found, stev keeps whatever was assigned before.
        GameObject[] stevarr = GameObject.FindGameObjectsWithTag("Exit Button");
        if (stevarr.Length > 0) {
            stev = stevarr[0];
            stev.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces the literal KEY in the prompt with the key currently bound to action, looked up
    /// under "Key/" plus the key code. If GetSafe returns empty, the raw key code text is used
    /// instead. For example, a binding whose keyCode prints as E with no Key/E entry turns "Press
    /// KEY" into "Press E". When no map is found, the text is shown unchanged.
    /// </summary>
    private void showRemappedPrompt(string prompt, string tag, string action) {
        Rewired.ActionElementMap map = RewiredUtils.getCurrentMap(action);
        if (map != null) {
            string keyCode = map.keyCode.ToString();
            string localizedKey = ScriptLocalization.GetSafe("Key/" + keyCode);
            if (localizedKey == string.Empty) {
                localizedKey = keyCode;
            }

            showPrompt(prompt.Replace("KEY", localizedKey), tag);
        } else {
            showPrompt(prompt, tag);
        }
    }

    /// <summary>
    /// Without an action the text goes out as a plain prompt; with one, the HUD gets PromptData
    /// pairing the text with that action. The tag is recorded in both cases.
    /// </summary>
    private void showPrompt(string prompt, string tag, string action = null) {
        if (action == null) {
            playerEvent.Prompt.Send(prompt);
        } else {
            playerEvent.PromptWithButton.Send(new FL_NewHUD.PromptData(prompt, action));
        }
        currentPromptTag = tag;
    }

    /// <summary>
    /// Clears the HUD prompt only when the caller's tag is the last one shown; currentPromptTag
    /// itself is left unchanged.
    /// </summary>
    private void clearPrompt(string tag) {
        if (currentPromptTag == tag) {
            playerEvent.ClearPrompt.Send();
        }
    }

    /// <summary>
    /// Callback passed to every ShowDialog call. It chains phases when a line finishes and is keyed
    /// on currentPhase, not on tag. Phases missing from this switch wait for a trigger,
    /// interaction, input or timer instead.
    /// </summary>
    public void onDialogEnd(string tag) {
        switch (currentPhase) {
            case Phase.Start_1:
                setPhase(Phase.Start_2);
                break;
            case Phase.Start_2:
                // Start_2 waits one second before Start_3, which Update applies.
                delayPhase(Phase.Start_3, 1.0f);
                break;
            case Phase.Start_3:
                setPhase(Phase.Start_4);
                break;
            case Phase.Supply_1:
                setPhase(Phase.Supply_2);
                break;
            case Phase.CombatWarning:
                // The crouch prompt appears only after the warning line ends, and only if the
                // player is not already crouching; onStartCrouch or ContainerInstruct clears it.
                if (!playerEvent.Crouch.Active) {
                    // Gamepad prompts use their own localized text and pass the action along,
                    // while keyboard prompts substitute the bound key.
                    if (FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD) {
                        showPrompt(ScriptLocalization.Get("Mission/CrouchController"), "crouch", "Crouch");
                    } else {
                        showRemappedPrompt(ScriptLocalization.Get("Mission/Crouch"), "crouch", "Crouch");
                    }
                }
                break;
            case Phase.MinimapInstruct_1:
                setPhase(Phase.MinimapInstruct_2);
                break;
            case Phase.ReturnSTEV_1:
                setPhase(Phase.ReturnSTEV_2);
                break;
            case Phase.Danger_1:
                setPhase(Phase.Danger_2);
                break;
            case Phase.Docked_1:
                setPhase(Phase.Docked_2);
                break;
            case Phase.Death_1:
                setPhase(Phase.Death_2);
                break;
            // The last death line ends the mission: the arrow icon is detached and destroyed, and
            // then the damage handler progresses the campaign.
            case Phase.Death_2:
                setPhase(Phase.End);
                playerArrowIcon.transform.SetParent(null);
                Destroy(playerArrowIcon.gameObject);
                playerEvent.gameObject.GetComponent<FL_PlayerDamageHandler>().ProgressCampaignAfterDeath(1);
                break;
        }
    }

    /// <summary>
    /// Runs the entry actions for phase and only then stores it, so the entry actions still see the
    /// previous currentPhase.
    /// </summary>
    private void setPhase(Phase phase) {
        switch (phase) {
            // Delay phases only schedule their successor; Update applies it once the time arrives.
            case Phase.Start_Delay:
                delayPhase(Phase.Start_1, 1.0f);
                break;
            case Phase.Start_1:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Opening_1_BACS", 
                    ScriptLocalization.Get("Dialog/Opening_1_BACS"), 
                    onDialogEnd);
                break;
            case Phase.Start_2:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Opening_2_BACS",
                    ScriptLocalization.Get("Dialog/Opening_2_BACS"),
                    onDialogEnd);
                break;
            case Phase.Start_3:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Opening_3_BACS",
                    ScriptLocalization.Get("Dialog/Opening_3_BACS"),
                    onDialogEnd);
                break;
            case Phase.Start_4:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Opening_4_BACS",
                    ScriptLocalization.Get("Dialog/Opening_4_BACS"),
                    onDialogEnd);

                // At the last opening line, objectivePart is sent to the HUD as the featured part.
                playerEvent.SpoofFeaturedPart.Send(objectivePart);
                break;
            case Phase.MapInstruct_Delay:
                // Six seconds separate the sting from the map instructions; the timer is dropped
                // if the phase has already reached MapInstruct by then.
                delayPhase(Phase.MapInstruct, 6.0f);
                AkSoundEngine.PostEvent("Play_Cold_Open_Sting", base.gameObject);
                break;
            case Phase.MapInstruct:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Directions_1_BACS",
                    ScriptLocalization.Get("Dialog/Directions_1_BACS"),
                    onDialogEnd);

                if (FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD) {
                    showPrompt(ScriptLocalization.Get("Mission/TabMapController"), "tabMap", "Map");
                } else {
                    showRemappedPrompt(ScriptLocalization.Get("Mission/TabMap"), "tabMap", "Map");
                }
                break;
            case Phase.Supply_Delay:
                delayPhase(Phase.Supply_1, 2.0f);
                break;
            case Phase.Supply_1:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Supply_1_BACS",
                    ScriptLocalization.Get("Dialog/Supply_1_BACS"),
                    onDialogEnd);
                break;
            case Phase.Supply_2:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Supply_2_BACS",
                    ScriptLocalization.Get("Dialog/Supply_2_BACS"),
                    onDialogEnd);
                break;
            case Phase.MinimapInstruct_1:
                // Entering the minimap area retires the map prompt, but only if it is still the
                // current prompt.
                clearPrompt("tabMap");
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Minimap_1_BACS",
                    ScriptLocalization.Get("Dialog/Minimap_1_BACS"),
                    onDialogEnd);
                break;
            case Phase.MinimapInstruct_2:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Minimap_2_BACS",
                    ScriptLocalization.Get("Dialog/Minimap_2_BACS"),
                    onDialogEnd);
                playerEvent.BlinkMinimap.Send(5.0f);
                break;
            case Phase.CombatWarning:
                // The cubes arrow is destroyed on reaching the combat warning, which the zone
                // check allows only once.
                Destroy(cubesArrowIcon.gameObject);
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_CombatWarning_1_BACS",
                    ScriptLocalization.Get("Dialog/CombatWarning_1_BACS"),
                    onDialogEnd);
                break;
            case Phase.ContainerInstruct:
                clearPrompt("crouch");
                // The loot prompts pass no action, so both are sent as plain text.
                if (FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD) {
                    showPrompt(ScriptLocalization.Get("Mission/RightClickLootController"), "loot");
                } else {
                    showPrompt(ScriptLocalization.Get("Mission/RightClickLoot"), "loot");
                }
                break;
            case Phase.ContainerOpened:
                clearPrompt("loot");
                // The exit arrow is initialised only after looting, and ReturnSTEV_1 follows two
                // seconds later.
                exitArrowIcon.Init();
                delayPhase(Phase.ReturnSTEV_1, 2.0f);
                break;
            case Phase.ReturnSTEV_1:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_STEV_1_BACS",
                    ScriptLocalization.Get("Dialog/STEV_1_BACS"),
                    onDialogEnd);
                break;
            case Phase.ReturnSTEV_2:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_STEV_2_BACS",
                    ScriptLocalization.Get("Dialog/STEV_2_BACS"),
                    onDialogEnd);

                if (FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD) {
                    showPrompt(ScriptLocalization.Get("Mission/STEVMapController"), "STEVMap", "Map");
                } else {
                    showRemappedPrompt(ScriptLocalization.Get("Mission/STEVMap"), "STEVMap", "Map");
                }
                break;
            case Phase.Danger_1:
                clearPrompt("STEVMap");
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Danger_1_BACS",
                    ScriptLocalization.Get("Dialog/Danger_1_BACS"),
                    onDialogEnd);
                // Forces the music into pirate and engaged combat states and sets
                // disableStateUpdate; nothing in this class sets it back.
                WiseMusic music = WiseGlobal.instance.GetComponent<WiseMusic>();
                music.SetPirateState(true);
                music.SetCombatState(WiseMusic.COMBAT_STATE.ENGAGED, false);
                music.disableStateUpdate = true;
                break;
            case Phase.Danger_2:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Danger_2_BACS",
                    ScriptLocalization.Get("Dialog/Danger_2_BACS"),
                    onDialogEnd);

                // If the player is already running, the run prompt is skipped and Danger_3 is
                // entered at once; otherwise onStartRun moves on to Danger_3 later.
                if (!playerEvent.Run.Active) {
                    if (FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD) {
                        showPrompt(ScriptLocalization.Get("Mission/RunController"), "run", "Run");
                    } else {
                        showRemappedPrompt(ScriptLocalization.Get("Mission/Run"), "run", "Run");
                    }
                } else {
                    setPhase(Phase.Danger_3);
                }
                break;
            case Phase.Danger_3:
                clearPrompt("run");
                break;
            case Phase.Docked_1:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Docked_1_BACS",
                    ScriptLocalization.Get("Dialog/Docked_1_BACS"),
                    onDialogEnd);
                AkSoundEngine.PostEvent("Play_Cold_Open_Pirates_Docking", base.gameObject);
                playerEvent.CameraBombShake.Send(1.0f);


                // Shows the object that Start hid, if one was found.
                if (stev != null) {
                    stev.SetActive(true);
                }
                break;
            case Phase.Docked_2:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.LiHua,
                    "Play_Dialog_Docked_2_LiHua",
                    ScriptLocalization.Get("Dialog/Docked_2_LiHua"),
                    onDialogEnd);
                break;
            case Phase.Ambush:
                // Locks the secure door and spawns one pirate at each of the two spawn points,
                // both set to ignore difficulty.
                secureDoor.setIsLocked(true);

                PirateController pirate = Instantiate(piratePrefab, pirate1Spawn.transform.position, pirate1Spawn.transform.rotation);
                pirate.ignoreDifficulty = true;

                pirate = Instantiate(piratePrefab, pirate2Spawn.transform.position, pirate2Spawn.transform.rotation);
                pirate.ignoreDifficulty = true;

                // Ends the minimum-health floor set in Start.
                playerEvent.MinHealth.Set(0);

                break;
            case Phase.Death_Delay:
                // Loops over a copy rather than the live collection while every NPC is moved to
                // the player team, then waits deathDelay seconds before Death_1.
                List<NPCController> allCopy = new List<NPCController>(NPCController.all);
                foreach (NPCController npc in allCopy) {
                    npc.setTeam(NPCController.Team.PLAYER, false);
                }

                delayPhase(Phase.Death_1, deathDelay);
                break;
            case Phase.Death_1:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Death_1_BACS",
                    ScriptLocalization.Get("Dialog/Death_1_BACS"),
                    onDialogEnd);
                break;
            case Phase.Death_2:
                DialogManager.instance.ShowDialog(
                    DialogManager.Speaker.BACS,
                    "Play_Dialog_Death_2_BACS",
                    ScriptLocalization.Get("Dialog/Death_2_BACS"),
                    onDialogEnd);
                break;
        }

        currentPhase = phase;
    }

    /// <summary>
    /// Routes interactions by the interactable's type; only the container and terminal branches are
    /// limited by phase.
    /// </summary>
    public override void onInteraction(FL_Interactable interactable) {
        base.onInteraction(interactable);

        if (interactable as DoorPanel != null) {
            clearPrompt("open");
            flags.Add("openPrompt");
        } else if (interactable as HackPanelButton != null) {
            HackPanelButton panel = interactable as HackPanelButton;
            // A first hack level with cost 0 marks the unlock panel; any positive cost marks the
            // secure exit panel, which stops the exit prompt.
            if (panel.hackPanel.hackLevelData[0].cost > 0) {
                clearPrompt("exit");
                openedSecureDoor = true;
            } else {
                clearPrompt("unlock");
                flags.Add("unlockPrompt");
            }
        } else if (currentPhase == Phase.ContainerInstruct && interactable as ContainerButton != null && interactable.name == "PrinterContainerButton") {
            setPhase(Phase.ContainerOpened);
        } else if (currentPhase < Phase.Supply_1 && (interactable as TerminalButton != null)) {
            setPhase(Phase.Supply_Delay);
        }
    }
        
    /// <summary>
    /// Each branch needs the zone name and the local player's layer. The lower bounds on
    /// currentPhase make every zone fire once and never move backwards. The branches form an
    /// else-if chain, so at most one runs per call; the exit check after the chain is separate.
    /// </summary>
    public override void onTriggerEnter(string name, Collider collider) {
        base.onTriggerEnter(name, collider);

        // All zones are ignored while the phase is still Start_Delay, the first second before the
        // opening dialog.
        if (currentPhase <= Phase.Start_Delay) return;

        if (!flags.Contains("openPrompt") && collider.gameObject.layer == FL_Layer.LocalPlayer && name == "OpenPromptZone") {
            if (FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD) {
                showPrompt(ScriptLocalization.Get("Mission/RightClickOpenController"), "open");
            } else {
                showPrompt(ScriptLocalization.Get("Mission/RightClickOpen"), "open");
            }
            flags.Add("openPrompt");
        } else if (!flags.Contains("unlockPrompt") && collider.gameObject.layer == FL_Layer.LocalPlayer && name == "UnlockPromptZone") {
            if (FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD) {
                showPrompt(ScriptLocalization.Get("Mission/RightClickAuthController"), "unlock");
            } else {
                showPrompt(ScriptLocalization.Get("Mission/RightClickAuth"), "unlock");
            }
        } else if (currentPhase < Phase.MapInstruct_Delay && collider.gameObject.layer == FL_Layer.LocalPlayer && name == "MapPromptZone") {
            setPhase(Phase.MapInstruct_Delay);
        } else if (currentPhase < Phase.CombatWarning && collider.gameObject.layer == FL_Layer.LocalPlayer && name == "CombatWarningPromptZone") {
            setPhase(Phase.CombatWarning);
        } else if (currentPhase < Phase.MinimapInstruct_1 && collider.gameObject.layer == FL_Layer.LocalPlayer && name == "MinimapPromptZone") {
            setPhase(Phase.MinimapInstruct_1);
        } else if (currentPhase < Phase.ContainerInstruct && collider.gameObject.layer == FL_Layer.LocalPlayer && name == "ContainerPromptZone") {
            setPhase(Phase.ContainerInstruct);
        } else if (currentPhase < Phase.Danger_1 && currentPhase >= Phase.ContainerOpened && collider.gameObject.layer == FL_Layer.LocalPlayer && name == "DangerPromptZone") {
            setPhase(Phase.Danger_1);
        } else if (currentPhase < Phase.Docked_1 && currentPhase >= Phase.ContainerOpened && collider.gameObject.layer == FL_Layer.LocalPlayer && name == "DockedPromptZone") {
            setPhase(Phase.Docked_1);
        } else if (currentPhase < Phase.Ambush && collider.gameObject.layer == FL_Layer.LocalPlayer && name == "AmbushPromptZone") {
            setPhase(Phase.Ambush);
        }

        // Once the container is opened, the exit prompt can reappear on each entry until the
        // secure panel is used.
        if (currentPhase >= Phase.ContainerOpened && collider.gameObject.layer == FL_Layer.LocalPlayer && name == "ExitPromptZone" && !openedSecureDoor) {
            showPrompt(ScriptLocalization.Get("Mission/ExitPrompt"), "exit");
        }
    }

    /// <summary>
    /// For example, a delay of 2 at Time.time 10 sets nextPhaseTime to 12.
    /// </summary>
    private void delayPhase(Phase phase, float delay) {
        nextPhaseTime = Time.time + delay;
        nextPhase = phase;
    }

    private void Update() {
        // The pending phase is skipped if the mission has already reached or passed it.
        // nextPhaseTime is reset either way, so each timer fires once.
        if (nextPhaseTime >= 0 && Time.time >= nextPhaseTime) {
            if (nextPhase > currentPhase) {
                setPhase(nextPhase);
            }
            nextPhaseTime = -1;
        }
    }

    /// <summary>
    /// Opening the fullscreen map clears either map prompt. It checks the tag directly, so it works
    /// for both tags at once.
    /// </summary>
    public override void onHUDMode(FL_NewHUD.MODE mode) {
        base.onHUDMode(mode);

        if (mode == FL_NewHUD.MODE.MODE_FULLSCREEN_MAP) {
            if (currentPromptTag == "tabMap" || currentPromptTag == "STEVMap") {
                playerEvent.ClearPrompt.Send();
            }
        }
    }

    /// <summary>
    /// Starting to run matters only while the run prompt of Danger_2 is pending.
    /// </summary>
    public override void onStartRun() {
        if (currentPhase == Phase.Danger_2) {
            setPhase(Phase.Danger_3);
        }
    }

    public override void onStartCrouch() {
        clearPrompt("crouch");
    }

    /// <summary>
    /// Takes over player death: it stops each listed player action, notifies NPCs, shows the HUD
    /// death object and starts the death phases.
    /// </summary>
    public override bool handleDeath(FL_PlayerDamageHandler damageHandler) {
        playerEvent.Run.Stop(0);
        playerEvent.Jump.Stop(0);
        playerEvent.Crouch.Stop(0);
        playerEvent.Zoom.Stop(0);
        playerEvent.Attack.Stop(0);
        playerEvent.Reload.Stop(0);
        playerEvent.Climb.Stop(0);
        playerEvent.Interact.Stop(0);

        damageHandler.notifyNPCsOfDeath();
        playerEvent.GetComponent<FL_NewHUD>().death.SetActive(true);
        setPhase(Phase.Death_Delay);
        return true;
    }

    /// <summary>
    /// Seconds between Death_Delay and Death_1.
    /// </summary>
    public float deathDelay = 3.0f;

    /// <summary>
    /// Uses the same boundary as hideUI, so from Death_Delay on, input is blocked and the UI is
    /// hidden together.
    /// </summary>
    public override bool allowGameplayInput() {
        return currentPhase < Phase.Death_Delay;
    }

    public override bool hideUI() {
        return currentPhase >= Phase.Death_Delay;
    }
}
