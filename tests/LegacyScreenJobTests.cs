using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static StartMenuHelpers;
using Object = UnityEngine.Object;

/// The older uGUI screens (new clone, respawn goods, counters and victory, debrief, loadout, workbench),
/// opened by name from the start menu as a user of the program opens them, and driven by clicks.
public class LegacyScreenJobTests
{
    static void Tap(GameBoot game, string text) => MenuJobHelpers.Click(game, text);

    [Fact]
    public void J47_TheOldRespawnScreensMakeACloneRestoreItsGoodsAndCountTheRun()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            FL_PlayerInventory inventory = ThePlayer.Inventory;
            inventory.TryGiveUnits(Content.Fuel, 7);
            Open(game, "character");

            Character character = campaign.getPlayer().GetComponent<Character>();
            Assert.Equal(1, campaign.respawns);
            Assert.True(Shows(game, "Prisoner " + character.getName()));
            // The fuel and the ammo of the weapons built come back, one row each; no shells.
            Assert.Equal(new[] { "Fuel 3", "Pistol bullets 12" }, Object.FindObjectOfType<Respawn>().goodies.GetComponentsInChildren<GoodieEntry>()
                .Select(e => e.typeText.text + " " + e.countText.text));
            Assert.Equal(12, inventory.GetUnitCount("PistolBullet"));
            Assert.Equal(0, inventory.GetUnitCount("ShotgunShell"));
            Assert.False(campaign.respawning);
            // The player is away while the screen is up.
            Assert.False(campaign.getPlayer().gameObject.activeSelf);

