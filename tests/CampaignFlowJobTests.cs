/*
 * Exercises the campaign flow's jobs end to end: each test boots a run, arranges the run's state,
 * and checks the pages queued, what the screen shows, the inventory and the saved data. Most tests
 * enter the flow again through Enter, whose prepare callback runs before the flow queues its
 * pages, so anything that should change the queue or the care package has to be set inside it.
 * Clicks act on on-screen text, frames are advanced explicitly, and every wait is bounded. Sound
 * is checked through the post counts AkSoundEngine records, and each GameBoot is disposed by its
 * using block.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static CampaignFlowHelpers;

public class CampaignFlowJobTests
{
    /// <summary>
    /// The pages that close every flow queued here except the end cutscene; expected page lists are
    /// a prefix concatenated with these.
    /// </summary>
    static readonly string[] MissionPages = { "workbenchV2", "starmap", "loadoutV2" };

    [Fact]
    public void J83_ANewRunQueuesTheIntroTheCloneAndThePagesBeforeTheMissionAndSavesWhenAllStarted()
    {
        using (GameBoot game = Boot())
        {
            // A new run's flow puts the clone's page between the second and third intro cutscene,
            // then the three mission pages.
            Assert.Equal(new[] { "cutscene_intro_1", "cutscene_intro_2", "characterV2", "cutscene_intro_3" }.Concat(MissionPages), Pages());
            // The first flow has already set the flag that Enter adds again later.
            Assert.Contains("cs0_1a", CampaignDialog.instance.flags);
            Assert.True(Campaign.instance.isSafe);
            // The first flow saves, and isSafe is set by the time all its pages have started.
            Assert.True(PlatformManager.Instance.SaveExists());

            // One screen a page: the next page's button scrolls it into view.
            Assert.Equal(0f, PageManager.master.scroll);
            // Turn's target is scroll + 1, so one Continue moves the master from page 0 to page 1.
            Assert.True(Turn(game, "Continue"));
            Assert.Equal(1f, PageManager.master.scroll);
            // The first page's own scroll follows the master's.
            Assert.Equal(1f, Page("cutscene_intro_1").scroll);
        }
    }

    /// <summary>
    /// Each case names a run state that the switch sets inside prepare, and the comma-separated
    /// pages it expects before the mission pages.
    /// </summary>
    [Theory]
    [InlineData("haul", "debriefV2")]
    [InlineData("empty", "")]
    [InlineData("first death", "cutscene_death_1,characterV2,cutscene_death_2")]
    [InlineData("deep death", "cutscene_short_death,character_2")]
    [InlineData("progress", "cutscene_one,care_one")]
    [InlineData("demo", "character_0")]
    public void BetweenMissionsTheFlowOpensWithWhatTheRunAsksFor(string run, string firstPages)
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            Enter(game, () =>
            {
                // "empty" matches no case, so that run is entered unchanged.
                switch (run)
                {
                    // A haul left in the mission inventory puts the debrief first.
                    case "haul": campaign.getInventory().missionInventory.Add(Content.Scrap); break;
                    case "first death": campaign.respawning = true; break;
                    // The same respawn at start depth 2 gets the short death cutscene and
                    // character_2 instead of the first death's three pages.
                    case "deep death": campaign.respawning = true; campaign.startDepth = 2; break;
                    case "progress": CampaignDialog.instance.flags.Add("want_cutscene_one"); break;
                    case "demo": campaign.demoMode = true; break;
                }
            });
            // "".Split(',') yields one empty name, not none, so the empty case is built by hand.
            string[] first = firstPages.Length == 0 ? new string[0] : firstPages.Split(',');
            Assert.Equal(first.Concat(MissionPages), Pages());
            // Checked in every case: in the progress run, queuing the cutscene removes the flag.
            Assert.DoesNotContain("want_cutscene_one", CampaignDialog.instance.flags);
        }
    }

    [Fact]
    public void TheEndCutsceneEndsTheFlowAndARequestedCutsceneDoesNotSave()
    {
        using (GameBoot game = Boot())
        {
            // The save is deleted first, so if none exists afterwards, the end flow wrote none.
            PlatformManager.Instance.DeleteData("VB");
            Enter(game, () => CampaignDialog.instance.flags.Add("want_cutscene_end"));
            // Only the two end pages: no mission pages follow.
            Assert.Equal(new[] { "cutscene_end_1", "cutscene_end_2" }, Pages());
            Assert.True(Campaign.instance.isSafe);
            Assert.False(PlatformManager.Instance.SaveExists());
        }
    }

    [Fact]
    public void J84_ACutscenePagePlaysItsComicOnceAndHoldsThePageUntilItEnds()
    {
        // The developers' cutscene test scene lays the first cutscenes' pages side by side.
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // Opened from the start menu rather than a run, so Settle is called here instead of
            // through Boot.
            StartMenuHelpers.Open(game, "cutscenetest");
            Settle(game);
            Assert.Equal(new[] { "cutscene_intro_1", "cutscene_intro_2", "cutscene_intro_3" }, Pages());
            CutsceneAnimation first = Page("cutscene_intro_1").GetComponentInChildren<CutsceneAnimation>();
            CutsceneAnimation second = Page("cutscene_intro_2").GetComponentInChildren<CutsceneAnimation>();
            // The first page's comic starts on arrival; the second has not played yet.
            Assert.True(first.isPlaying());
            Assert.False(second.hasPlayed);
            // The music's page state while the intro cutscene is in view.
            Assert.Equal("TITLES", WiseMusic.getLastPageState());

            // While the comic plays the page's buttons don't answer.
            Assert.True(Click(game, "Continue"));
            game.Host.Frames(20);
            Assert.Equal(0f, PageManager.master.scroll);

            // The result is not checked; Turn would keep retrying for up to 20 tries while the
            // comic holds the page.
            WaitFor(game, () => !first.isPlaying());
            Assert.True(Turn(game, "Continue"));
            Assert.True(second.isPlaying());

            // Back to the first page: its comic has played and doesn't play again.
            WaitFor(game, () => !second.isPlaying());
            // by -1 makes the target scroll 0.
            Assert.True(Turn(game, "Back", -1));
            Assert.Equal(0f, PageManager.master.scroll);
            Assert.True(first.hasPlayed);
            Assert.False(first.isPlaying());

            // The page's picture loops its frames.
            UnityEngine.UI.Image picture = Page("cutscene_intro_1").GetComponentInChildren<ImageAnimator>().GetComponent<UnityEngine.UI.Image>();
            var shown = new HashSet<Sprite>();
            // The sprite is sampled once per frame for 40 frames; the set keeps each distinct
            // sprite once.
            for (int i = 0; i < 40; i++, game.Host.Frames(1))
                shown.Add(picture.sprite);
            // The set is sorted by sprite name, so FlowContent.Frames must list the same sprites
            // in name order.
            Assert.Equal(FlowContent.Frames, shown.OrderBy(f => f.name));
        }
    }

    [Fact]
    public void J43_TheCloneOfANewRunIsGeneratedWithTraitsAndAPhotoAndCountsAsANewCharacter()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            Character clone = campaign.getPlayer().GetComponent<Character>();
            // A new run's first clone already counts as the first respawn.
            Assert.Equal(1, campaign.respawns);
            Assert.NotEqual(string.Empty, clone.data.firstName);
            // Exactly two traits, positive first, then negative.
            Assert.Equal(new[] { CharacterTrait.Alignment.POSITIVE, CharacterTrait.Alignment.NEGATIVE }, clone.data.traits.Select(t => t.alignment));
            // The photo name is one of the male or female textures of some entry in the campaign's
            // photos.
            Assert.Contains(clone.data.photo, campaign.photos.SelectMany(p => p.male.Concat(p.female)).Select(t => t.name));

            Assert.True(Turn(game, "Continue"));
            // New Clone turns from the first intro cutscene to the clone's page.
            Assert.True(Turn(game, "New Clone"));
            // The clients counter is 0 until the character screen reaches CARE_PACKAGE_ANIM, so
            // the clone counts only once that stage is shown.
            Assert.Equal(0, PlayerPrefs.GetInt("achievements.clients"));
            // >= relies on the enum listing the states in the order the screen passes through
            // them.
            Assert.True(WaitFor(game, () => CharacterScreenV2.instance.getState() >= CharacterScreenV2.State.CARE_PACKAGE_ANIM));
            Assert.True(Shows(game, clone.getName()));
            Assert.Equal(1, PlayerPrefs.GetInt("achievements.clients"));
        }
    }

    [Fact]
    public void J44_ARespawnedCloneGetsACarePackageThatFliesIntoTheProfileWhenReceived()
    {
        using (GameBoot game = Boot())
        {
            FL_PlayerInventory inventory = Campaign.instance.getInventory();
            // The 5 fuel given here are gone after the respawn, so the crate replaces the fuel
            // rather than adding to it.
            inventory.TryGiveUnits(Content.Fuel, 5);
            Enter(game, () => { Campaign.instance.respawning = true; Campaign.instance.startDepth = 2; });
            Assert.Equal(2, Campaign.instance.respawns);
            // Entering the flow consumes the respawning request and raises the respawn count to 2.
            Assert.False(Campaign.instance.respawning);
            // The crate replaces the consumables: 2 fuel, 2 food, 3 nanobots, and ammo for the
            // weapons built (pistol and dart gun), none for the others.
            Assert.Equal(2, inventory.GetUnitCount("Fuel"));
            Assert.Equal(2, inventory.GetUnitCount("Food"));
            Assert.Equal(3, inventory.GetUnitCount("Nanobot"));
            Assert.Equal(12, inventory.GetUnitCount("PistolBullet"));
            Assert.Equal(4, inventory.GetUnitCount("PoisonDart"));
            Assert.Equal(0, inventory.GetUnitCount("ShotgunShell"));
            Assert.Equal(0, inventory.GetUnitCount("Resurrect"));

            Assert.True(Turn(game, "New Clone"));
            CharacterScreenV2 screen = CharacterScreenV2.instance;
            // CARE_PACKAGE_CLICKBREAK is the stage that waits for Receive.
            Assert.True(WaitFor(game, () => screen.getState() == CharacterScreenV2.State.CARE_PACKAGE_CLICKBREAK));
            // Both crate fuel units stay unawarded until Receive is clicked, and none are left
            // after.
            Assert.Equal(2, screen.countUnawardedCarePackageItems(Content.Fuel, 2));

            Assert.True(Click(game, "Receive"));
            Assert.True(WaitFor(game, () => screen.getState() == CharacterScreenV2.State.FINISHED));
            Assert.Equal(0, screen.countUnawardedCarePackageItems(Content.Fuel, 2));
            // Once received, the character_2 page's profile shows the Status tab, where the fuel
            // count appears.
            Assert.Equal(ProfileDisplay.Tab.STATUS, Page("character_2").getProfileDisplay().currentTab);
            Assert.True(Shows(game, "2 fuel"));
            Assert.True(Turn(game, "Workbench"));
        }
    }

    /// A respawned clone of a run that built these upgrades; its inventory once the crate is in.
    static FL_PlayerInventory Respawned(GameBoot game, params string[] built)
    {
        Campaign campaign = Campaign.instance;
        Upgrades upgrades = campaign.getUpgrades();
        // Crafted before Enter so that the care package filled during Enter sees the upgrades.
        foreach (string name in built)
            upgrades.craft(upgrades.findUpgrade(name), campaign.getPlayer(), campaign);
        Enter(game, () => campaign.respawning = true);
        return campaign.getInventory();
    }

    [Fact]
    public void AFuelReserveGivesARespawnedCloneMoreFuelAndFood()
    {
        using (GameBoot game = Boot())
        {
            FL_PlayerInventory inventory = Respawned(game, "FuelRespawn_L1");
            // 3 fuel and 3 food with the reserve built.
            Assert.Equal(3, inventory.GetUnitCount("Fuel"));
            Assert.Equal(3, inventory.GetUnitCount("Food"));
        }
    }

    [Fact]
    public void AnAmmoReserveGivesARespawnedCloneHalfAsMuchAmmoAgain()
    {
        using (GameBoot game = Boot())
        {
            FL_PlayerInventory inventory = Respawned(game, "AmmoRespawn_L1");
            // 18 = 12 + 6 and 6 = 4 + 2: the 12 bullets and 4 darts of the respawn test, plus half
            // as much again.
            Assert.Equal(18, inventory.GetUnitCount("PistolBullet"));
            Assert.Equal(6, inventory.GetUnitCount("PoisonDart"));
        }
    }

    [Fact]
    public void HealthLevelsAddUpForEveryCloneAndTheSecondResurrectionKeepsTwo()
    {
        using (GameBoot game = Boot())
        {
            FL_PlayerDamageHandler health = Campaign.instance.getPlayer().GetComponent<FL_PlayerDamageHandler>();
            float before = health.MaxHealth;
            Upgrades upgrades = Campaign.instance.getUpgrades();
            // The three health levels are crafted onto the current clone and add 650 to its
            // maximum between them.
            foreach (string name in new[] { "Health_L1", "Health_L2", "Health_L3" })
                upgrades.craft(upgrades.findUpgrade(name), Campaign.instance.getPlayer(), Campaign.instance);
            Assert.Equal(before + 650f, health.MaxHealth);

            // The next clone's maximum is its own (by its health trait) and the three levels again;
            // its crate tops the resurrections up to two.
            FL_PlayerInventory inventory = Respawned(game, "Resurrect_L1", "Resurrect_L2");
            Character clone = Campaign.instance.getPlayer().GetComponent<Character>();
            // The base multiplier is taken from the PUNY trait, else BRAWNY, else 1.
            float multiplier = clone.hasTrait(CharacterTrait.Tag.PUNY) ? clone.punyHealthMultiplier : clone.hasTrait(CharacterTrait.Tag.BRAWNY) ? clone.brawnyHealthMultiplier : 1f;
            // The new maximum is the clone's own base plus the same 650; a multiplier of 1 gives
            // 500 + 650 = 1150.
            Assert.Equal(Mathf.Round(500f * multiplier) + 650f, health.MaxHealth);
            // The respawned clone starts at full health.
            Assert.Equal(health.MaxHealth, health.CurrentHealth);
            // With two resurrection levels built, the crate leaves two resurrections.
            Assert.Equal(2, inventory.GetUnitCount("Resurrect"));
        }
    }

    [Fact]
    public void AfterAProgressCutsceneTheCarePackageTopsUpTheSameCloneWithAUsefulPart()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            FL_PlayerInventory inventory = campaign.getInventory();
            string name = campaign.getPlayer().GetComponent<Character>().getName();
            // Recorded before Enter so the care package's +2 can be measured.
            int fuel = inventory.GetUnitCount("Fuel"), food = inventory.GetUnitCount("Food");
            Enter(game, () => CampaignDialog.instance.flags.Add("want_cutscene_one"));

            // No new clone: the same one gets 2 more fuel and food, the crate's spring, and one
            // part towards the cheapest upgrades it can still build from parts of its depth.
            Assert.Equal(1, campaign.respawns);
            // The respawn count and name are unchanged, so no clone was generated.
            Assert.Equal(name, campaign.getPlayer().GetComponent<Character>().getName());
            Assert.Equal(fuel + 2, inventory.GetUnitCount("Fuel"));
            Assert.Equal(food + 2, inventory.GetUnitCount("Food"));
            List<PartItem> parts = inventory.getAllParts();
            Assert.Equal(2, parts.Count);
            // Remove drops only one Spring, so the part left may be a second Spring, which is why
            // Spring is among the allowed parts.
            parts.Remove(Content.Spring);
            Assert.Contains(parts[0], new[] { Content.Spring, Content.Lens, Content.Battery, Content.DroneController });

            // The cutscene leads on to the care package (no new clone). Each part flies from its place
            // in the crates to its own line of the profile, the line of its place in the package:
            // every picture of a part in flight lies on one of the two paths (the second line below
            // the first), and each path is flown.
            Assert.True(Turn(game, "Care Package"));
            CharacterScreenV2 screen = CharacterScreenV2.instance;
            Assert.True(WaitFor(game, () => screen.getState() == CharacterScreenV2.State.CARE_PACKAGE_CLICKBREAK));
            Quiet(game);
            // Where the two part pictures lie in the crates before Receive; from[i] is paired with
            // profile line i by the order Shown lists them.
            Vector2[] from = PartPictures(game);
            Assert.Equal(2, from.Length);
            ProfileDisplay profile = Page("care_one").getProfileDisplay();
            // Both targets are asked for with Content.Spring; only the line index differs.
            Vector2[] to = new[] { 0, 1 }.Select(i => ScreenPoint(profile.getItemTargetX(Content.Spring, i), profile.getItemTargetY(Content.Spring, i))).ToArray();
            // Screen y grows upward (ScreenPoint flips the page's y), so the second line lies
            // lower.
            Assert.True(to[1].y < to[0].y);
            // Host.Click is used directly so the first frames of the flight are sampled, without
            // Click's Quiet wait and two extra frames.
            Assert.True(game.Host.Click("Receive"));
            float[] flown = new float[2];
            for (int frame = 0; frame < 60; frame++)
            {
                game.Host.Frames(1);
                foreach (Vector2 at in PartPictures(game))
                {
                    // The path nearest to the picture, how far off it and how far along it.
                    float[] off = new[] { 0, 1 }.Select(i => Mathf.Abs(Cross(to[i] - from[i], at - from[i])) / (to[i] - from[i]).magnitude).ToArray();
                    // Each picture is checked against the nearer path, with ties going to path 0.
                    int path = off[0] <= off[1] ? 0 : 1;
                    Assert.True(off[path] < 0.5f, "a part's picture is " + off[path] + " off its path");
                    // dot(at - from, d) / |d|² is 0 at the crate and 1 at the profile line; the
                    // example above gives 0.6, and the farthest value seen on each path is kept.
                    flown[path] = Mathf.Max(flown[path], Dot(at - from[path], to[path] - from[path]) / (to[path] - from[path]).sqrMagnitude);
                }
            }
            // Each path must be flown past its halfway point within the 60 frames.
            Assert.All(flown, f => Assert.True(f > 0.5f));
        }
    }

    static Vector2[] PartPictures(GameBoot game) =>
        Shown(game).Where(t => Content.Parts.Any(p => t.text == "[" + p.name + "]")).Select(t => t.point).ToArray();

    static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;
    static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

    [Fact]
    public void J45_TheProfileTabsShowTheCloneItsStatusAndItsInventory()
    {
        using (GameBoot game = Boot())
        {
            Character clone = Campaign.instance.getPlayer().GetComponent<Character>();
            // Without prepare, Enter has no haul or cutscene, so the flow opens on the workbench.
            Enter(game);
            ProfileDisplay profile = Page("workbenchV2").getProfileDisplay();
            // The profile opens on the inventory tab.
            Assert.Equal(ProfileDisplay.Tab.INV, profile.currentTab);
            Assert.True(Shows(game, "Junk"));

            // A tab opens as soon as it is pressed.
            Assert.True(HoldOn(game, "Bio"));
            Assert.Equal(ProfileDisplay.Tab.BIO, profile.currentTab);
            LetGo(game);
            Assert.True(Shows(game, clone.getName()));
            Assert.True(Shows(game, "Prisoner: " + clone.data.ID));
            // Each trait's name stands in its box, beside the clone's details.
            foreach (CharacterTrait trait in clone.data.traits)
                Assert.Contains(Shown(game), t => t.text == trait.getName() && t.point.x < 480f);

            Assert.True(Click(game, "Status"));
            Assert.Equal(ProfileDisplay.Tab.STATUS, profile.currentTab);
            FL_PlayerDamageHandler health = clone.GetComponent<FL_PlayerDamageHandler>();
            // Health reads as current rounded up over maximum rounded down; e.g. 499.2 and 500.7
            // show as "500/500".
            Assert.True(Shows(game, Mathf.CeilToInt(health.CurrentHealth) + "/" + Mathf.FloorToInt(health.MaxHealth)));
            // A first clone, the tutorial ships still ahead, gets one fuel.
            Assert.True(Shows(game, "1 fuel"));
        }
    }

    [Fact]
    public void TheInventoryListScrollsByItsArrowsAndShortcutsAndTheBackButtonExplainsItself()
    {
        using (GameBoot game = Boot())
        {
            FL_PlayerInventory inventory = Campaign.instance.getInventory();
            // One unit of every progress part fills the list, so it has room to scroll.
            foreach (PartItem part in Content.ProgressParts.SelectMany(p => p))
                inventory.TryGiveUnits(part, 1);
            // A haul puts the debrief before the workbench; the workbench is reached past it.
            Enter(game, () => inventory.missionInventory.Add(Content.Scrap));
            // Debrief takes the haul in; then the workbench is turned to.
            Assert.True(Debrief(game) && Turn(game, "Workbench"));
            ProfileDisplay profile = Page("workbenchV2").getProfileDisplay();
            // The screen y of a row's text; it rises as the list scrolls up.
            float Row(string text) => Shown(game).Find(t => t.text == text).point.y;
            float first = Row("Dot matrix printer");

            // The down arrow at the foot of the list scrolls it up by most of a view once pressed.
            Vector2 arrow = Shown(game).Where(t => t.text == "[ScrollArrow]").OrderBy(t => t.point.y).First().point;
            Quiet(game);
            game.Host.Point(arrow.x, arrow.y);
            Input.Hold("Mouse0");
            game.Host.Frames(60);
            // After 60 frames held, the row has moved up more than 100 units.
            Assert.True(Row("Dot matrix printer") > first + 100f);
            LetGo(game);

            // The back button to the debrief says what it does.
            var back = Shown(game).Find(t => t.text == "Debrief");
            game.Host.Point(back.point.x, back.point.y);
            // One frame of hovering is enough for the button's explanation to show.
            game.Host.Frames(1);
            Assert.True(Shows(game, "Back to the previous page"));

            // With a pad, the shortcuts scroll the list back and turn the tabs.
            game.Host.Run("pad connect");
            game.Host.Press("Pad/Right Stick Up");
            game.Host.Frames(60);
            // Held for 60 frames, the right stick brings the row back to its first position.
            Assert.Equal(first, Row("Dot matrix printer"));
            game.Host.Press("Pad/LB");
            game.Host.Frames(2);
            // LB turns from the inventory tab to the Status tab.
            Assert.Equal(ProfileDisplay.Tab.STATUS, profile.currentTab);
        }
    }

    [Fact]
    public void J46_ACharacterTerminalSwapsATraitOnceUntilItIsHackedAgain()
    {
        // A clone with a positive and a negative trait boards the tug, which holds a character terminal.
        using (GameBoot game = Combat.Board(() =>
        {
            Character crew = Combat.Player.GetComponent<Character>();
            CharacterTraits all = Campaign.instance.characterTraits;
            // The traits are set by hand, Deadeye first and Puny second, so each button's effect
            // is known.
            crew.clearTraits();
            crew.addTrait(all.getFromTag(CharacterTrait.Tag.DEADEYE));
            crew.addTrait(all.getFromTag(CharacterTrait.Tag.PUNY));
            return ShipTestHelpers.Location(LevelContent.DerelictScene);
        }))
        {
            Character clone = Combat.Player.GetComponent<Character>();
            GameObject go = Combat.Placed<CharacterTerminal>().gameObject;
            FL_PlayerDamageHandler health = ThePlayer.Health;

            // The first button replaces the first trait with the positive one it offers.
            string offer = go.GetComponent<CharacterTerminal>().getUseText(0);
            Combat.Press(game, go, 0);
            CharacterTrait offered = clone.data.traits[0];
            // The offered trait's name is looked up by its tag through the localization.
            Assert.Equal("Replace Deadeye with " + I2.Loc.ScriptLocalization.Get("Character Trait/" + offered.tag), offer);
            Assert.Equal(CharacterTrait.Alignment.POSITIVE, offered.alignment);
            Assert.Equal(new[] { offered.tag, CharacterTrait.Tag.PUNY }, clone.data.traits.Select(t => t.tag));
            float punyHealth = health.MaxHealth;

            // Used once, it is locked; a hack opens it again and the second button removes the
            // negative trait, which the clone's health feels at once.
            Combat.Press(game, go, 1);
            // The second press on the locked terminal leaves both traits.
            Assert.Equal(2, clone.data.traits.Count);
            Combat.Player.GetComponent<Stats>().baseCritChance = 0f;
            // Tops the merits up to exactly 2 whatever the current count.
            Combat.GiveMerits(2 - Combat.Merits);
            Combat.Hack(game, go);
            // Waits 80 frames after the hack before pressing again.
            game.Host.Frames(80);
            Combat.Press(game, go, 1);
            Assert.Equal(new[] { offered.tag }, clone.data.traits.Select(t => t.tag));
            // Dropping Puny raises the maximum health at once, without a new clone.
            Assert.True(health.MaxHealth > punyHealth);
        }
    }

    [Fact]
    public void BlindJump_EveryCloneIsDisorientedForGoodAndTheShipsMapHidesItsTraits()
    {
        // A Blind Jump run's clone boards a tug with a food cache; the tug holds a character terminal.
        using (GameBoot game = Combat.Board(() =>
        {
            Campaign.instance.setMode(Campaign.instance.getModeByName("BlindJump"));
            // The clone is generated again after the mode is set, so the mode's traits apply.
            Combat.Player.GetComponent<Character>().generate(Campaign.instance);
            return ShipTestHelpers.Ship(LevelContent.DerelictScene, null, 0, ShipTrait.Tag.FOOD_CACHE);
        }))
        {
            Character clone = Combat.Player.GetComponent<Character>();
            Assert.Equal(CharacterTrait.Tag.DISORIENTED, clone.data.traits[0].tag);
            // The terminal's first button offers the fixed trait back, negative as it is.
            GameObject go = Combat.Placed<CharacterTerminal>().gameObject;
            // The offer names the fixed trait as both the one replaced and its replacement.
            Assert.Equal("Replace Disoriented with Disoriented", go.GetComponent<CharacterTerminal>().getUseText(0));
            Combat.Press(game, go, 0);
            Assert.Equal(CharacterTrait.Tag.DISORIENTED, clone.data.traits[0].tag);

            game.Host.Press("Map");
            game.Host.Frames(1);
            // The map shows the ship as Unknown with a question mark, and the tug's food cache
            // trait does not appear.
            Assert.True(Shows(game, "Unknown") && Shows(game, "?"));
            Assert.False(Shows(game, I2.Loc.ScriptLocalization.Get("Ship Trait/FOOD_CACHE")));
        }
    }

    [Fact]
    public void J85_TheDebriefStowsTheHaulThenRecyclesTheJunkIntoMaterialsAndSaves()
    {
        using (GameBoot game = Boot())
        {
            Campaign.instance.getPlayer().GetComponent<Character>().clearTraits();
            FL_PlayerInventory inventory = Campaign.instance.getInventory();
            int fuel = inventory.GetUnitCount("Fuel");
            Enter(game, () =>
            {
                // A part, fuel and two pieces of junk arrive as the haul.
                inventory.missionInventory.AddRange(new FL_UnitType[] { Content.Battery, Content.Fuel, Content.Scrap, Content.Teapot });
                CampaignDialog.instance.flags.Add("CampaignDebrief"); // the debrief's first-time line was heard
            });
            // The save is deleted after Enter, so a save found at the end was written by the
            // debrief.
            PlatformManager.Instance.DeleteData("VB");
            DebriefV2 debrief = DebriefV2.instance;
            Assert.Equal(DebriefV2.State.POPULATING, debrief.getState());

            // The button shows the phase to come: inactive while the haul flies in, then it stows.
            Assert.True(Click(game, "Stow"));
            Assert.Equal(DebriefV2.State.POPULATING, debrief.getState());
            Assert.True(WaitFor(game, () => debrief.getState() == DebriefV2.State.POPULATED));
            // Posts of Accept1 so far, counted as 0 if it was never posted.
            int presses = AkSoundEngine.posted.TryGetValue("Accept1", out var accept) ? accept.count : 0;
            Assert.True(Click(game, "Stow"));
            // Stowing posts exactly one more Accept1.
            Assert.Equal(presses + 1, AkSoundEngine.posted["Accept1"].count);
            Assert.True(WaitFor(game, () => debrief.getState() == DebriefV2.State.STOWED));
            Assert.Equal(1, inventory.GetUnitCount("Battery"));
            // The battery joins the parts, and the fuel is added to the fuel already held.
            Assert.Equal(fuel + 1, inventory.GetUnitCount("Fuel"));

            Assert.True(Click(game, "Recycle"));
            Assert.True(WaitFor(game, () => debrief.getState() == DebriefV2.State.FINISHED));
            Assert.Equal(1, inventory.GetUnitCount("Duranium"));
            Assert.Equal(1, inventory.GetUnitCount("BioMass"));
            // Recycling turns the junk into one Duranium and one BioMass, with no Scrap left.
            Assert.Equal(0, inventory.GetUnitCount("Scrap"));
            Assert.Empty(inventory.missionInventory);
            // Finishing the debrief writes the save again.
            Assert.True(PlatformManager.Instance.SaveExists());
            Assert.True(Turn(game, "Workbench"));
        }
    }

    [Fact]
    public void J87_BuildingTheLastProgressUpgradeCompletesTheCampaignAndPlaysTheEnd()
    {
        using (GameBoot game = Boot())
        {
            Campaign campaign = Campaign.instance;
            Upgrades upgrades = campaign.getUpgrades();
            // The first four progress levels are crafted directly; the fourth level's parts are
            // given so that Progress 4 can be built on the workbench.
            for (int level = 1; level <= 4; level++)
                upgrades.craft(upgrades.findUpgrade("DepthProgress_L" + level), campaign.getPlayer(), campaign);
            foreach (PartItem part in Content.ProgressParts[4])
                campaign.getInventory().TryGiveUnits(part, 1);
            // Ironman at INSANE difficulty also counts the completion towards
            // ironmanHardBastardCompletions.
            campaign.ironman = true;
            campaign.minDifficulty = Campaign.Difficulty.INSANE;
            Enter(game);

            // Clicking the last progress upgrade asks first; Return confirms.
            Assert.True(Click(game, "Progress 4"));
            Assert.True(Shows(game, "Complete the run?"));
            Assert.True(Click(game, "Return"));
            Assert.Equal(1, campaign.completions);
            Assert.Equal(1, campaign.ironmanHardBastardCompletions);
            Assert.True(campaign.showFoonUnlock);
            byte[] persisted = null;
            // The persisted data is read back through the callback and decoded with SaveData, so
            // the completion is saved, not only held in memory.
            PlatformManager.Instance.LoadData("VB_Persist", data => persisted = data);
            Assert.Equal(1, SaveData.Load(new System.IO.MemoryStream(persisted)).GetValue<int>("campaign.completions"));

            // The flow comes back with the end cutscene and nothing after it.
            game.Host.Frames(2);
            Settle(game);
            Assert.Equal(new[] { "cutscene_end_1", "cutscene_end_2" }, Pages());

            // Once the end cutscene has played, the run is over: the main menu, without Continue.
            Assert.True(Turn(game, "Continue"));
            // The menu first announces what the win unlocked.
            Assert.True(WaitFor(game, () => StartMenuHelpers.Shows(game, "Foon unlocked")));
            // Two Next clicks dismiss the unlock announcements.
            Assert.True(Click(game, "Next") && Click(game, "Next"));
            Assert.True(StartMenuHelpers.Shows(game, "New Game"));
            // With the run over, the menu offers no Continue.
            Assert.False(StartMenuHelpers.Shows(game, "Continue"));
            Assert.Equal(1, Campaign.instance.completions);
        }
    }
}
