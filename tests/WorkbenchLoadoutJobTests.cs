/*
 * Drives the campaign flow through the workbench, parts locker, recycler and loadout screens. Each
 * test boots a game, seeds the inventory, clicks on-screen text and then checks inventory counts,
 * upgrade states, saved data, analytics log lines and draw calls. The helpers share one order:
 * clear the player's traits, enter with the items granted, wait until the workbench stops
 * animating, then quiet the host, so clicking starts from a settled screen. Saved and SavedCount
 * read back whatever the platform manager last stored, so they only show what the preceding action
 * persisted.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static CampaignFlowHelpers;

public class WorkbenchLoadoutJobTests
{
    /// Enters the flow at the workbench with these items, the clone traitless, once the workbench
    /// has settled.
    static WorkbenchScreenV2 AtWorkbench(GameBoot game, params (FL_UnitType unit, int count)[] items)
    {
        // Traits are cleared first so a trait such as the recycler bonus can't change the counts
        // the tests assert on.
        Campaign.instance.getPlayer().GetComponent<Character>().clearTraits();
        // The units are granted inside the Enter callback; TryGiveUnits' result is ignored, so a
        // refused grant only shows up later as a build that fails.
        Enter(game, () =>
        {
            foreach (var (unit, count) in items)
                Campaign.instance.getInventory().TryGiveUnits(unit, count);
        });
        WorkbenchScreenV2 workbench = WorkbenchScreenV2.instance;
        // A false result from WaitFor fails the test here instead of letting the caller click
        // while the workbench is still animating.
        Assert.True(WaitFor(game, () => !workbench.isAnimating()));
        Quiet(game);
        return workbench;
    }

    static SaveData Saved()
    {
        // SaveData.Load reads bytes as soon as LoadData returns, so the callback must already have
        // run; if it has not, new MemoryStream(null) throws.
        byte[] bytes = null;
        PlatformManager.Instance.LoadData("VB", data => bytes = data);
        return SaveData.Load(new MemoryStream(bytes));
    }

    /// How many of a unit the saved inventory holds.
    static int SavedCount(string unit)
    {
        SaveData save = Saved();
        // The "inventory.units" value bounds the indexed entries, and a missing key defaults to 0,
        // which skips the loop and returns 0. The count of the first entry whose type matches is
        // returned; for example, with entry 0 saved as Lens with count 1, SavedCount("Lens") is 1.
        for (int i = 0; i < save.GetValue<int>("inventory.units", 0); i++)
            if (save.GetValue<string>("inventory.unit." + i + ".type", null) == unit)
                return save.GetValue<int>("inventory.unit." + i + ".count", 0);
        return 0;
    }

    [Fact]
    public void J48_ClickingAnUpgradeWithAllItsPartsBuildsItFromThemAndSaves()
    {
        using (GameBoot game = Boot())
        {
            FL_PlayerInventory inventory = Campaign.instance.getInventory();
            // One Gearbox and one Lens are exactly what Shotgun_L1 uses, as the zero counts after
            // the click confirm.
            WorkbenchScreenV2 workbench = AtWorkbench(game, (Content.Gearbox, 1), (Content.Lens, 1));
            Assert.Equal(WorkbenchScreenV2.State.WORKBENCH, workbench.getState());
            Upgrade shotgun = Campaign.instance.getUpgrades().findUpgrade("Shotgun_L1");
            // The upgrade starts discovered but unbuilt, so the click is what builds it.
            Assert.Equal(Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT, shotgun.state.phase);

            Assert.True(Click(game, "Shotgun"));
            Assert.True(shotgun.crafted);
            Assert.Equal(1, Campaign.instance.getUpgrades().getLevel("Shotgun"));
            Assert.Equal(0, inventory.GetUnitCount("Gearbox"));
            Assert.Equal(0, inventory.GetUnitCount("Lens"));
            // The phase is read from the saved bytes rather than the live upgrade, which shows
            // that the build was persisted.
            Assert.True(Saved().TryGetValue("Upgrade.Shotgun_L1.state.phase", out Upgrade.State.Phase saved));
            Assert.Equal(Upgrade.State.Phase.BUILT, saved);
            Assert.Contains(game.Log, l => l.StartsWith("Analytics event upgrade_build:") && l.Contains("upgrade=Shotgun_L1"));
            // The build plays its animation, then the workbench takes input again.
            Assert.True(workbench.isAnimating());
            Assert.True(WaitFor(game, () => !workbench.isAnimating()));
        }
    }

    [Fact]
    public void LootedMinorPartsAreRecycledIntoMaterialsThatThePartsLockerBuildsAnUpgradesPartFrom()
    {
        using (GameBoot game = Boot())
        {
            Campaign.instance.getPlayer().GetComponent<Character>().clearTraits();
            FL_PlayerInventory inventory = Campaign.instance.getInventory();
            Upgrade health = Campaign.instance.getUpgrades().findUpgrade("Health_L1");
            // The items go into missionInventory, not the inventory, so they reach the player only
            // through the debrief that follows.
            Enter(game, () => inventory.missionInventory.AddRange(new FL_UnitType[] { Content.Battery, Content.Spring, Content.CircuitBoard }));
            Assert.True(Debrief(game) && Turn(game, "Workbench"));
            Assert.True(WaitFor(game, () => !WorkbenchScreenV2.instance.isAnimating()));
            Quiet(game);
            // The first click fails because the looted parts are not Health_L1's part; the locker
            // then builds a Drone controller from the recycled materials, and the second click
            // succeeds.
            Assert.True(Click(game, "Health 1"));
            Assert.False(health.crafted);

            Assert.True(Click(game, "Open"));
            Assert.True(Click(game, "Drone controller"));
            Assert.Equal(1, inventory.GetUnitCount("DroneController"));
            Assert.True(Click(game, "Return to"));
            // The return animation has to finish before the workbench takes the second Health 1
            // click.
            Assert.True(WaitFor(game, () => !WorkbenchScreenV2.instance.isAnimating()));
            Assert.True(Click(game, "Health 1"));
            Assert.True(health.crafted);
        }
    }

    [Fact]
    public void AnUpgradeMissingPartsIsNotBuiltAndAProgressUpgradeAsksBeforeReturningToTheArk()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            FL_PlayerInventory inventory = campaign.getInventory();
            // A battery on its own doesn't build Health_L1 (the battery count stays 1), while the
            // first two progress parts are all that Progress 1 needs.
            AtWorkbench(game, (Content.Battery, 1), (Content.ProgressParts[0][0], 1), (Content.ProgressParts[0][1], 1));
            Upgrades upgrades = campaign.getUpgrades();

            Assert.True(Click(game, "Health 1"));
            Assert.False(upgrades.findUpgrade("Health_L1").crafted);
            Assert.Equal(1, inventory.GetUnitCount("Battery"));

            // A progress upgrade isn't built straight away: the click opens WORKBENCH_CONFIRM, and
            // Cancel leaves it unbuilt.
            Assert.True(Click(game, "Progress 1"));
            Assert.Equal(WorkbenchScreenV2.State.WORKBENCH_CONFIRM, WorkbenchScreenV2.instance.getState());
            Assert.True(Click(game, "Cancel"));
            Assert.True(WaitFor(game, () => !WorkbenchScreenV2.instance.isAnimating()));
            Assert.False(upgrades.findUpgrade("DepthProgress_L1").crafted);

            Assert.True(Click(game, "Progress 1"));
            // Confirming with Return builds it, sets startDepth to 1 and uses up both progress
            // parts, while completions stays 0.
            Assert.True(Click(game, "Return"));
            Assert.True(upgrades.findUpgrade("DepthProgress_L1").crafted);
            Assert.Equal(1, campaign.startDepth);
            Assert.Equal(0, inventory.getAllParts().Count(p => Content.ProgressParts[0].Contains(p)));
            Assert.Equal(0, campaign.completions);
            Settle(game);
            // Pages gives the page history; after the confirm, the flow goes back through the
            // starmap to loadoutV2.
            Assert.Equal(new[] { "cutscene_one", "care_one", "workbenchV2", "starmap", "loadoutV2" }, Pages());
        }
    }

    [Fact]
    public void J49_ThePartsLockerBuildsAPartFromMaterialsAndRecyclesPartsIntoThem()
    {
        using (GameBoot game = Boot())
        {
            FL_PlayerInventory inventory = Campaign.instance.getInventory();
            // Two Plastic plus a CPU build one Lens, since both drop to 0. An EnergyCell alone
            // isn't enough for a Battery.
            WorkbenchScreenV2 workbench = AtWorkbench(game, (Content.Plastic, 2), (Content.CPU, 1), (Content.EnergyCell, 1), (Content.Gearbox, 2));
            Assert.True(Click(game, "Open"));
            Assert.Equal(WorkbenchScreenV2.State.PARTS, workbench.getState());
            // Parts of upgrades found so far show; those of upgrades still undiscovered don't.
            Assert.True(Shows(game, "Dot matrix printer"));
            Assert.False(Shows(game, "Wiring diagram"));

            Assert.True(Click(game, "Lens"));
            Assert.Equal(1, inventory.GetUnitCount("Lens"));
            Assert.Equal(0, inventory.GetUnitCount("Plastic"));
            Assert.Equal(0, inventory.GetUnitCount("CPU"));
            // The saved count matches right after the build, so the locker saves on each build.
            Assert.Equal(1, SavedCount("Lens"));
            Assert.Contains(game.Log, l => l.StartsWith("Analytics event part_build:") && l.Contains("part=Lens, part_count=1"));
            // A part missing materials isn't built.
            Assert.True(Click(game, "Battery"));
            Assert.Equal(0, inventory.GetUnitCount("Battery"));
            Assert.Equal(1, inventory.GetUnitCount("EnergyCell"));

            Assert.True(Click(game, "Activate"));
            Assert.Equal(WorkbenchScreenV2.State.RECYCLING, workbench.getState());
            // Recycling one of the two gearboxes leaves one. The material arrives over later
            // frames, hence the wait.
            Assert.True(Click(game, "Gearbox"));
            Assert.Equal(1, inventory.GetUnitCount("Gearbox"));
            // WaitFor only waits until Duranium appears; the exact amount is checked next.
            Assert.True(WaitFor(game, () => inventory.GetUnitCount("Duranium") > 0));
            Assert.Equal(1, inventory.GetUnitCount("Duranium"));
            Assert.Equal(1, SavedCount("Duranium"));
            Assert.Contains(game.Log, l => l.StartsWith("Analytics event part_recycle:") && l.Contains("part=Gearbox, part_count=1"));
            // A recycler gets more back.
            Campaign.instance.getPlayer().GetComponent<Character>().addTrait(Campaign.instance.characterTraits.getFromTag(CharacterTrait.Tag.RECYCLER));
            Assert.True(Click(game, "Gearbox"));
            Assert.True(WaitFor(game, () => inventory.GetUnitCount("Duranium") > 1));
            // With the RECYCLER trait, recycling the second gearbox gives 2 Duranium, making 3 in
            // total against 1 without it.
            Assert.Equal(3, inventory.GetUnitCount("Duranium"));

            // Exit leaves recycling and Return to leaves the locker, which brings the workbench
            // back to WORKBENCH.
            Assert.True(Click(game, "Exit"));
            Assert.True(Click(game, "Return to"));
            Assert.Equal(WorkbenchScreenV2.State.WORKBENCH, workbench.getState());
        }
    }

    /// The widths a texture was drawn at in the last frame.
    static float[] DrawnWidths(Texture texture) =>
        FUI.getInstance().GetComponent<Camera>().commandBuffers.SelectMany(c => c.buffer.draws)
            .Where(d => d.properties != null && d.properties.values.ContainsValue(texture))
            .Select(d => Mathf.Abs(d.matrix.m00)).ToArray();

    /// Where a texture was drawn, in the page's units.
    static Vector2[] DrawnAt(Texture texture) =>
        FUI.getInstance().GetComponent<Camera>().commandBuffers.SelectMany(c => c.buffer.draws)
            .Where(d => d.properties != null && d.properties.values.ContainsValue(texture))
            .Select(d => new Vector2(d.matrix.m03, d.matrix.m13)).ToArray();

    [Fact]
    public void Handyman_TheWorkbenchOffersAWeaponsAmmoFirstAndTheLoadoutOnlyTools()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            // Handyman mode is set before the grenade thrower is crafted directly through craft,
            // without going through the workbench.
            campaign.setMode(campaign.getModeByName("Handyman"));
            Upgrades upgrades = campaign.getUpgrades();
            upgrades.craft(upgrades.findUpgrade("GrenadeThrower_L1"), campaign.getPlayer(), campaign);
            AtWorkbench(game);
            // The mine thrower's ammo before the mine thrower; no gun.
            Assert.True(Shows(game, "Mine thrower ammo") && Shows(game, "Mine thrower"));
            Assert.False(Shows(game, "Pistol") || Shows(game, "Shotgun"));

            // Boarding leads to the loadout, which in this mode shows only the Tool slot with the
            // crafted thrower.
            Assert.NotNull(BoardAShipAhead(game));
            Assert.True(Shows(game, "Tool") && Shows(game, "[GrenadeThrower_L1]"));
            Assert.False(Shows(game, "Primary") || Shows(game, "Secondary") || Shows(game, "[Pistol_L1]"));
        }
    }

    [Fact]
    public void J52_TheLoadoutEquipsTheChosenWeaponOfEachShownSlotAndStartsTheMission()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            EquipmentSlots slots = campaign.getPlayer().GetComponent<EquipmentSlots>();
            Upgrades upgrades = campaign.getUpgrades();
            upgrades.craft(upgrades.findUpgrade("Shotgun_L1"), campaign.getPlayer(), campaign);
            Texture shotgun = upgrades.findUpgrade("Shotgun_L1").workbenchTexture;
            // A run restricted to primary weapons shows the primary slot only.
            campaign.weaponRestriction = Campaign.WeaponRestriction.PRIMARY;
            Enter(game);
            Assert.NotNull(BoardAShipAhead(game));
            Assert.Equal("LOADOUT", WiseMusic.getLastPageState());
            // Every slot starts with no choice (-1), so the first Start doesn't begin the mission.
            Assert.All(slots.slots, s => Assert.Equal(-1, s.selectedIndex));
            Assert.True(Click(game, "Start"));
            Assert.False(campaign.inMission);

            // The shotgun, second of the primary slot, sits at the right end of its row; held down
            // it shows at its equipped size.
            var (_, at) = game.Host.Shown().Single(t => t.text == "[Shotgun_L1]");
            // Both weapons have to share a row, so the shotgun's position is compared with the
            // pistol's for the same y and a larger x.
            var (_, pistolAt) = game.Host.Shown().Single(t => t.text == "[Pistol_L1]");
            Assert.True(at.x > pistolAt.x && at.y == pistolAt.y);
            // Pointing without pressing draws the hover size, 64; holding the mouse for two frames
            // draws it at 80.
            game.Host.Point(at.x, at.y);
            game.Host.Frames(1);
            Assert.Contains(64f, DrawnWidths(shotgun));
            Input.Hold("Mouse0");
            game.Host.Frames(2);
            Assert.Contains(80f, DrawnWidths(shotgun));
            Input.Release("Mouse0");
            game.Host.Frames(2);
            // Releasing the press selects index 1, the shotgun, in the primary slot.
            Assert.Equal(1, slots.slots[0].selectedIndex);

            // Picking the pistol instead swaps the two.
            Assert.True(Click(game, "Pistol_L1"));
            // Clicking the pistol moves the primary selection back to index 0.
            Assert.Equal(0, slots.slots[0].selectedIndex);
            game.Host.Frames(30);
            Assert.True(Click(game, "Start"));
            Assert.True(campaign.inMission);
            Assert.False(campaign.isSafe);
            // levelAttempts is 1, so the earlier Start that failed wasn't counted as an attempt.
            Assert.Equal(1, campaign.levelAttempts);
            Assert.True(LoadScreen.instance.isLoading);
        }
    }

    [Fact]
    public void TheShieldAndTheRifterAreBuiltChosenInTheirSlotsAndWieldedAboard()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            EquipmentSlots slots = campaign.getPlayer().GetComponent<EquipmentSlots>();
            // The Lens, two Gearboxes and the Battery are enough for both the Shield and the
            // Rifter builds.
            WorkbenchScreenV2 workbench = AtWorkbench(game, (Content.Lens, 1), (Content.Gearbox, 2), (Content.Battery, 1));
            Assert.True(Click(game, "Shield"));
            // The Shield's build animation must end before the workbench takes the Rifter click.
            Assert.True(WaitFor(game, () => !workbench.isAnimating()));
            Assert.True(Click(game, "Rifter"));
            Assert.True(campaign.getUpgrades().findUpgrade("Shield_L1").crafted && campaign.getUpgrades().findUpgrade("Rifter_L1").crafted);

            // The shield is a secondary, the rifter a tool.
            LevelCampaignLocation ship = BoardAShipAhead(game);
            Assert.NotNull(ship);
            // The pistol fills slot 0, so the Shield and Rifter selections land in slots 1 and 2
            // as checked next.
            Assert.True(Click(game, "Pistol_L1"));
            Assert.True(Click(game, "Shield_L1"));
            Assert.True(Click(game, "Rifter_L1"));
            Assert.Same(MissionPrefabs.Shield, slots.slots[1].getSelection());
            Assert.Same(MissionPrefabs.Rifter, slots.slots[2].getSelection());
            game.Host.Frames(30);
            Assert.True(Click(game, "Start"));

            // Aboard, the second and third slot keys wield them.
            string level = ship.levelInstance.getSummary().scene;
            // The mission counts as started only once the ship's scene is active and the load
            // screen has finished.
            Assert.True(WaitFor(game, () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == level && !LoadScreen.instance.isLoading));
            game.Host.Frames(2);
            game.Host.Press("Map");
            game.Host.Press("SetWeapon2");
            // Seventy frames give the weapon swap time to finish before the current weapon is
            // read.
            game.Host.Frames(70);
            Assert.Same(MissionPrefabs.Shield, ThePlayer.Events.CurrentWeaponUnitBankType.Get());
            game.Host.Press("SetWeapon3");
            game.Host.Frames(70);
            Assert.Same(MissionPrefabs.Rifter, ThePlayer.Events.CurrentWeaponUnitBankType.Get());
            // NoExceptions fails the test if anything threw during the mission frames.
            game.NoExceptions();
        }
    }

    [Fact]
    public void TheOneWeaponOfASlotSitsAtTheStartOfItsRowAndIsEquippedByAClick()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            EquipmentSlots slots = campaign.getPlayer().GetComponent<EquipmentSlots>();
            Texture dartGun = campaign.getUpgrades().findUpgrade("DartGun_L1").workbenchTexture;
            Enter(game);
            Assert.NotNull(BoardAShipAhead(game));

            // The primary slot (the pistol) and the secondary (the dart gun alone) are the first
            // and second of the three rows; an item's place in its row starts past the offset,
            // where the unequipped dart gun is drawn.
            float x = 376f + 150f + 250f;
            // As in the other loadout tests, no slot starts with a choice.
            Assert.All(slots.slots, s => Assert.Equal(-1, s.selectedIndex));
            // The unequipped dart gun is drawn at the computed x on the row at y 540.
            Assert.Contains(new Vector2(x, 540f), DrawnAt(dartGun));
            Assert.True(Click(game, "Pistol_L1"));
            Assert.True(Click(game, "DartGun_L1"));
            // With one weapon per slot, a single click each selects index 0 in both slots.
            Assert.Equal(0, slots.slots[0].selectedIndex);
            Assert.Equal(0, slots.slots[1].selectedIndex);
            game.Host.Frames(30);
            Assert.True(Click(game, "Start"));
            // With both slots chosen, Start begins the mission.
            Assert.True(campaign.inMission);
        }
    }
}
