using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static ShipTestHelpers;
using static ThePlayer;

public class MissionJobTests
{
    [Fact]
    public void J55_ALevelInstancePlansTheShipsLootFromItsSummary()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            LevelSummary summary = LevelSummaryCollection.getSummary(LevelContent.DerelictScene);
            Assert.Equal(new[] { "Crew", "Cargo", "Bridge", "Surgery", "Detention", "Cabins", "Ion Engine" }, summary.getModuleNames());
            Assert.Same(Content.Lens, LevelSummaryCollection.getDrop("Lens"));

            var level = new LevelInstance(summary, 0);
            level.majorParts.Add("Lens");
            level.featuredPartName = "Lens";
            level.moduleStates = Module.generateStates(level, 0, level.majorParts);

            // Every module has its containers; the forced major part sits in one, unlocked as the
            // featured part, and the star map counts it.
            Assert.Equal(new[] { 2, 3, 2, 1, 1, 1, 1 }, level.moduleStates.Values.Select(m => m.containerStates.Count));
            LevelInstance.ContainerState lens = level.findItemContainer(Content.Lens);
            Assert.False(lens.locked);
            Assert.Equal(1, level.countMajorParts());
            Assert.Contains(level.getMajorPartDropCounts(), d => d.unitType == Content.Lens && d.count == 1);
            Assert.Same(Content.Lens, level.getFeaturedPart());
            // A WCG ship is named after a town.
            Assert.False(string.IsNullOrEmpty(level.getTitle()));
            Assert.Equal("SS " + level.getTitle(), level.getFullTitle());
            game.NoExceptions();
        }
    }

    [Fact]
    public void J56_BoardingADerelictPopulatesItFromTheLevelInstance()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            LevelInstance level = Location(MissionPrefabs.Get("Pirate"), 2, Content.Lens);
            BoardAndPlay(game);

            Assert.Equal(LevelContent.DerelictScene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(level.seed < 0 ? LevelGenerator.getCurrent().seed : level.seed, LevelGenerator.getCurrent().seed);
            Assert.False(LevelGenerator.getCurrent().enabled);
            // The enemies of the plan, the fuel and the exit are at their spawn points, the kept
            // player at its arrival point.
            Assert.Equal(2, Object.FindObjectsOfType<PirateController>().Length);
            // (Fuel may also lie about as a module's loot: the generator's are its fuel pickups.)
            Assert.Equal(level.getFuelCount(), Object.FindObjectsOfType<InteractivePickup>().Count(p => p.name.StartsWith("FuelPickup")));
            Assert.Single(Object.FindObjectsOfType<ExitButton>());
            SpawnPoint arrival = Object.FindObjectsOfType<Module>().First(m => m.id == 0).GetComponentsInChildren<SpawnPoint>(true).First(p => p.categories.Contains(SpawnPoint.Category.Player));
            Assert.Equal(arrival.transform.position, PlayerPersistence.instance.transform.position);
            // The containers hold the module states saved on boarding: the featured part in one.
            Assert.Contains(Container.all, c => c.GetComponent<vp_Inventory>().GetUnitCount(Content.Lens) == 1 && c.state == Container.State.CLOSED);
            int planned = level.getDropCounts(true).Sum(d => d.count);
            Assert.Equal(planned, Container.all.Sum(c => c.GetComponent<vp_Inventory>().InternalUnitBanks.Sum(b => b.Count)));
            // The module the player stands in sets the fog.
            Seconds(game, 1.1f);
            Assert.Equal(Object.FindObjectsOfType<Module>().First(m => m.id == 0).fogValue, RenderSettings.fogDensity, 4);
            game.NoExceptions();
        }
    }

    [Fact]
    public void J60_NewGameStartsTheColdOpenAndItsScriptedDeathHandsOnToTheCampaign()
    {
        using (GameBoot game = NewGame())
        {
            var mission = Assert.IsType<ColdOpenMission>(Mission.instance);
            Assert.Equal(ShipScenes.ColdOpen, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Seconds(game, 1.1f);
            Assert.Equal(ColdOpenMission.Phase.Start_1, mission.currentPhase);
            Assert.True(StartMenuHelpers.Shows(game, "You're awake. Good."));

            // The map zone briefs the map 6 seconds on, with the key to press.
            Enter(game, "MapPromptZone");
            Assert.Equal(ColdOpenMission.Phase.MapInstruct_Delay, mission.currentPhase);
            Seconds(game, 6.1f);
            Assert.Equal(ColdOpenMission.Phase.MapInstruct, mission.currentPhase);
            Assert.StartsWith("Press", Prompt);

            // The printer is found and taken; the ambush spawns the pirates and makes death possible.
            Enter(game, "ContainerPromptZone");
            Use(game, Find<ContainerButton>("PrinterContainerButton"));
            Assert.Equal(ColdOpenMission.Phase.ContainerOpened, mission.currentPhase);
            Assert.Contains(Content.ProgressParts[0][0], Inventory.missionInventory);
            Enter(game, "AmbushPromptZone");
            Assert.Equal(2, Object.FindObjectsOfType<PirateController>().Length);
            Assert.True(mission.secureDoor.getIsLocked());

            PirateController pirate = Object.FindObjectsOfType<PirateController>()[0];
            PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>().Damage(new vp_DamageInfo(10000f, pirate.transform, vp_DamageInfo.DamageType.Bullet));
            Seconds(game, 1f);
            Assert.Equal(ColdOpenMission.Phase.Death_Delay, mission.currentPhase);
            Assert.False(mission.allowGameplayInput());
            Assert.True(Hud.death.activeSelf);
            Assert.True(UntilFlow(game, 20f));
            Assert.Equal(ColdOpenMission.Phase.End, mission.currentPhase);
            Assert.True(Campaign.instance.respawning);
            game.NoExceptions();
        }
    }

    [Fact]
    public void J61_TheVoidArkThawsTheCloneHandsBackItsLoadoutAndLaunchesTheSTEV()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            StartMenuHelpers.Load(game, ShipScenes.VoidArk);
            var mission = Assert.IsType<VoidArkMission>(Mission.instance);
            EquipmentSlots slots = PlayerPersistence.instance.GetComponent<EquipmentSlots>();
            Assert.Equal(VoidArkMission.State.Initial, mission.state);
            Assert.Equal(mission.cryoSpawn.transform.position, PlayerPersistence.instance.transform.position);
            // The clone's loadout waits in the property locker; the slots are empty till the PAL.
            Assert.All(slots.slots, slot => Assert.Equal(-1, slot.selectedIndex));
            var locker = Find<Container>("PropertyLocker");
            Assert.Equal(12, locker.GetComponent<vp_Inventory>().GetUnitCount(Content.PistolBullet));

            // The thaw's lines, then the prompt to open the door.
            Seconds(game, 1.1f);
            StarMapHelpers.Quiet(game);
            Assert.Equal("Right-click to open", Prompt);

            Enter(game, "PALPromptZone");
            StarMapHelpers.Quiet(game);
            Use(game, Find<FL_Interactable>("PALButton"));
            Assert.Equal(0, slots.slots[0].selectedIndex);
            Assert.Equal(1, Inventory.getUnitCount(Content.STEVKey));
            game.Host.Frames(1);
            Assert.True(mission.PAL == null);

            // BACS sends the clone to the FTL drive, which fails, and then to the STEV.
            Use(game, Find<FL_Interactable>("BACSButton"));
            StarMapHelpers.Quiet(game);
            Use(game, Find<FL_Interactable>("FTLButton"));
            StarMapHelpers.Quiet(game);
            Use(game, Find<FL_Interactable>("BACSButton"));
            StarMapHelpers.Quiet(game);
            Assert.Equal(Door.State.OPEN, mission.STEVDoor.state);

            Use(game, Find<FL_Interactable>("STEVButton"));
            game.Host.Frames(3);
            Assert.True(Campaign.instance.isSafe);
            Assert.False(Campaign.instance.pendingProgress);
            Assert.True(UntilFlow(game, 1f));
            game.NoExceptions();
        }
    }

    [Fact]
    public void J57_TheDerelictIsLitAndPaintedForItsOrganisation()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location();
            BoardAndPlay(game);
            ShipLightingManager lighting = ShipLightingManager.instance;
            // A WCG ship wears Foxtrot; each room takes one mode, the entry by the exit stays lit.
            Assert.Equal(5f / 9f, ShipScenes.Hull.GetFloat("_Hue"), 4);
            Assert.Equal(7, lighting.lightVolumes.Count);
            Assert.Equal(7, lighting.normalRooms.Count + lighting.darkRooms.Count + lighting.flickeringRooms.Count);
            AmbientLightVolume entry = lighting.lightVolumes.First(v => v.isEntry);
            Assert.Contains(entry, lighting.normalRooms);
            // At the highest quality the machinery moves.
            Assert.All(Object.FindObjectsOfType<ShipQualitySelector>(), m => Assert.True(m.DynamicAsset.activeSelf && !m.StaticAsset.activeSelf));

            game.Host.Run("console lights 3");
            Assert.All(lighting.lightVolumes, v => Assert.Equal(AmbientLightVolume.Mode.RED, v.mode));
            Assert.False(entry.GetComponentInChildren<Light>().enabled);
            game.Host.Run("console colors C");
            Assert.Equal(2f / 9f, ShipScenes.Hull.GetFloat("_Hue"), 4);
            game.NoExceptions();
        }
    }

    [Fact]
    public void J58_LeavingTheShipPostsTheMissionsEndWithWhatWasCollected()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location(null, 0, Content.Lens);
            BoardAndPlay(game);
            Container box = Container.all.First(c => c.GetComponent<vp_Inventory>().GetUnitCount(Content.Lens) > 0);
            Use(game, box.GetComponentInChildren<ContainerButton>());
            // The fuel nearest the arrival.
            Use(game, Object.FindObjectsOfType<InteractivePickup>().Where(p => p.ItemTypeObject == Content.Fuel).OrderBy(p => p.transform.position.x).First());
            // The map opened three times more (boarding opened it once), the next module walked
            // into, a pirate shot dead there.
            for (int i = 0; i < 6; i++) game.Host.Press("Map");
            WalkTo(game, new Vector3(12f, 0f, 0f));
            Combat.Wield(game, Content.Pistol, 12);
            Combat.Npc<PirateController>(game, "Pirate");
            Combat.HoldFire<FL_FXBullet>(game, 240);

            Use(game, Object.FindObjectsOfType<ExitButton>()[0]);
            string end = game.Log.Last(l => l.StartsWith("Analytics event level_end"));
            Assert.Contains("reason=LEFT", end);
            Assert.Contains("major_parts_collected=1", end);
            Assert.Contains("feature_part_collected=1", end);
            Assert.Contains("pirate_killed=1", end);
            Assert.Contains("map_open_count=4", end);
            Assert.Contains("modules_visited=0.2857143", end);
            Assert.False(Campaign.instance.inMission);
            game.NoExceptions();
        }
    }

    [Fact]
    public void J59_TheGuideGreetsOnceAndHoldsTheExitUntilFuelIsFound()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location();
            BoardAndPlay(game);
            var mission = Assert.IsType<GenericMission>(Mission.instance);
            Seconds(game, 1.1f);
            Assert.Equal(GenericMission.Phase.Sentinels_1, mission.currentPhase);
            Assert.True(CampaignDialog.isFlagSet("Sentinels"));
            StarMapHelpers.Quiet(game);
            // Through the door, the guide says what the ship is boarded for.
            Enter(game, "ScrewPromptZone");
            Assert.Equal(GenericMission.Phase.Screw_1, mission.currentPhase);
            StarMapHelpers.Quiet(game);

            // No fuel: the first try at the exit is refused with the low-fuel line, the second goes.
            ExitButton exit = Object.FindObjectsOfType<ExitButton>()[0];
            Use(game, exit);
            Assert.Equal(GenericMission.Phase.LowFuel_1, mission.currentPhase);
            Assert.True(DialogManager.instance.isBusy());
            Assert.True(Campaign.instance.inMission);
            Use(game, exit);
            Assert.False(Campaign.instance.inMission);
            game.NoExceptions();
        }
    }

    [Fact]
    public void J62_APirateButtonHoldsTheExitsUntilItIsUsed()
    {
        // The lab: its pirate tether's radio stands in the first room.
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Location(LevelContent.LabScene);
            BoardAndPlay(game);
            PirateButton button = Object.FindObjectsOfType<PirateButton>().Single();
            ExitButton exit = Object.FindObjectsOfType<ExitButton>()[0];
            Assert.Equal(1, exit.blockedByPirates);
            Use(game, exit);
            Assert.True(Campaign.instance.inMission);

            Use(game, button);
            Assert.Equal(0, exit.blockedByPirates);
            Assert.True(AkSoundEngine.posted.ContainsKey("Play_Radio_Start"));
            game.Host.Frames(2);
            // The radio stops when the speech has ended.
            Assert.True(AkSoundEngine.posted.ContainsKey("Play_Radio_Stop"));
            game.NoExceptions();
        }
    }

    [Fact]
    public void J71_TheHUDShowsTheShipLogsAndPromptsAndPausesForTheMap()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            LevelInstance level = Location();
            Board(game);
            // Boarding shows the ship's map, which holds the game till it is closed.
            FL_NewHUD hud = Hud;
            Assert.Equal(FL_NewHUD.MODE.MODE_FULLSCREEN_MAP, hud.getMode());
            Assert.True(vp_Gameplay.IsPaused);
            Assert.True(game.Host.Texts().Any(t => t.text == "\"" + level.getTitle().ToUpper() + "\""));
            game.Host.Press("Map");
            game.Host.Frames(1);
            Assert.Equal(FL_NewHUD.MODE.MODE_NORMAL, hud.getMode());
            Assert.False(vp_Gameplay.IsPaused);

            // The ship's class and name, then a log line and a prompt.
            Seconds(game, 1f);
            Assert.Equal("Tug " + level.getTitle(), hud.moduleNameText.text);
            Events.LogMessage.Send(new FL_NewHUD.LogInfo("Salvaged", "Teapot"));
            Events.Prompt.Send("Hello");
            game.Host.Frames(2);
            Assert.True(game.Host.Texts().Any(t => t.text == "SALVAGED"));
            Assert.True(game.Host.Texts().Any(t => t.text == "Hello"));
            game.NoExceptions();
        }
    }

    [Fact]
    public void J72_TheHackSkillFollowsTheUpgradesUnlessTheConsoleSpoofsIt()
    {
        using (GameBoot game = new GameBoot(LevelContent.DerelictScene))
        {
            game.Host.Frames(1);
            // A new clone has level 1 of each hack class (its upgrades are built without parts).
            Assert.Equal(1, Events.HackSkill.Send(HackPanel.HackClass.DOOR));
            Assert.Equal(1, Events.MinHack.Send(HackPanel.HackClass.DOOR));
            Assert.Equal(3, Events.MaxHack.Send(HackPanel.HackClass.DOOR));
            Assert.Equal(0.05f, Events.HackCritChance.Send(HackPanel.HackClass.DOOR), 4);

            game.Host.Run("console hackskill 3");
            Assert.Equal(3, Events.HackSkill.Send(HackPanel.HackClass.TURRET));
            Assert.Equal(3, Events.MinHack.Send(HackPanel.HackClass.DOOR));
            Assert.Equal(5, Events.MaxHack.Send(HackPanel.HackClass.DOOR));
            game.NoExceptions();
        }
    }

    [Fact]
    public void J76_ASecurityTriggerWakesTheRobotsAndAnAmbushVolumeNarrowsSight()
    {
        // A tug on alert with its security switched off: two sleeping robots, one of them in the
        // cargo hold's ambush volume (around its enemy point), before its security trigger.
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.SECURITY_ALERT, ShipTrait.Tag.SECURITY_DOWN);
            BoardAndPlay(game);
            Bounds ambush = Find<VisionBlocker>("Ambush").GetComponent<Collider>().bounds;
            SecurityRobotController[] robots = Object.FindObjectsOfType<SecurityRobotController>();
            Assert.Equal(2, robots.Length);
            SecurityRobotController robot = robots.Single(r => ambush.Contains(r.GetComponent<Collider>().bounds.center));
            game.Host.Frames(2);
            Assert.All(robots, r => Assert.False(r.isActive()));
            Assert.True(robot.GetComponent<VisionState>().isVisionBlocked());

            // The player walks into the trigger; ten seconds on the robots wake, suspicious.
            SecurityTrigger trigger = Find<SecurityTrigger>("SecurityTrigger");
            WalkTo(game, trigger.transform.position);
            Seconds(game, 10.5f);
            Assert.False(trigger.gameObject.activeSelf);
            Assert.All(robots, r => Assert.True(r.isActive()));
            Assert.True(robot.alertness >= PursueState.DEFAULT_ALERT_ENTER);
            // Out of the ambush after the player, who goes on to the bridge, it sees freely again.
            WalkTo(game, trigger.transform.position + new Vector3(8f, 0f, 0f));
            for (int i = 0; i < 600 && ambush.Contains(robot.GetComponent<Collider>().bounds.center); i++) game.Host.Frames(1);
            game.Host.Frames(1);
            Assert.False(robot.GetComponent<VisionState>().isVisionBlocked());
            game.NoExceptions();
        }
    }

    [Fact]
    public void J93_TheColdOpensPiratesTakeTheMusicUntilTheCampaignMovesOn()
    {
        using (GameBoot game = NewGame())
        {
            WiseMusic music = WiseGlobal.instance.GetComponent<WiseMusic>();
            Assert.Equal("MISSION", AkSoundEngine.states["Music_Page"]);
            Seconds(game, 1.1f);
            // The map's briefing (6 seconds after its zone) given, the printer taken, back to the danger.
            Enter(game, "MapPromptZone");
            Seconds(game, 6.1f);
            Enter(game, "ContainerPromptZone");
            Use(game, Find<ContainerButton>("PrinterContainerButton"));
            Enter(game, "DangerPromptZone");
            Assert.True(((ColdOpenMission)Mission.instance).currentPhase >= ColdOpenMission.Phase.Danger_1);
            Assert.Equal("Present", AkSoundEngine.states["Music_Pirates"]);
            Assert.Equal("ENGAGED", AkSoundEngine.states["Music_Combat"]);
            // The console's music display shows the same over the screen.
            game.Host.Run("console showmusic");
            game.Host.Run("wait 1");
            Assert.Contains(game.Host.Shown(), t => t.text.Contains("Pirates: Present"));
            Seconds(game, 6f);
            Assert.Equal("ENGAGED", AkSoundEngine.states["Music_Combat"]);
            Assert.True(music.disableStateUpdate);

            Campaign.instance.loadFlowSequence();
            Assert.False(music.disableStateUpdate);
            game.NoExceptions();
        }
    }

    [Fact]
    public void J94_APirateHearsGunfireThroughAnOpenDoorButNotAShutOne()
    {
        // A pirate the level put in the next room (a level seed that puts it there).
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            game.Host.Run("console setseed 39");
            Location(MissionPrefabs.Get("Pirate"), 1);
            BoardAndPlay(game);
            PirateController pirate = Object.FindObjectOfType<PirateController>();
            Assert.InRange(pirate.transform.position.x, 7f, 17f);
            Door door = Find<Door>("CrewDoor");
            Assert.Equal(Door.State.CLOSED, door.state);
            // The player fires the pistol at the floor ahead of it.
            Combat.Wield(game, Content.Pistol, 12);
            void Shoot()
            {
                WalkTo(game, new Vector3(0f, 0f, -1f));
                Face(new Vector3(0f, 0f, 0.5f));
                Combat.HoldFire<FL_FXBullet>(game, 1);
            }
            Shoot();
            Assert.True(StarMapHelpers.Posted("Play_Pistol_Fire") > 0);
            // Heard gunfire brings the pirate to just short of pursuit.
            float heard = PursueState.DEFAULT_ALERT_ENTER - 1f;
            Seconds(game, 0.3f);
            Assert.True(pirate.alertness < 1f);

            Use(game, door.GetComponentsInChildren<DoorPanel>().First(p => p.name == "PanelFront"));
            Assert.Equal(Door.State.OPEN, door.state);
            Shoot();
            Seconds(game, 0.3f);
            Assert.True(pirate.alertness > heard - 1f);
            game.NoExceptions();
        }
    }
}