            // The loadout that follows counts the run.
            Open(game, "loadout");
            Assert.True(campaign.getPlayer().gameObject.activeSelf);
            Assert.True(Shows(game, "Clone generation: 1"));
            Assert.True(Shows(game, "Day: 1"));
            Assert.True(Shows(game, "Fuel: 3"));
            // And the victory label counts the clones the run took.
            Open(game, "victory");
            Assert.True(Shows(game, "Victory! Clone Generation: 1"));
        }
    }

    [Fact]
    public void J86_TheOldDebriefKeepsNeededPartsAndRecyclesTheRest()
    {
        using (GameBoot game = Boot())
        {
            Campaign.instance.getPlayer().GetComponent<Character>().clearTraits();
            FL_PlayerInventory inventory = ThePlayer.Inventory;
            inventory.missionInventory.AddRange(new FL_UnitType[] { Content.Gearbox, Content.Fuel, Content.Scrap, Content.Teapot });
            int fuel = inventory.GetUnitCount("Fuel");
            Campaign.instance.respawning = false;
            Open(game, "debrief");

            Assert.True(Shows(game, "Mission Complete"));
            Assert.Equal(new[] { "Gearbox Kept", "Scrap Recycled", "Teapot Recycled" },
                Object.FindObjectOfType<Debrief>().ammo.GetComponentsInChildren<LootEntry>().Select(e => e.typeText.text + " " + e.countText.text));
            Assert.Equal(1, inventory.GetUnitCount("Gearbox"));
            Assert.Equal(1, inventory.GetUnitCount("Duranium"));
            Assert.Equal(1, inventory.GetUnitCount("BioMass"));
            // A mission item that is no part goes to stock.
            Assert.Equal(fuel + 1, inventory.GetUnitCount("Fuel"));
            Assert.Empty(inventory.missionInventory);
            Assert.False(Campaign.instance.getPlayer().gameObject.activeSelf);
        }
    }

    [Fact]
    public void AfterADeathTheOldDebriefLosesTheHaulAndHealsTheNextClone()
    {
        using (GameBoot game = Boot())
        {
            FL_PlayerInventory inventory = ThePlayer.Inventory;
            ThePlayer.Health.CurrentHealth = 1f;
            inventory.missionInventory.Add(Content.Spring);
            Campaign.instance.respawning = true;
            Open(game, "debrief");

            Assert.True(Shows(game, "You Died"));
            Assert.Equal(ThePlayer.Health.MaxHealth, ThePlayer.Health.CurrentHealth);
            Assert.Equal(0, inventory.GetUnitCount("Spring"));
            Assert.Empty(inventory.missionInventory);
            Assert.Empty(Object.FindObjectsOfType<LootEntry>());
        }
    }

    [Fact]
    public void J53_TheOldLoadoutListsTheBuiltWeaponsEquipsTheOneClickedAndLaunchesTheMission()
    {
        using (GameBoot game = StarMapHelpers.Boot())
        {
            LevelCampaignLocation ship = StarMapHelpers.AheadOf<LevelCampaignLocation>();
            StarMapHelpers.Arrive(game, ship);
            Campaign campaign = Campaign.instance;
            Upgrades upgrades = campaign.getUpgrades();
            upgrades.craft(upgrades.findUpgrade("Shotgun_L1"), campaign.getPlayer(), campaign);
            Character character = campaign.getPlayer().GetComponent<Character>();
            character.clearTraits();
            game.Host.Run("console trait READY_FOR_ANYTHING");
            EquipmentSlots slots = campaign.getPlayer().GetComponent<EquipmentSlots>();
            Open(game, "loadout");

            // The run's fuel is counted off the kept player, awake on the page.
            Assert.True(Shows(game, "Fuel: " + ThePlayer.Inventory.GetUnitCount("Fuel")));
            Assert.True(Shows(game, "Pistol [0]"));
            // The only secondary weapon is chosen for the player.
            Assert.True(Shows(game, "Dart gun [0]"));
            Assert.Equal(0, slots.slots[1].selectedIndex);

            Tap(game, "Shotgun [0]");
            Assert.Equal(1, slots.slots[0].selectedIndex);
            LoadoutItemButton[] primary = Object.FindObjectOfType<LoadoutManager>().slots[0].buttons;
            Assert.Equal(1.25f, primary[1].GetComponent<Image>().transform.localScale.x);
            Assert.Equal(1f, primary[0].GetComponent<Image>().transform.localScale.x);

            // Launch turns to the page that starts the mission; ready for anything, leaving the
            // loadout takes one more weapon not chosen.
            Tap(game, "Launch");
            Assert.Same(Content.Pistol, slots.extraItem);
            CampaignFlowHelpers.WaitFor(game, () => SceneManager.GetActiveScene().name == ship.levelInstance.getSummary().scene, 200);
            Assert.True(campaign.inMission);
            Assert.Equal(ship.levelInstance.getSummary().scene, SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void J51_TheOldWorkbenchBuildsPartsAndUpgradesAndRecyclesParts()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            campaign.getPlayer().GetComponent<Character>().clearTraits();
            FL_PlayerInventory inventory = ThePlayer.Inventory;
            inventory.TryGiveUnits(Content.Gearbox, 1);
            inventory.TryGiveUnits(Content.Plastic, 2);
            inventory.TryGiveUnits(Content.CPU, 1);
            inventory.TryGiveUnits(Content.Battery, 1);
            foreach (PartItem part in Content.ProgressParts[0]) inventory.TryGiveUnits(part, 1);
            Open(game, "workbench");
            WorkbenchScreen screen = Object.FindObjectOfType<WorkbenchScreen>();
            Assert.True(CampaignFlowHelpers.WaitFor(game, () => !screen.getIsAnimating()));

            // The parts locker builds a lens from materials and recycles a battery into them.
            Tap(game, "Parts Locker");
            Tap(game, "Lens");
            Assert.Equal(1, inventory.GetUnitCount("Lens"));
            Assert.Equal(0, inventory.GetUnitCount("Plastic"));
            Assert.True(Shows(game, "x1"));
            Tap(game, "Recycle");
            Tap(game, "Battery");
            Assert.Equal(0, inventory.GetUnitCount("Battery"));
            Assert.Equal(1, inventory.GetUnitCount("EnergyCell"));
            // The profile's inventory tab lists the parts held.
            Assert.Contains(game.Host.Texts(), t => t.text.Contains("Lens  x1") && !t.text.Contains("Battery"));

            // Back at the workbench the shotgun shows it can be built; once still, the run is saved.
            PlatformManager.Instance.DeleteData("VB");
            Tap(game, "Back");
            Assert.True(screen.getIsAnimating());
            Assert.True(CampaignFlowHelpers.WaitFor(game, () => !screen.getIsAnimating()));
            Assert.True(PlatformManager.Instance.SaveExists());
            Tap(game, "Shotgun");
            Assert.True(campaign.getUpgrades().findUpgrade("Shotgun_L1").crafted);
            Assert.Equal(0, inventory.GetUnitCount("Gearbox"));
            Assert.Equal(0, inventory.GetUnitCount("Lens"));
            Assert.True(CampaignFlowHelpers.WaitFor(game, () => !screen.getIsAnimating()));
            Assert.NotNull(GameObject.Find("Mk1"));

            // The progress build, once confirmed, turns to its cutscene's page.
            Tap(game, "DepthProgress");
            Tap(game, "Confirm");
            Assert.True(CampaignFlowHelpers.WaitFor(game, () => PageManager.master.scroll == 1f && CampaignFlowHelpers.Shows(game, "[Frame1]")));
            game.NoExceptions();
        }
    }

    [Fact]
    public void TheOldCraftingListBuildsAnUpgradeWhosePartsAreHeldAndRefusesOneWhoseAreNot()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            campaign.getPlayer().GetComponent<Character>().clearTraits();
            FL_PlayerInventory inventory = ThePlayer.Inventory;
            inventory.TryGiveUnits(Content.Gearbox, 1);
            Open(game, "workbench");
            WorkbenchScreen screen = Object.FindObjectOfType<WorkbenchScreen>();
            Assert.True(CampaignFlowHelpers.WaitFor(game, () => !screen.getIsAnimating()));
            CraftToggle Toggle(string upgrade) => Object.FindObjectsOfType<CraftToggle>().Single(t => t.name == upgrade);

            // The pistol's ammo wants the gearbox held: its toggle builds it and turns green.
            Tap(game, "PistolAmmo_L1");
            Assert.True(campaign.getUpgrades().findUpgrade("PistolAmmo_L1").crafted);
            Assert.Equal(0, inventory.GetUnitCount("Gearbox"));
            Assert.True(Toggle("PistolAmmo_L1").checkImage.enabled);
            Assert.Equal(Color.green, Toggle("PistolAmmo_L1").checkImage.color);

            // Health wants a battery and a drone controller, not held: refused, red; once they are
            // held, the next click builds it.
            Tap(game, "Health_L1");
            Assert.False(campaign.getUpgrades().findUpgrade("Health_L1").crafted);
            Assert.True(Toggle("Health_L1").crossImage.enabled);
            Assert.Equal(Color.red, Toggle("Health_L1").crossImage.color);
            inventory.TryGiveUnits(Content.Battery, 1);
            inventory.TryGiveUnits(Content.DroneController, 1);
            campaign.getUpgrades().refreshStates();
            Tap(game, "Health_L1");
            Assert.True(campaign.getUpgrades().findUpgrade("Health_L1").crafted);
            game.NoExceptions();
        }
    }
}
