// Drives the campaign flow (campaignflow and its pages) by what its pages show, for the tests of
// the flow's jobs: boots it, enters it again as a run does between missions, and clicks the texts
// and the tiles of the page in view.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

static class CampaignFlowHelpers
{
    /// Boots the game into the campaign flow of a new run and waits until its first page is in view.
    public static GameBoot Boot()
    {
        var game = new GameBoot(CampaignFlowScenes.Name);
        Settle(game);
        return game;
    }

    /// Enters the flow again as the campaign does between missions, once the run's intro was seen;
    /// prepare sets the run up before the flow queues its pages.
    public static void Enter(GameBoot game, Action prepare = null)
    {
        CampaignDialog.instance.flags.Add("cs0_1a");
        prepare?.Invoke();
        Campaign.instance.loadFlowSequence();
        game.Host.Frames(1);
        Settle(game);
    }

    /// Runs frames until every page is loaded and the load screen is down.
    public static void Settle(GameBoot game)
    {
        WaitFor(game, () => PageManager.master != null && PageManager.master.allScenesLoaded && !LoadScreen.instance.isLoading, 300);
        game.Host.Frames(2);
    }

    public static bool WaitFor(GameBoot game, Func<bool> done, int frames = 600)
    {
        for (int i = 0; i < frames; i++)
        {
            if (done()) return true;
            game.Host.Frames(1);
        }
        return done();
    }

    /// The texts and pictures of the last frame that lie on the screen.
    public static List<(string text, Vector2 point)> Shown(GameBoot game) => game.Host.Shown();

    public static bool Shows(GameBoot game, string text) => Shown(game).Any(t => t.text == text);

    /// Clicks the topmost on-screen text (or picture) of that name and runs the frames the click
    /// takes to land.
    public static bool Click(GameBoot game, string text)
    {
        Quiet(game);
        if (!game.Host.Click(text)) return false;
        game.Host.Frames(2);
        return true;
    }

    /// The screen point of a point of the page in view.
    public static Vector2 ScreenPoint(float x, float y)
    {
        float scale = PageManager.master.scale;
        return new Vector2((x - 960f) * scale + 960f, 1080f - 1f - ((y - 540f) * scale + 540f));
    }

    /// Puts the mouse on an on-screen text and holds the button down (for a frame and the next),
    /// without letting go.
    public static bool HoldOn(GameBoot game, string text)
    {
        Quiet(game);
        var shown = Shown(game);
        int i = shown.FindLastIndex(t => t.text == text);
        if (i < 0) return false;
        game.Host.Point(shown[i].point.x, shown[i].point.y);
        Input.Hold("Mouse0");
        game.Host.Frames(2);
        return true;
    }

    public static void LetGo(GameBoot game)
    {
        Input.Release("Mouse0");
        game.Host.Frames(2);
    }

    /// Turns the page by the button of that label (retried while the page still holds its input,
    /// e.g. while a comic plays) and waits until the next page is in view.
    public static bool Turn(GameBoot game, string label, int by = 1)
    {
        float target = PageManager.master.scroll + by;
        for (int tries = 0; tries < 20; tries++)
        {
            if (Click(game, label) && WaitFor(game, () => PageManager.master.scroll == target, 90))
                return Wait(game, 2);
            game.Host.Frames(15);
        }
        return false;
    }

    /// From the workbench, turns to the star map, jumps to a ship one road ahead and boards it:
    /// Board turns to the loadout page. The ship boarded (null if a page didn't turn). The map's
    /// entities take their turns by a seed under which none comes to the ship (a whale ends the run).
    public static LevelCampaignLocation BoardAShipAhead(GameBoot game)
    {
        if (!Turn(game, "Star Map")) return null;
        LevelCampaignLocation ship = StarMapHelpers.AheadOf<LevelCampaignLocation>();
        UnityEngine.Random.InitState(2);
        StarMapHelpers.Arrive(game, ship);
        return Turn(game, "Board") ? ship : null;
    }

    /// Takes the haul in on the debrief in view: stows its parts and recycles its junk (a phase
    /// with nothing to show is passed over); whether the debrief finished.
    public static bool Debrief(GameBoot game)
    {
        DebriefV2 debrief = DebriefV2.instance;
        var waiting = new[] { DebriefV2.State.POPULATED, DebriefV2.State.STOWED, DebriefV2.State.FINISHED };
        for (int i = 0; i < 3; i++)
        {
            if (!WaitFor(game, () => waiting.Contains(debrief.getState()))) return false;
            if (debrief.getState() == DebriefV2.State.FINISHED) break;
            if (!Click(game, debrief.getState() == DebriefV2.State.POPULATED ? "Stow" : "Recycle")) return false;
        }
        return debrief.getState() == DebriefV2.State.FINISHED;
    }

    /// The page of a page scene (the page manager of that scene).
    public static PageManager Page(string scene) =>
        Object.FindObjectsOfType<PageManager>().First(p => p != PageManager.master && p.gameObject.scene.name == scene);

    /// Waits until no line of dialogue is on the screen or waiting for it (a line locks the page's input).
    public static void Quiet(GameBoot game)
    {
        if (WaitFor(game, () => !DialogManager.instance.isBusy(), 900)) game.Host.Frames(2);
    }

    public static bool Wait(GameBoot game, int frames)
    {
        game.Host.Frames(frames);
        return true;
    }

    /// The page scenes the flow queued, in order.
    public static string[] Pages() => PageManager.master.scenes.Select(s => s.name).ToArray();
}
