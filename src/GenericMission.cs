/*
 * Runs in-level tutorial prompts and BACS or pirate dialog as a small phase machine on top of the
 * Mission hooks. Game events arrive through the overridden callbacks. Each callback either starts
 * a phase at once through setPhase or schedules one through delayPhase, and Update fires that
 * single pending phase once its time has passed. Every dialog's end callback returns to
 * onDialogEnd, which maps the current phase to its follow-up, so a chain such as Sentinels_1,
 * Sentinels_2, None plays without further input. CampaignDialog flags stop each one-off line from
 * being triggered again, while localFlags only record which HUD prompt this instance is showing so
 * that a later event can clear it.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using Rewired;

public class GenericMission : Mission
{
    /// <summary>
    /// The phase whose dialog was started last. onDialogEnd reads it to choose the follow-up, and
    /// it drops back to None at the end of a chain. Start only queues the Sentinels intro while it
    /// is None.
    /// </summary>
    public Phase currentPhase;
    /// <summary>
    /// nextPhase and nextPhaseTime together hold one pending delayed phase. A second delayPhase
    /// call before the first fires overwrites it rather than queueing both.
    /// </summary>
    private Phase nextPhase;
    /// <summary>
    /// Time.time at which Update fires nextPhase. A negative value means nothing is pending.
    /// </summary>
    private float nextPhaseTime;
    /// <summary>
    /// Time.time at which Update clears the HUD prompt. A negative value means no timed clear is
    /// pending.
    /// </summary>
    private float clearPromptTime;

    public TutorialMission currentTutorial;
    /// <summary>
    /// The weapon item type onActivateWeapon compares against. Activating any weapon of another
    /// type counts as having switched weapons.
    /// </summary>
    public vp_ItemType pistolType;

    /// <summary>
    /// Cached in Start and read by onTryExit and onContainerPickup for fuel and item counts.
    /// </summary>
    private FL_PlayerInventory inventory;

    public enum TutorialMission
    {
        None,
        Tutorial1,
        Tutorial2,
        Tutorial3
    }

    public enum Phase
    {
        None,
        Start_Delay,
        Sentinels_1,
        Sentinels_2,
        Screw_1,
        Screw_2,
        LowFuel_1,
        NeedBuzz_1,
        GotFuel_1,
        GotBuzz_1,
        Leave_1,
        PirateEntry_1,
        PirateEntry_2,
        PowerOut_1,
    };
    /// <summary>
    /// Prompt markers for this mission instance only. They are separate from the campaign-wide
    /// flags and say which prompt is currently on screen so the matching event can clear it.
    /// </summary>
    public HashSet<string> localFlags = new HashSet<string>();

    /// <summary>
    /// Only the first mission in the scene survives; a later copy destroys its GameObject. A
    /// campaign level's tutorial index 0, 1 or 2 maps to Tutorial1, Tutorial2 or Tutorial3, and any
    /// other index leaves None. With no campaign location, a level whose ship class is "Tutorial
    /// Ship" counts as Tutorial1.
    /// </summary>
    protected override void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            currentTutorial = TutorialMission.None;
            if (Campaign.instance != null && Campaign.instance.currentLocation != null)
            {
                LevelCampaignLocation level = (Campaign.instance.currentLocation as LevelCampaignLocation);
                switch (level.levelInstance.tutorial)
                {
                    case 0:
                        currentTutorial = TutorialMission.Tutorial1;
                        break;
                    case 1:
                        currentTutorial = TutorialMission.Tutorial2;
                        break;
                    case 2:
                        currentTutorial = TutorialMission.Tutorial3;
                        break;
                }
            }
            else if (LevelInfo.instance != null && LevelInfo.instance.data.shipClass == "Tutorial Ship")
            {
                currentTutorial = TutorialMission.Tutorial1;
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        // playerEvent resolves lazily from PlayerPersistence.instance, so that instance has to be
        // set by the time Start runs.
        inventory = playerEvent.GetComponent<FL_PlayerInventory>();

        // Both timers start disarmed, so Update does nothing until delayPhase or a timed prompt
        // arms one.
        nextPhaseTime = -1.0f;
        clearPromptTime = -1.0f;

        // At most one opening event is chosen, in priority order. First comes the Sentinels intro
        // when its flag is unset and no phase is active, then the pirate intro when the level has
        // pirate spawners, then either the weapon-switch prompt or the low-power dialog.
        if (!CampaignDialog.isFlagSet("Sentinels") && currentPhase == Phase.None)
        {
            delayPhase(Phase.Sentinels_1, 1.0f);
        }
        else if (Campaign.instance != null && Campaign.instance.getCurrentLevelInstance() != null && Campaign.instance.getCurrentLevelInstance().pirateSpawnerCount > 0 && !CampaignDialog.isFlagSet("PirateEntry"))
        {
            delayPhase(Phase.PirateEntry_1, 1.0f);
        }
        else
        {
            FL_WeaponHandler weaponHandler = playerEvent.GetComponent<FL_WeaponHandler>();
            if (weaponHandler.getActiveWeaponCount() > 1 && !CampaignDialog.isFlagSet("SwitchWeapon"))
            {
                // Gamepad players get a prompt bound to the SetNextWeapon action; any other input
                // gets plain localized text.
                FUI.CursorInputType cursorInputType = FUI.getCursorInputType();
                if (cursorInputType == FUI.CursorInputType.GAMEPAD)
                {
                    playerEvent.PromptWithButton.Send(new FL_NewHUD.PromptData(ScriptLocalization.Get("Mission/SwitchWeaponController"), "SetNextWeapon"));
                }
                else
                {
                    playerEvent.Prompt.Send(ScriptLocalization.Get("Mission/SwitchWeapon"));
                }
                // The local marker lets onActivateWeapon clear the prompt later. The campaign flag
                // keeps the prompt from being offered again while it stays set.
                localFlags.Add("SwitchWeaponPrompt");
                CampaignDialog.setFlag("SwitchWeapon");
            }
            else if (PowerTerminal.powerState == PowerTerminal.PowerState.LOW && !CampaignDialog.isFlagSet("PowerOut"))
            {
                delayPhase(Phase.PowerOut_1, 1.0f);
            }
        }
    }

    /// <summary>
    /// Only arms the timer; setPhase runs later from Update. For example, with a delay of 1.0 at
    /// Time.time 12.5, the phase starts on the first frame at or after 13.5.
    /// </summary>
    private void delayPhase(Phase phase, float delay)
    {
        nextPhaseTime = Time.time + delay;
        nextPhase = phase;
    }

    /// <summary>
    /// Shows the helm line only when no dialog is playing. Otherwise it retries every 10 seconds,
    /// so it can never cut into another line.
    /// </summary>
    private void checkHelmPrompt()
    {
        if (!DialogManager.instance.isBusy())
        {
            DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_Helm_1_BACS", ScriptLocalization.Get("Dialog/Helm_1_BACS"));
        }
        else
        {
            vp_Timer.In(10.0f, checkHelmPrompt);
        }
    }

    /// <summary>
    /// Chains dialogs that do not belong to any phase, so currentPhase is left alone. LowOxygen1
    /// leads to LowOxygen2, whose own end tag matches no case and stops the chain.
    /// </summary>
    public void onDialogEndNoPhase(string tag)
    {
        switch (tag)
        {
            case "LowOxygen1":
                {
                    DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_LowOxygen_2_BACS", ScriptLocalization.Get("Dialog/LowOxygen_2_BACS"),
                    delegate (string tag2)
                    {
                        onDialogEndNoPhase(tag2);
                    },
                    "LowOxygen2");
                }
                break;
        }
    }

    /// <summary>
    /// The tag is not used; only currentPhase picks the next step. For example, when Sentinels_1
    /// ends, Sentinels_2 starts, and when Sentinels_2 ends it falls to default and sets None, which
    /// plays nothing.
    /// </summary>
    public void onDialogEnd(string tag)
    {
        // Any dialog that comes after a dialog with a delay tag, must be added here
        // in order to start the right phase of dialog.
        switch (currentPhase)
        {
            case Phase.Sentinels_1:
                setPhase(Phase.Sentinels_2);
                break;
            case Phase.Screw_1:
                setPhase(Phase.Screw_2);
                break;
            case Phase.PirateEntry_1:
                setPhase(Phase.PirateEntry_2);
                break;
            case Phase.PirateEntry_2:
                setPhase(Phase.None);
                break;
            default:
                setPhase(Phase.None);
                break;
        }
    }

    /// <summary>
    /// Starts the phase's dialog, sets any matching campaign flag, and then records the phase. None
    /// and Start_Delay have no case, so setting them only changes currentPhase. Each dialog's end
    /// callback leads back into onDialogEnd.
    /// </summary>
    private void setPhase(Phase phase)
    {
        switch (phase)
        {
            case Phase.Sentinels_1:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_Sentinels_1_BACS", ScriptLocalization.Get("Dialog/Sentinels_1_BACS"),
                delegate (string tag)
                {
                    onDialogEnd(tag);
                }
                );
                // Setting the flag here, rather than in Start, is what keeps a later Start from
                // queueing the intro again.
                CampaignDialog.setFlag("Sentinels");
                // The helm reminder is scheduled 30 seconds after the intro begins and then waits
                // in checkHelmPrompt until the dialog system is free.
                vp_Timer.In(30.0f, checkHelmPrompt);
                break;
            case Phase.Sentinels_2:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_Sentinels_2_BACS", ScriptLocalization.Get("Dialog/Sentinels_2_BACS"),
                    delegate (string tag)
                    {
                        onDialogEnd(tag);
                    }
                    );
                break;
            case Phase.Screw_1:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_Screw_1_BACS", ScriptLocalization.Get("Dialog/Screw_1_BACS"),
                    delegate (string tag)
                    {
                        onDialogEnd(tag);
                    },
                    "Screw_1"
                    );
                break;
            case Phase.Screw_2:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_Screw_2_BACS", ScriptLocalization.Get("Dialog/Screw_2_BACS"),
                    delegate (string tag)
                    {
                        onDialogEnd(tag);
                    },
                    "Screw_2"
                    );
                break;
            case Phase.LowFuel_1:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_LowFuel_1_BACS", ScriptLocalization.Get("Dialog/LowFuel_1_BACS"),
                    delegate (string tag)
                    {
                        onDialogEnd(tag);
                    }
                    );
                // Once this flag is set, onTryExit stops blocking for missing fuel, so the player
                // is held back by this warning only one time.
                CampaignDialog.setFlag("LowFuel");
                break;
            case Phase.NeedBuzz_1:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_NeedBuzz_1_BACS", ScriptLocalization.Get("Dialog/NeedBuzz_1_BACS"),
                    delegate (string tag)
                    {
                        onDialogEnd(tag);
                    }
                    );
                // Same one-time rule as LowFuel: after this, the Tutorial1 check in onTryExit no
                // longer blocks the exit.
                CampaignDialog.setFlag("NeedBuzz");
                break;
            case Phase.GotFuel_1:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_GotFuel_1_BACS", ScriptLocalization.Get("Dialog/GotFuel_1_BACS"),
                    delegate (string tag)
                    {
                        onDialogEnd(tag);
                    }
                    );
                break;
            case Phase.GotBuzz_1:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_GotBuzz_1_BACS", ScriptLocalization.Get("Dialog/GotBuzz_1_BACS"),
                    delegate (string tag)
                    {
                        onDialogEnd(tag);
                    }
                    );
                break;
            case Phase.Leave_1:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_Leave_1_BACS", ScriptLocalization.Get("Dialog/Leave_1_BACS"),
                    delegate (string tag)
                    {
                        onDialogEnd(tag);
                    }
                    );
                break;
            case Phase.PirateEntry_1:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.Pirate, "Play_Dialog_PirateEntry_1_Pirate", ScriptLocalization.Get("Dialog/PirateEntry_1_Pirate"),
                    delegate (string tag)
                    {
                        onDialogEnd(tag);
                    }
                    );
                // Gates the pirate intro branch in Start.
                CampaignDialog.setFlag("PirateEntry");
                break;
            case Phase.PirateEntry_2:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_PirateEntry_2_BACS", ScriptLocalization.Get("Dialog/PirateEntry_2_BACS"),
                    delegate (string tag)
                    {
                        onDialogEnd(tag);
                    }
                    );
                playerEvent.Prompt.Send(ScriptLocalization.Get("Mission/DisablePirateTether"));
                // Update clears the tether hint 10 seconds after it appears.
                clearPromptTime = Time.time + 10.0f;
                break;
            case Phase.PowerOut_1:
                DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_PowerOut_1_BACS", ScriptLocalization.Get("Dialog/PowerOut_1_BACS"),
                    delegate (string tag)
                    {
                        onDialogEnd(tag);
                    }
                    );
                CampaignDialog.setFlag("PowerOut");
                break;
        }
        // Recorded after the dialog is started, so onDialogEnd sees this phase when the dialog
        // finishes.
        currentPhase = phase;
    }

    /// <summary>
    /// Polls both timers every frame. Resetting each one to -1 after it fires makes it one-shot
    /// until it is armed again.
    /// </summary>
    void Update()
    {
        if (nextPhaseTime >= 0.0f && Time.time >= nextPhaseTime)
        {
            setPhase(nextPhase);
            nextPhaseTime = -1.0f;
        }

        if (clearPromptTime >= 0.0f && Time.time >= clearPromptTime)
        {
            playerEvent.ClearPrompt.Send();
            clearPromptTime = -1.0f;
        }
    }

    /// <summary>
    /// Returning false blocks the exit attempt and plays a warning instead. The first check applies
    /// when the player carries no fuel, holds none in the mission inventory, and the level has a
    /// fuel objective. The second applies in Tutorial1 before the drone controller has been found.
    /// Each warning sets its own flag, so the next attempt passes.
    /// </summary>
    public override bool onTryExit()
    {
        FL_UnitType fuelType = inventory.GetUnitType("Fuel") as FL_UnitType;
        if (!CampaignDialog.isFlagSet("LowFuel") && inventory.GetUnitCount("Fuel") == 0 && !inventory.missionInventory.Contains(fuelType) && Campaign.instance != null && Campaign.instance.currentLocation != null)
        {
            LevelInstance li = Campaign.instance.currentLocation.getLevelInstance();
            if (li != null)
            {
                LevelSummary ls = li.getSummary();
                // Levels that mark noFuelObjective never trigger the fuel warning.
                if (!ls.levelInfoData.noFuelObjective)
                {
                    setPhase(Phase.LowFuel_1);
                    return false;
                }
            }
        }
        if (currentTutorial == TutorialMission.Tutorial1 && !CampaignDialog.isFlagSet("NeedBuzz") && !CampaignDialog.isFlagSet("GotBuzz"))
        {
            setPhase(Phase.NeedBuzz_1);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Handles three independent first-time events: the Tutorial1 fuel pickup, the first map
    /// terminal use, and the first pirate tether disabled.
    /// </summary>
    public override void onInteraction(FL_Interactable interactable)
    {
        if (currentTutorial == TutorialMission.Tutorial1)
        {
            InteractivePickup pickup = interactable as InteractivePickup;
            if (pickup != null && pickup.ItemTypeObject != null)
            {
                FL_UnitType unitType = pickup.ItemTypeObject as FL_UnitType;
                if (unitType.name == "Fuel")
                {
                    // The fuel pickup only speaks once. If the drone controller is already held,
                    // it goes straight to the Leave line instead of GotFuel.
                    if (!CampaignDialog.isFlagSet("GotFuel"))
                    {
                        if (!CampaignDialog.isFlagSet("GotBuzz"))
                        {
                            setPhase(Phase.GotFuel_1);
                        }
                        else
                        {
                            setPhase(Phase.Leave_1);
                        }
                        CampaignDialog.setFlag("GotFuel");
                    }
                    // Fuel pickups in Tutorial1 stop here, so the map terminal and pirate checks
                    // below never see them.
                    return;
                }
            }
        }

        if (!CampaignDialog.isFlagSet("MapTerminal"))
        {
            TerminalButton terminalButton = interactable as TerminalButton;
            if (terminalButton != null)
            {
                MapTerminal mapTerminal = terminalButton.terminal as MapTerminal;
                if (mapTerminal != null)
                {
                    FUI.CursorInputType cursorInputType = FUI.getCursorInputType();
                    if (cursorInputType == FUI.CursorInputType.GAMEPAD)
                    {
                        playerEvent.PromptWithButton.Send(new FL_NewHUD.PromptData(ScriptLocalization.Get("Mission/MapTerminalController"), "Map"));
                        localFlags.Add("MapTerminalPrompt");
                    }
                    else
                    {
                        // Finds the key bound to the Map action and looks up its localized name
                        // under "Key/". If that lookup is empty, the raw key code name is used.
                        // For example, with the key code M, "M" replaces the KEY placeholder in
                        // the prompt text.
                        ActionElementMap map = RewiredUtils.getCurrentMap("Map");
                        if (map != null)
                        {
                            string key = map.keyCode.ToString();
                            string keyText = ScriptLocalization.GetSafe("Key/" + key);
                            if (keyText == string.Empty)
                            {
                                keyText = key;
                            }
                            playerEvent.Prompt.Send(ScriptLocalization.Get("Mission/MapTerminal").Replace("KEY", keyText));
                            localFlags.Add("MapTerminalPrompt");
                        }
                    }
                    // Set on either input path, so the map hint appears once even if no keyboard
                    // binding was found and nothing was shown.
                    CampaignDialog.setFlag("MapTerminal");
                }
            }
        }
        if (!CampaignDialog.isFlagSet("PirateDisabled"))
        {
            PirateButton pirateButton = interactable as PirateButton;
            // Fires only when the first exit button is no longer blocked by pirates, meaning this
            // press disabled the tether.
            if (pirateButton != null && pirateButton.exitButtons.Length > 0 && pirateButton.exitButtons[0].blockedByPirates <= 0)
            {
                DialogManager.instance.ShowDialog(DialogManager.Speaker.Pirate, "Play_Dialog_PirateDisabled_1_Pirate", ScriptLocalization.Get("Dialog/PirateDisabled_1_Pirate"), null, string.Empty, false, 0.5f, true, 3, 3.0f);
                CampaignDialog.setFlag("PirateDisabled");
                playerEvent.Prompt.Send(ScriptLocalization.Get("Mission/DisabledPirateTether"));
                // Update clears the disabled-tether prompt 7 seconds later.
                clearPromptTime = Time.time + 7.0f;
            }
        }
    }

    /// <summary>
    /// First handles the Tutorial1 drone controller pickup. It then checks whether the item is one
    /// of the progress parts listed for the campaign's start depth, from 0 to 4; any other depth,
    /// or no campaign, gives no line.
    /// </summary>
    public override void onContainerPickup(FL_UnitType unitType, int count)
    {
        if (currentTutorial == TutorialMission.Tutorial1 && unitType.name == "DroneController" && !CampaignDialog.isFlagSet("GotBuzz"))
        {
            if (!CampaignDialog.isFlagSet("GotFuel"))
            {
                // The GotBuzz line waits one second through delayPhase. If fuel was already
                // collected, the Leave line plays at once instead.
                delayPhase(Phase.GotBuzz_1, 1.0f);
            }
            else
            {
                setPhase(Phase.Leave_1);
            }
            CampaignDialog.setFlag("GotBuzz");
        }

        bool progressed = false;
        // An item only counts as progress when it matches the depth's list and the inventory holds
        // zero of that type at the time of this call.
        if (Campaign.instance != null && Campaign.instance.startDepth == 0)
        {
            progressed =
                (unitType.name == "DotMatrixPrinter" && inventory.GetUnitCount("DotMatrixPrinter") == 0) ||
                (unitType.name == "IDCard" && inventory.GetUnitCount("IDCard") == 0);
        }
        else if (Campaign.instance != null && Campaign.instance.startDepth == 1)
        {
            progressed =
                (unitType.name == "WiringDiagram" && inventory.GetUnitCount("WiringDiagram") == 0) ||
                (unitType.name == "TacticalComputer" && inventory.GetUnitCount("TacticalComputer") == 0) ||
                (unitType.name == "MouseBall" && inventory.GetUnitCount("MouseBall") == 0);
        }
        else if (Campaign.instance != null && Campaign.instance.startDepth == 2)
        {
            progressed =
                (unitType.name == "CryoFluid" && inventory.GetUnitCount("CryoFluid") == 0) ||
                (unitType.name == "CoolPops" && inventory.GetUnitCount("CoolPops") == 0) ||
                (unitType.name == "WaterBasedLubricant" && inventory.GetUnitCount("WaterBasedLubricant") == 0);
        }
        else if (Campaign.instance != null && Campaign.instance.startDepth == 3)
        {
            progressed =
                (unitType.name == "RouletteWheel" && inventory.GetUnitCount("RouletteWheel") == 0) ||
                (unitType.name == "AtomicClock" && inventory.GetUnitCount("AtomicClock") == 0) ||
                (unitType.name == "Handset" && inventory.GetUnitCount("Handset") == 0);
        }
        else if (Campaign.instance != null && Campaign.instance.startDepth == 4)
        {
            progressed =
                (unitType.name == "Ink" && inventory.GetUnitCount("Ink") == 0) ||
                (unitType.name == "CNTStamp" && inventory.GetUnitCount("CNTStamp") == 0) ||
                (unitType.name == "Laminator" && inventory.GetUnitCount("Laminator") == 0);
        }

        if (progressed)
        {
            // Random.Range with integer bounds 0 and 7 returns 0 to 6, which picks a letter from A
            // to G. For example, 2 gives "ProgressPickupC", which plays
            // Play_Dialog_ProgressPickupC_1_BACS.
            string bacsSpeaker = "ProgressPickup" + (char)(((int)'A') + Random.Range(0, 7));
            DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_" + bacsSpeaker + "_1_BACS", ScriptLocalization.Get("Dialog/" + bacsSpeaker + "_1_BACS"), null, string.Empty, false, 0.5f, true, 3, 1.0f);
        }
    }

    /// <summary>
    /// Clears the weapon-switch prompt as soon as a non-pistol weapon is activated. It then manages
    /// the shield hint, which is shown while a shield weapon is active and cleared when another
    /// weapon is chosen.
    /// </summary>
    public override void onActivateWeapon(vp_Weapon weapon)
    {
        if (localFlags.Contains("SwitchWeaponPrompt"))
        {
            vp_ItemIdentifier itemIdentifier = weapon.GetComponent<vp_ItemIdentifier>();
            if (itemIdentifier.Type != pistolType)
            {
                playerEvent.ClearPrompt.Send();
                localFlags.Remove("SwitchWeaponPrompt");
            }
        }

        // The campaign flag is only set once the shield is actually used in onActivateShield, so
        // the hint returns each time a shield weapon is activated until then.
        if (!CampaignDialog.isFlagSet("ShieldPrompt") && weapon.GetComponent<FL_FPWeaponShield>() != null)
        {
            playerEvent.Prompt.Send(ScriptLocalization.Get("Mission/Shield"));
            localFlags.Add("ShieldPrompt");
        }
        else if (localFlags.Contains("ShieldPrompt"))
        {
            playerEvent.ClearPrompt.Send();
            localFlags.Remove("ShieldPrompt");
        }
    }

    /// <summary>
    /// Using the shield both clears the hint and sets the campaign flag, which ends the shield
    /// prompts.
    /// </summary>
    public override void onActivateShield()
    {
        if (localFlags.Contains("ShieldPrompt"))
        {
            playerEvent.ClearPrompt.Send();
            localFlags.Remove("ShieldPrompt");
            CampaignDialog.setFlag("ShieldPrompt");
        }
    }

    /// <summary>
    /// Any HUD mode change, such as opening the map, clears the map-terminal hint.
    /// </summary>
    public override void onHUDMode(FL_NewHUD.MODE mode)
    {
        base.onHUDMode(mode);

        if (localFlags.Contains("MapTerminalPrompt"))
        {
            playerEvent.ClearPrompt.Send();
            localFlags.Remove("MapTerminalPrompt");
        }
    }

    /// <summary>
    /// The screw dialog starts the first time the local player enters a trigger named
    /// ScrewPromptZone. The marker is per instance, so it can play again in another level.
    /// </summary>
    public override void onTriggerEnter(string name, Collider collider)
    {
        base.onTriggerEnter(name, collider);
        if (!localFlags.Contains("screwPrompt") && collider.gameObject.layer == FL_Layer.LocalPlayer)
        {
            if (name == ("ScrewPromptZone"))
            {
                setPhase(Phase.Screw_1);
                localFlags.Add("screwPrompt");
            }
        }
    }

    public override void onOxygenState(OxygenSupply.STATE state)
    {
        base.onOxygenState(state);
        // Plays once per campaign flag, when oxygen reaches HALF outside Tutorial1. Its end
        // callback goes through onDialogEndNoPhase, so it does not disturb the phase chain.
        if (currentTutorial != TutorialMission.Tutorial1 && state == OxygenSupply.STATE.HALF && !CampaignDialog.isFlagSet("LowOxygen"))
        {
            DialogManager.instance.ShowDialog(DialogManager.Speaker.BACS, "Play_Dialog_LowOxygen_1_BACS", ScriptLocalization.Get("Dialog/LowOxygen_1_BACS"),
                delegate (string tag)
                {
                    onDialogEndNoPhase(tag);
                },
                "LowOxygen1");
            CampaignDialog.setFlag("LowOxygen");
        }
    }
}
