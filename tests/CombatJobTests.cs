// The mission's jobs: terminals, hack panels, doors, containers, the player's health, oxygen and
// weapons, hazards, projectiles and the NPCs, on the prefabs of host/MissionPrefabs.cs.
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatJobTests
{
    [Fact]
    public void J69_HealthTerminalHealsFromItsPoolAndRefusesAtFullHealth()
    {
        using (var game = Combat.Boot())
        {
            GameObject go = Combat.Place(game, "HealthTerminal", new Vector3(0f, 0f, 2f));
            var terminal = go.GetComponent<HealthTerminal>();
            float pool = terminal.healthAvailable;
            Combat.Events.Health.Set(450f);

            Combat.Press(go);
            Assert.Equal(500f, Combat.Health.CurrentHealth);
            Assert.Equal(pool - 50f, terminal.healthAvailable);
            Combat.Press(go);
            Assert.Equal(pool - 50f, terminal.healthAvailable);
            Assert.True(Combat.Posted("Play_Door_Cant_Open"));
        }
    }

    [Fact]
    public void J68_OxygenRunsDownAndTheTerminalRefillsItFromItsPool()
    {
        using (var game = Combat.Boot())
        {
            var oxygen = Combat.Player.GetComponent<OxygenSupply>();
            GameObject go = Combat.Place(game, "OxygenTerminal", new Vector3(0f, 0f, 2f));
            oxygen.oxygen = 0.25f;
            game.Host.Frames(60);
            Assert.Equal(0.25f - 1f / oxygen.defaultTimeSeconds, oxygen.oxygen, 4);

            Combat.Press(go);
            Assert.Equal(1f, oxygen.oxygen);
            oxygen.oxygen = 0.5f;
            Combat.Press(go);
            // The pool held one tank: the first refill took 0.75 and a frame's worth, the second the rest.
            Assert.Equal(0.75f - 1f / oxygen.defaultTimeSeconds, oxygen.oxygen, 4);
            Assert.False(go.GetComponent<OxygenTerminal>().isUsable());
        }
    }

    [Fact]
    public void J42_BuyTerminalSpendsMeritsOnAPickupAndRefusesWithoutThem()
    {
        using (var game = Combat.Boot())
        {
            GameObject go = Combat.Place(game, "BuyTerminal", new Vector3(0f, 0f, 2f));
            var terminal = go.GetComponent<BuyTerminal>();
            Combat.GiveMerits(4);

            Combat.Press(go, 1);
            Assert.Equal(1, Combat.Merits);
            InteractivePickup bought = Object.FindObjectsOfType<InteractivePickup>().Single();
            Assert.Equal(Content.ShotgunShell, bought.ItemTypeObject);
            Assert.Equal(4, bought.Amount);
            Assert.Equal(2, terminal.usesRemaining);

            Combat.Press(go, 0);
            Assert.Equal(1, Combat.Merits);
            Assert.Single(Object.FindObjectsOfType<InteractivePickup>());
            Assert.Equal(2, terminal.usesRemaining);
        }
    }

    [Fact]
    public void J42_BuyMaterialsTerminalGivesMaterialsScaledByDepthAndLogsThePurchase()
    {
        using (var game = Combat.Boot())
        {
            GameObject go = Combat.Place(game, "BuyMaterialsTerminal", new Vector3(0f, 0f, 2f));
            var log = Combat.CatchLog();
            Combat.GiveMerits(3);
            int plastic = Combat.Inventory.GetUnitCount(Content.Plastic);

            Combat.Press(go, 0);
            int scale = 1 << Campaign.instance.getCurrentDepth();
            Assert.Equal(plastic + 5 * scale, Combat.Inventory.GetUnitCount(Content.Plastic));
            Assert.Equal(0, Combat.Merits);
            Assert.Contains(log, l => l.StartsWith("Bought " + 5 * scale));
        }
    }

    [Fact]
    public void J77_HackPanelChargesNanobotsAndUnlocksTheDoorWhenTheHackEnds()
    {
        using (var game = Combat.Boot())
        {
            Combat.Place(game, "Navigation", Vector3.zero);
            var door = Combat.Place(game, "Door", new Vector3(0f, 0f, 3f)).GetComponent<Door>();
            door.setIsLocked(true);
            Combat.Player.GetComponent<Stats>().baseCritChance = 0f;
            Combat.GiveMerits(5);
            var log = Combat.CatchLog();

            Assert.True(Combat.Hack(door.gameObject));
            Assert.Equal(3, Combat.Merits);
            Assert.True(door.getIsLocked());
            game.Host.Frames(80);
            Assert.Equal(Door.State.OPEN, door.state);
            Assert.Contains("Unlocked Door", log);
        }
    }

    [Fact]
    public void J79_DoorPanelTogglesTheDoorAndTheLeafSlidesOpen()
    {
        using (var game = Combat.Boot())
        {
            Combat.Place(game, "Navigation", Vector3.zero);
            var door = Combat.Place(game, "Door", new Vector3(0f, 0f, 3f)).GetComponent<Door>();
            Transform leaf = door.transform.Find("Leaf");

            Assert.True(Combat.Use(door.GetComponentInChildren<DoorPanel>()));
            Assert.Equal(Door.State.OPEN, door.state);
            game.Host.Frames(60);
            Assert.Equal(2.8f, leaf.localPosition.y, 3);
            Assert.False(door.GetComponentInChildren<Portal>().locked);
        }
    }

    [Fact]
    public void J80_ContainerGivesItsContentsAsItemsAndMerits()
    {
        using (var game = Combat.Boot())
        {
            var locker = Combat.Place(game, "Locker", new Vector3(0f, 0f, 2f)).GetComponent<Container>();
            locker.GetComponent<vp_Inventory>().TryGiveUnits(Content.Nanobot, 3);
            locker.GetComponent<vp_Inventory>().TryGiveUnits(Content.Spring, 1);
            locker.init(null);
            var log = Combat.CatchLog();

            Assert.True(Combat.Use(locker.GetComponentInChildren<ContainerButton>()));
            Assert.True(locker.getIsOpen());
            Assert.Equal(3, Combat.Merits);
            Assert.Equal(1, Combat.Inventory.GetUnitCount(Content.Spring));
            Assert.Contains("Salvaged Spring", log);
        }
    }

    [Fact]
    public void J82_TorpedoTerminalSpawnsATorpedoAndAnotherOnlyAfterPickupAndHack()
    {
        using (var game = Combat.Boot())
        {
            GameObject go = Combat.Place(game, "TorpedoTerminal", new Vector3(0f, 0f, 2f));
            Combat.Player.GetComponent<Stats>().baseCritChance = 0f;
            Combat.GiveMerits(10);
            InteractivePickup torpedo = Object.FindObjectsOfType<InteractivePickup>().Single();
            Assert.Equal(Content.Torpedo, torpedo.ItemTypeObject);
            Assert.False(Combat.Hack(go));

            Assert.True(Combat.Use(torpedo));
            game.Host.Frames(1);
            Assert.Equal(1, Combat.Inventory.GetUnitCount(Content.Torpedo));
            Assert.Empty(Object.FindObjectsOfType<InteractivePickup>());
            Assert.True(Combat.Hack(go));
            game.Host.Frames(80);
            Assert.Equal(Content.Torpedo, Object.FindObjectsOfType<InteractivePickup>().Single().ItemTypeObject);
        }
    }

    [Fact]
    public void J67_HeartStarterFromItsTerminalRevivesThePlayerAfterALethalHit()
    {
        using (var game = Combat.Boot())
        {
            GameObject go = Combat.Place(game, "HeartstarterTerminal", new Vector3(0f, 0f, 2f));
            Assert.True(Combat.Use(Object.FindObjectsOfType<InteractivePickup>().Single()));
            Assert.Equal(1, Combat.Inventory.GetUnitCount(Content.Resurrect));

            Combat.Health.Damage(new vp_DamageInfo(1000f, go.transform, vp_DamageInfo.DamageType.Explosion));
            Assert.True(Combat.Events.Dead.Active);
            Assert.Equal(0, Combat.Inventory.GetUnitCount(Content.Resurrect));
            game.Host.Frames(320);
            Assert.False(Combat.Events.Dead.Active);
            Assert.Equal(Combat.Health.MaxHealth, Combat.Health.CurrentHealth);
        }
    }

    [Fact]
    public void DeathWithoutAHeartStarterClearsTheHaulAndReturnsToTheCampaignFlow()
    {
        using (var game = Combat.Boot())
        {
            Combat.Health.MinDeathDelay = Combat.Health.MaxDeathDelay = 0.5f;
            Combat.Inventory.missionInventory.Add(Content.Spring);
            GameObject enemy = null;
            game.Build(() => enemy = new GameObject("Enemy"));
            Combat.Health.Damage(new vp_DamageInfo(1000f, enemy.transform, vp_DamageInfo.DamageType.Bullet));
            Assert.Equal(0f, Combat.Health.CurrentHealth);
            game.Host.Frames(40);
            Assert.Empty(Combat.Inventory.missionInventory);
            game.Host.Frames(200);
            Assert.True(Campaign.instance.respawning);
            Assert.False(Campaign.instance.isSafe);
        }
    }

    [Fact]
    public void PlayerDamageIsScaledByDifficultyAndRoundedUpButOwnBulletsDoNoHarm()
    {
        using (var game = Combat.Boot())
        {
            GameObject enemy = null;
            game.Build(() => enemy = new GameObject("Enemy"));
            Campaign.instance.difficulty = Campaign.Difficulty.CAKEWALK;
            Combat.Health.Damage(new vp_DamageInfo(10.2f, enemy.transform, vp_DamageInfo.DamageType.Bullet));
            Assert.Equal(500f - 3f, Combat.Health.CurrentHealth);

            Combat.Health.Damage(new vp_DamageInfo(50f, Combat.Player.transform, vp_DamageInfo.DamageType.Bullet));
            Assert.Equal(497f, Combat.Health.CurrentHealth);
        }
    }

    [Fact]
    public void J78_MapTerminalButtonOffersTheDownloadThenSaysItIsDone()
    {
        using (var game = Combat.Boot())
        {
            GameObject go = Combat.Place(game, "MapTerminal", new Vector3(0f, 0f, 2f));
            Assert.Contains(go.GetComponent<Terminal>(), Terminal.all);
            TerminalButton button = go.GetComponentInChildren<TerminalButton>();
            InteractInfo offer = button.getInteractInfo(Combat.Events);
            Assert.Equal("Download map", offer.interactText);
            Assert.Equal(FL_Crosshair.MODE.USE, offer.crosshairMode);

            Assert.True(Combat.Press(go));
            Assert.True(Combat.Events.HasFullMap.Get());
            Assert.True(Combat.Posted("Play_Terminal_Use"));
            InteractInfo done = button.getInteractInfo(Combat.Events);
            Assert.Equal("Map downloaded", done.interactText);
            Assert.Equal(InteractInfo.INTERACT_TYPE.NOT_POSSIBLE, done.interactType);
        }
    }

    [Fact]
    public void J81_LowPowerOpensDoorsAndStopsTerminalsUntilThePlayerSwitchesItBackOn()
    {
        using (var game = Combat.Boot())
        {
            Combat.Place(game, "Navigation", Vector3.zero);
            var door = Combat.Place(game, "Door", new Vector3(0f, 0f, 3f)).GetComponent<Door>();
            GameObject health = Combat.Place(game, "HealthTerminal", new Vector3(2f, 0f, 0f));
            GameObject power = Combat.Place(game, "PowerTerminal", new Vector3(-2f, 0f, 0f),
                go => go.GetComponent<PowerTerminal>().initialPowerState = PowerTerminal.PowerState.LOW);
            Assert.Equal(PowerTerminal.PowerState.LOW, PowerTerminal.powerState);
            Assert.Equal(Door.State.OPEN, door.state);
            Assert.False(health.GetComponentInChildren<Light>().enabled);
            Assert.Equal(MissionPrefabs.UnpoweredMaterial, health.GetComponentInChildren<TerminalButton>().GetComponent<MeshRenderer>().material);
            Combat.Events.Health.Set(100f);
            Combat.Press(health);
            Assert.Equal(100f, Combat.Health.CurrentHealth);

            Assert.True(Combat.Press(power));
            Assert.Equal(PowerTerminal.PowerState.NORMAL, PowerTerminal.powerState);
            Assert.Equal(Door.State.CLOSED, door.state);
            Assert.True(health.GetComponentInChildren<Light>().enabled);
            Assert.True(Combat.Posted("Play_Power_On"));
        }
    }

    [Fact]
    public void J70_FireBurnsThePlayerOnEntryThenEverySecondInside()
    {
        using (var game = Combat.Boot())
        {
            Campaign.instance.difficulty = Campaign.Difficulty.NORMAL;
            Combat.Place(game, "Navigation", Vector3.zero);
            GameObject fire = Combat.Place(game, "Fire", Vector3.zero);
            Collider body = Combat.Player.GetComponent<CharacterController>();

            fire.SendMessage("OnTriggerEnter", body);
            Assert.Equal(480f, Combat.Health.CurrentHealth);
            game.Host.Frames(61);
            Assert.Equal(470f, Combat.Health.CurrentHealth);
            fire.SendMessage("OnTriggerExit", body);
            game.Host.Frames(120);
            Assert.Equal(470f, Combat.Health.CurrentHealth);
            Combat.NoErrors(game);
        }
    }

    [Fact]
    public void RadiationKeepsHurtingAfterLeavingAndGasAndOilMarkThePlayerUnlessSanitised()
    {
        using (var game = Combat.Boot())
        {
            Campaign.instance.difficulty = Campaign.Difficulty.NORMAL;
            Combat.Place(game, "Navigation", Vector3.zero);
            GameObject radiation = Combat.Place(game, "Radiation", Vector3.zero);
            GameObject gas = Combat.Place(game, "Toxic", Vector3.zero);
            GameObject oil = Combat.Place(game, "Oil", Vector3.zero);
            Collider body = Combat.Player.GetComponent<CharacterController>();

            radiation.SendMessage("OnTriggerEnter", body);
            radiation.SendMessage("OnTriggerExit", body);
            game.Host.Frames(200);
            Assert.True(Combat.Health.CurrentHealth < 500f);
            gas.SendMessage("OnTriggerStay", body);
            oil.SendMessage("OnTriggerStay", body);
            Assert.True(Combat.Events.IsNauseous.Get());
            Assert.True(Combat.Events.IsInOil.Get());
            oil.SendMessage("OnTriggerExit", body);
            Assert.False(Combat.Events.IsInOil.Get());

            GameObject sanitation = Combat.Place(game, "SanitationTerminal", new Vector3(0f, 0f, 2f));
            Assert.True(Combat.Press(sanitation));
            Assert.False(Combat.Events.IsNauseous.Get());
            float health = Combat.Health.CurrentHealth;
            radiation.SendMessage("OnTriggerEnter", body);
            gas.SendMessage("OnTriggerStay", body);
            game.Host.Frames(120);
            Assert.Equal(health, Combat.Health.CurrentHealth);
            Assert.False(Combat.Events.IsNauseous.Get());
            Combat.NoErrors(game);
        }
    }

    [Fact]
    public void J74_NpcThatSeesThePlayerEnragesThenPursuesIt()
    {
        using (var game = Combat.Boot())
        {
            NPCController npc = Combat.Brute(game, new EnrageState(), new PursueState());
            var seen = new System.Collections.Generic.List<string>();
            for (int i = 0; i < 180; i++)
            {
                game.Host.Frames(1);
                string state = npc.currentState?.GetName();
                if (state != null && (seen.Count == 0 || seen[seen.Count - 1] != state)) seen.Add(state);
            }
            Assert.Equal(new[] { "Idle", "Enrage", "Pursue" }, seen);
            Assert.True(npc.enraged);
            Assert.True(npc.transform.position.z > -8f, "at " + npc.transform.position);
            Combat.NoErrors(game);
        }
    }

    [Fact]
    public void CampaignVisionRangeOverrideBlindsOnlyNpcsBelowMediumAlertness()
    {
        using (var game = Combat.Boot())
        {
            var mode = new CampaignMode { internalName = "ShortSight", modifiers = new System.Collections.Generic.List<CampaignMode.Modifier>
                { new CampaignMode.Modifier { key = CampaignMode.Modifier.Key.MONSTER_VISION_RANGE_OVERRIDE, value = 5f } } };
            Campaign.instance.setMode(mode);
            var investigate = new InvestigateState();
            var enrage = new EnrageState();
            NPCController npc = Combat.Brute(game, investigate, enrage);
            game.Host.Frames(1);
            NPCTarget player = npc.playerTarget;

            Assert.Equal(0f, npc.getRotationIndependentVisibility(player));
            npc.currentState = investigate;
            Assert.Equal(100f, npc.getRotationIndependentVisibility(player));
            npc.currentState = enrage;
            Assert.Equal(100f, npc.getRotationIndependentVisibility(player));
        }
    }

    [Fact]
    public void J75_TurretShootsAtThePlayerAndItsShotHurtsThePlayer()
    {
        using (var game = Combat.Boot())
        {
            Campaign.instance.difficulty = Campaign.Difficulty.NORMAL;
            GameObject turret = Combat.Place(game, "Turret", new Vector3(0f, 0f, 8f), go => go.transform.rotation = Quaternion.Euler(0f, 180f, 0f));
            Projectile shot = null;
            for (int i = 0; i < 180 && shot == null; i++)
            {
                game.Host.Frames(1);
                shot = Object.FindObjectsOfType<Projectile>().FirstOrDefault();
            }
            Assert.NotNull(shot);
            Vector3 toPlayer = (Combat.Player.transform.position + Vector3.up - shot.transform.position).normalized;
            Assert.True(Vector3.Dot(shot.transform.forward, toPlayer) > 0.99f);

            Combat.Hit(shot, Combat.Player.GetComponent<CharacterController>());
            Assert.Equal(480f, Combat.Health.CurrentHealth);
            Assert.Equal(turret.transform, Combat.Health.OriginalSource);
            Combat.NoErrors(game);
        }
    }

    [Fact]
    public void ShotNpcTurnsOnItsAttackerAndDiesWhenItsHealthRunsOut()
    {
        using (var game = Combat.Boot())
        {
            GameObject robot = Combat.Place(game, "SecurityRobot", new Vector3(0f, 0f, 8f));
            var npc = robot.GetComponent<NPCController>();
            var health = robot.GetComponent<NPCDamageHandler>();
            game.Host.Frames(2);
            Assert.True(npc.alertness < 50f);

            health.Damage(new FL_DamageInfo(100f, Combat.Player.transform, Combat.Player.transform, vp_DamageInfo.DamageType.Bullet, null, true));
            Assert.True(npc.alertness >= NPCController.ALERT_DAMAGE);
            Assert.Equal(50f, health.CurrentHealth);
            health.Damage(new FL_DamageInfo(60f, Combat.Player.transform, Combat.Player.transform, vp_DamageInfo.DamageType.Bullet, null, true));
            Assert.Equal("Dying", npc.currentState.GetName());
            game.Host.Frames(120);
            Assert.True(robot == null);
            Assert.DoesNotContain(npc, NPCController.all);
            Combat.NoErrors(game);
        }
    }

    [Fact]
    public void RestoredPowerSwitchesBackOnlyTheSecurityTeamsRobots()
    {
        using (var game = Combat.Boot())
        {
            var guard = Combat.Place(game, "SecurityRobot", new Vector3(5f, 0f, 5f)).GetComponent<SecurityRobotController>();
            var turned = Combat.Place(game, "SecurityRobot", new Vector3(-5f, 0f, 5f), go => go.GetComponent<SecurityRobotController>().startSubverted = true)
                .GetComponent<SecurityRobotController>();
            var power = Combat.Place(game, "PowerTerminal", new Vector3(0f, 0f, 2f)).GetComponent<PowerTerminal>();
            Assert.Equal(NPCController.Team.SECURITY, guard.team);
            Assert.Equal(NPCController.Team.PLAYER, turned.team);

            power.setState(PowerTerminal.PowerState.LOW);
            game.Host.Frames(90);
            Assert.Equal(NPCController.ActivationState.DEACTIVATED, guard.activationState);
            Assert.Equal(NPCController.ActivationState.DEACTIVATED, turned.activationState);

            Assert.True(Combat.Press(power.gameObject));
            game.Host.Frames(90);
            Assert.Equal(NPCController.ActivationState.ACTIVE, guard.activationState);
            Assert.Equal(NPCController.ActivationState.DEACTIVATED, turned.activationState);
            Combat.NoErrors(game);
        }
    }
}
