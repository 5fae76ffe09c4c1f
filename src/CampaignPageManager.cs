/*
 * Builds the ordered list of page scenes for a campaign visit when enabled, then hands off to
 * PageManager. The campaign and dialog flags select the path: demo character select, a requested
 * cutscene, a death sequence, a debrief, or the first-run intro. Workbench, star map and loadout
 * are appended unless a requested cutscene ends the game. Once all pages have started, the
 * campaign is marked safe and saved, unless a requested cutscene was queued.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignPageManager : PageManager
{
    /// <summary>
    /// Set false only when a flagged cutscene was queued in OnEnable. allPagesStarted reads it to
    /// decide whether to save.
    /// </summary>
    private bool saveWhenStarted;

    override protected void OnEnable()
    {
        var c = Campaign.instance;
        var d = CampaignDialog.instance;

        saveWhenStarted = true;

        var endGame = false;

        // The demo starts the game at character selection
        if (c.demoMode && c.levelAttempts == 0)
        {
            scenes.Add(new PageManager.Scene("character_" + c.startDepth));
        }
        // The intro has been seen
        else if (CampaignDialog.instance.flags.Contains("cs0_1a"))
        {
            Campaign.Cutscene cutscene = null;

            // Check if the player wants to play a cutscene
            foreach (var campaignCutscene in c.cutscenes)
            {
                // The first cutscene in list order with its want flag wins. Other flagged
                // cutscenes keep their flags for a later enable.
                if (d.flags.Contains("want_cutscene_" + campaignCutscene.name))
                {
                    cutscene = campaignCutscene;
                    saveWhenStarted = false;
                    break;
                }
            }

            // Play the requested cutscene, otherwise the death cutscene if the player respawns
            if (cutscene != null)
            {
                for (int i = 0; i < cutscene.scenes.Length; ++i)
                {
                    scenes.Add(new PageManager.Scene(cutscene.scenes[i]));
                }

                if (cutscene.deliverCarePackage)
                {
                    scenes.Add(new PageManager.Scene("care_" + cutscene.name));
                }

                // Clearing the request flag means the cutscene is queued only once.
                d.flags.Remove("want_cutscene_" + cutscene.name);

                endGame = cutscene.endGame;
            }
            else if (c.respawning)
            {
                // The first two respawns at depth 0 get the full death sequence with characterV2;
                // later ones get the short version. Example: respawns 1 at depth 0 gives the long
                // sequence; respawns 2 gives short death plus "character_0".
                if (c.respawns < 2 && c.startDepth == 0)
                {
                    addCutscene("generic death start");

                    scenes.Add(new PageManager.Scene("characterV2"));

                    addCutscene("generic death end");
                }
                else
                {
                    addCutscene("short death");

                    scenes.Add(new PageManager.Scene("character_" + c.startDepth));
                }
            }
            // Otherwise, only start debrief if the player has anything to report
            else
            {
                var inv = c.getInventory().missionInventory;
                // Debrief is queued only when there is a mission inventory with at least one
                // entry.
                if (inv != null && inv.Count > 0)
                {
                    scenes.Add(new PageManager.Scene("debriefV2"));
                }
            }
        }
        // First ever run
        else
        {
            // Start the prologue cutscene
            addCutscene("intro start");

            // Load character creation
            scenes.Add(new PageManager.Scene("characterV2"));

            var missionInv = c.getInventory().missionInventory;
            // Emptied during the first run, so the next enable's debrief check sees only items
            // gathered after this point.
            missionInv.Clear();

            addCutscene("intro end");

            // Setting this flag makes every later enable take the intro-seen branch instead of
            // replaying the prologue.
            d.flags.Add("cs0_1a");
        }

        if (!endGame)
        {
            scenes.Add(new PageManager.Scene("workbenchV2"));
            scenes.Add(new PageManager.Scene("starmap"));
            scenes.Add(new PageManager.Scene("loadoutV2"));
        }

        // Runs only after the scenes list is complete; allScenesLoaded is reset after it returns.
        base.OnEnable();

        allScenesLoaded = false;
    }

    protected void addCutscene(string cutsceneName)
    {
        // The name must match an entry in Campaign.cutscenes. Its scenes are appended in their
        // stored order.
        var cutscene = Campaign.instance.cutscenes.Find(x => x.name == cutsceneName);

        foreach(var scene in cutscene.scenes)
        {
            scenes.Add(new PageManager.Scene(scene));
        }
    }

    public override void allPagesStarted()
    {
        base.allPagesStarted();

        var c = Campaign.instance;
        // isSafe is set before the optional save, so a saved game records the safe state.
        c.isSafe = true;

        if (saveWhenStarted)
        {
            c.Save();
        }

        // Only in a demo run on its first respawn with no level attempts does this post the Wwise
        // events that stop the title music and signal load end.
        if (Campaign.instance.demoMode && Campaign.instance.respawns == 1 && Campaign.instance.levelAttempts == 0) {
          AkSoundEngine.PostEvent ("Stop_Title_Music", gameObject);
          AkSoundEngine.PostEvent ("EndLoad", gameObject);
        }
    }
}
