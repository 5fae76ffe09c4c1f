using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static CampaignFlowHelpers;

/// The older uGUI screens (new character, respawn, counters, debrief, loadout, workbench), built as
/// their scenes held them: a canvas with the screen and its texts, the run's campaign and player.
public class LegacyScreenJobTests
{
    static GameObject Canvas() => new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));

    static T Under<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    static Text Label(GameObject parent, string name) => Under<Text>(parent, name);

    static Text Title(GameObject canvas, int slot)
    {
        Text title = Label(canvas, "Slot" + slot);
        title.rectTransform.anchoredPosition = new Vector2(-600f, 200f * slot);
        return title;
    }

    [Fact]
    public void J47_TheOldRespawnScreensMakeACloneRestoreItsGoodsAndCountTheRun()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            PlayerPersistence player = campaign.getPlayer();
            FL_PlayerInventory inventory = campaign.getInventory();
            inventory.TryGiveUnits(Content.Fuel, 7);
            GoodieEntry goodie = EngineLoop.Asset(() =>
            {
                var go = new GameObject("Goodie", typeof(RectTransform));
                GoodieEntry entry = go.AddComponent<GoodieEntry>();
                entry.typeText = Label(go, "Type");
                entry.countText = Label(go, "Count");
                return go;
            }).GetComponent<GoodieEntry>();
            NewCharacterManager clone = null;
            Respawn respawn = null;
            Text clones = null, day = null, fuel = null;
            game.Build(() =>
            {
                GameObject canvas = Canvas();
                clone = Under<NewCharacterManager>(canvas, "NewCharacter");
                clone.nameText = Label(clone.gameObject, "Name"); clone.genderText = Label(clone.gameObject, "Gender");
                clone.trait1Text = Label(clone.gameObject, "Trait1"); clone.trait2Text = Label(clone.gameObject, "Trait2");
                clone.trait1DetailText = Label(clone.gameObject, "Detail1"); clone.trait2DetailText = Label(clone.gameObject, "Detail2");
                respawn = Under<Respawn>(canvas, "Respawn");
                respawn.entryPrefab = goodie;
                respawn.goodies = Under<RectTransform>(canvas, "Goodies");
                vp_Inventory turbo = respawn.gameObject.AddComponent<vp_Inventory>();
                turbo.TryGiveUnits(Content.Fuel, 3);
                turbo.TryGiveUnits(Content.PistolBullet, 12);
                turbo.TryGiveUnits(Content.ShotgunShell, 6);
            });
            game.Host.Frames(1);

            Character character = player.GetComponent<Character>();
            Assert.Equal(2, campaign.respawns);
            Assert.Equal("Prisoner " + character.getName(), clone.nameText.text);
            // The fuel and the ammo of the weapons built come back, one row each; no shells.
            Assert.Equal(new[] { "Fuel 3", "Pistol bullets 12" }, respawn.goodies.GetComponentsInChildren<GoodieEntry>().Select(e => e.typeText.text + " " + e.countText.text));
            Assert.Equal(12, inventory.GetUnitCount("PistolBullet"));
            Assert.Equal(0, inventory.GetUnitCount("ShotgunShell"));
            Assert.False(campaign.respawning);

            // The player is away while the screen is up.
            Assert.False(player.gameObject.activeSelf);
            Object.Destroy(respawn.gameObject);
            game.Host.Frames(1);
            Assert.True(player.gameObject.activeSelf);

            // The counters of the run.
            game.Build(() =>
            {
                GameObject canvas = Canvas();
                clones = Label(canvas, "Clones"); clones.gameObject.AddComponent<CloneCount>();
                day = Label(canvas, "Day"); day.gameObject.AddComponent<DayCount>();
                fuel = Label(canvas, "Fuel"); fuel.gameObject.AddComponent<FuelCount>();
            });
            game.Host.Frames(1);
            Assert.Equal("Clone generation: 2", clones.text);
            Assert.Equal("Day: 1", day.text);
            Assert.Equal("Fuel: 3", fuel.text);
        }
    }

    static Debrief OldDebrief(GameBoot game)
    {
        LootEntry row = EngineLoop.Asset(() =>
        {
            var go = new GameObject("Row", typeof(RectTransform));
            LootEntry entry = go.AddComponent<LootEntry>();
            entry.typeText = Label(go, "Type"); entry.countText = Label(go, "Count"); entry.totalText = Label(go, "Total");
            return go;
        }).GetComponent<LootEntry>();
        Debrief debrief = null;
        game.Build(() =>
        {
            GameObject canvas = Canvas();
            debrief = Under<Debrief>(canvas, "Debrief");
            debrief.entryPrefab = row;
            debrief.title = Label(canvas, "Title");
            debrief.ammo = Under<RectTransform>(canvas, "Ammo");
            debrief.components = Under<RectTransform>(canvas, "Components");
            debrief.resources = Under<RectTransform>(canvas, "Resources");
        });
        game.Host.Frames(1);
        return debrief;
    }

    [Fact]
    public void J86_TheOldDebriefKeepsNeededPartsAndRecyclesTheRest()
    {
        using (GameBoot game = Boot())
        {
            Campaign.instance.getPlayer().GetComponent<Character>().clearTraits();
            FL_PlayerInventory inventory = Campaign.instance.getInventory();
            inventory.missionInventory.AddRange(new FL_UnitType[] { Content.Spring, Content.Scrap, Content.Teapot });
            Debrief debrief = OldDebrief(game);

            Assert.Equal("Mission Complete", debrief.title.text);
            Assert.Equal(new[] { "Spring Kept", "Scrap Recycled", "Teapot Recycled" },
                debrief.ammo.GetComponentsInChildren<LootEntry>().Select(e => e.typeText.text + " " + e.countText.text));
            Assert.Equal(1, inventory.GetUnitCount("Spring"));
            Assert.Equal(1, inventory.GetUnitCount("Duranium"));
            Assert.Equal(1, inventory.GetUnitCount("BioMass"));
            Assert.Empty(inventory.missionInventory);
            Assert.False(Campaign.instance.getPlayer().gameObject.activeSelf);
        }
    }

    [Fact]
    public void J86_AfterADeathTheOldDebriefLosesTheHaulAndHealsTheNextClone()
    {
        using (GameBoot game = Boot())
        {
            FL_PlayerInventory inventory = Campaign.instance.getInventory();
            FL_PlayerDamageHandler health = Campaign.instance.getPlayer().GetComponent<FL_PlayerDamageHandler>();
            health.CurrentHealth = 1f;
            inventory.missionInventory.Add(Content.Spring);
            Campaign.instance.respawning = true;
            Debrief debrief = OldDebrief(game);
            Assert.Equal("You Died", debrief.title.text);
            Assert.Equal(health.MaxHealth, health.CurrentHealth);
            Assert.Equal(0, inventory.GetUnitCount("Spring"));
            Assert.Empty(inventory.missionInventory);
            Assert.Empty(debrief.ammo.GetComponentsInChildren<LootEntry>());
        }
    }

    [Fact]
    public void J53_TheOldLoadoutListsTheBuiltWeaponsAndEquipsTheOneClicked()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            Upgrades upgrades = campaign.getUpgrades();
            upgrades.craft(upgrades.findUpgrade("Shotgun_L1"), campaign.getPlayer(), campaign);
            Character character = campaign.getPlayer().GetComponent<Character>();
            character.clearTraits();
            character.addTrait(new CharacterTrait { tag = CharacterTrait.Tag.READY_FOR_ANYTHING, alignment = CharacterTrait.Alignment.POSITIVE });
            EquipmentSlots slots = campaign.getPlayer().GetComponent<EquipmentSlots>();
            LoadoutManager loadout = null;
            game.Build(() =>
            {
                GameObject canvas = Canvas();
                new GameObject("EventSystem").AddComponent<EventSystem>();
                loadout = Under<LoadoutManager>(canvas, "Loadout");
                loadout.slots = Enumerable.Range(0, 2).Select(s => new LoadoutManager.SlotInterface
                {
                    title = Title(canvas, s),
                    buttons = Enumerable.Range(0, 2).Select(b =>
                    {
                        LoadoutItemButton item = Under<LoadoutItemButton>(canvas, "Item" + s + b);
                        item.GetComponent<RectTransform>().anchoredPosition = new Vector2(300f * b - 300f, 200f * s);
                        item.gameObject.AddComponent<Image>();
                        Label(item.gameObject, "Label");
                        item.gameObject.AddComponent<Button>().onClick.AddListener(item.onClick);
                        return item;
                    }).ToArray(),
                }).ToArray();
            });
            game.Host.Frames(1);
            LoadoutItemButton[] primary = loadout.slots[0].buttons;
            Assert.Equal(new[] { "Pistol [12]", "Shotgun [0]" }, primary.Select(b => b.text.text));
            // The only secondary weapon is chosen for the player.
            Assert.Equal("Dart gun [4]", loadout.slots[1].buttons[0].text.text);
            Assert.False(loadout.slots[1].buttons[1].gameObject.activeSelf);
            Assert.Equal(0, slots.slots[1].selectedIndex);

            Assert.True(game.Host.Click("Shotgun [0]"));
            game.Host.Frames(1);
            Assert.Equal(1, slots.slots[0].selectedIndex);
            Assert.Equal(1.25f, primary[1].GetComponent<Image>().transform.localScale.x);
            Assert.Equal(1f, primary[0].GetComponent<Image>().transform.localScale.x);

            // Ready for anything: leaving takes one more weapon not chosen.
            loadout.onLeave();
            Assert.Same(Content.Pistol, slots.extraItem);
        }
    }

    [Fact]
    public void J51_TheOldWorkbenchBuildsPartsAndUpgradesAndRecyclesParts()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            campaign.getPlayer().GetComponent<Character>().clearTraits();
            FL_PlayerInventory inventory = campaign.getInventory();
            inventory.TryGiveUnits(Content.Spring, 1);
            inventory.TryGiveUnits(Content.Plastic, 2);
            inventory.TryGiveUnits(Content.CPU, 1);
            inventory.TryGiveUnits(Content.Gearbox, 1);
            WorkbenchScreen screen = null;
            UpgradeElement shotgun = null;
            UnityEngine.UI.PartElement lens = null, gearbox = null;
            game.Build(() =>
            {
                GameObject canvas = Canvas();
                Under<ProfileTabs>(canvas, "ProfileTabs").inventoryList = Under<TextMeshProUGUI>(canvas, "InventoryList");
                screen = Under<WorkbenchScreen>(canvas, "Workbench");
                screen.workbench = Under<RectTransform>(screen.gameObject, "Upgrades").gameObject;
                screen.partsLocker = Under<RectTransform>(screen.gameObject, "PartsLocker").gameObject;
                screen.partsBuildMode = Under<RectTransform>(screen.partsLocker, "Build").gameObject;
                screen.partsRecycleMode = Under<RectTransform>(screen.partsLocker, "Recycle").gameObject;
                screen.confirmOverlay = Under<ConfirmProgress>(screen.gameObject, "Confirm");
                shotgun = Under<UpgradeElement>(screen.workbench, "Shotgun");
                shotgun.baseUpgradeName = "Shotgun";
                shotgun.glow = Under<Image>(shotgun.gameObject, "Glow").gameObject;
                shotgun.unknown = Under<Image>(shotgun.gameObject, "Unknown").gameObject;
                shotgun.blueprint = Under<Image>(shotgun.gameObject, "Blueprint").gameObject;
                shotgun.items = new[] { Under<Image>(shotgun.gameObject, "Mk1").gameObject, Under<Image>(shotgun.gameObject, "Mk2").gameObject };
                lens = Under<UnityEngine.UI.PartElement>(screen.partsLocker, "Lens");
                lens.part = Content.Lens;
                lens.countText = Under<TextMeshProUGUI>(lens.gameObject, "Count");
                gearbox = Under<UnityEngine.UI.PartElement>(screen.partsLocker, "Gearbox");
                gearbox.part = Content.Gearbox;
            });
            Inspector.Fill(screen.gameObject);
            game.Host.Frames(1);

            screen.onNavigateTo();
            screen.onArriveAt();
            WaitFor(game, () => !screen.getIsAnimating());

            // The parts locker builds a lens from materials and recycles a gearbox into them.
            screen.showPartsLocker();
            lens.OnSubmit(null);
            Assert.Equal(1, inventory.GetUnitCount("Lens"));
            Assert.Equal(0, inventory.GetUnitCount("Plastic"));
            Assert.Equal("x1", lens.countText.text);
            screen.showPartsRecycle();
            gearbox.OnSubmit(null);
            Assert.Equal(0, inventory.GetUnitCount("Gearbox"));
            Assert.Equal(1, inventory.GetUnitCount("Duranium"));

            // Coming back to the workbench the shotgun shows it can be built; once still, the run is
            // saved.
            screen.returnFromPartsLocker();
            WaitFor(game, () => !screen.getIsAnimating());
            PlatformManager.Instance.DeleteData("VB");
            screen.onNavigateTo();
            screen.onArriveAt();
            Assert.True(screen.getIsAnimating());
            Assert.True(WaitFor(game, () => !screen.getIsAnimating()));
            Assert.True(PlatformManager.Instance.SaveExists());
            shotgun.OnSubmit(null);
            Assert.True(campaign.getUpgrades().findUpgrade("Shotgun_L1").crafted);
            Assert.Equal(0, inventory.GetUnitCount("Spring"));
            Assert.Equal(0, inventory.GetUnitCount("Lens"));
            Assert.True(WaitFor(game, () => !screen.getIsAnimating()));
            Assert.True(shotgun.items[0].activeSelf);
        }
    }
}
