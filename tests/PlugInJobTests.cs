// Jobs that run on the plug-in stand-ins: Steam sign-in, controller prompts, animation audio events.
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;

public class PlugInJobTests
{
    [Fact]
    public void J06_SteamTestNamesTheSignedInUserAndNobodyWhenNoneIs()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            StartMenuHelpers.Open(game, "steamtest");
            Assert.DoesNotContain(game.Log, line => line.Contains("Steam user"));
            SteamManager.SignIn("Tester");
            StartMenuHelpers.Open(game, "steamtest");
            Assert.Contains("Logged in as Steam user: Tester", game.Log);
        }
    }

    [Fact]
    public void J28_ButtonsShowTheGlyphsOfTheLastUsedPadsElementsForTheirActions()
    {
        using (GameBoot game = ShipTestHelpers.NewGame())
        {
            game.Host.Run("key Escape");
            game.Host.Run("wait 2");
            MenuJobHelpers.Click(game, "Quit");
            game.Host.Run("pad connect");
            game.Host.Run("wait 1");
            Assert.DoesNotContain(game.Host.Shown(), t => t.text.StartsWith("[Prompt")); // plugged in, not used yet
            game.Host.Run("key Pad/Left Stick Click");
            game.Host.Run("wait 1");
            // The dialog's Cancel and Quit name their actions, which the pad binds to B and A.
            var shown = game.Host.Shown().Select(t => t.text).ToList();
            Assert.Contains("[Prompt B]", shown);
            Assert.Contains("[Prompt A]", shown);
        }
    }

    [Fact]
    public void AnimationAudioEventStopsThePreviousEventOfItsObject()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            // The test page manager lays out the first cutscenes' comic pages; as a page comes
            // alive, its picture's animation plays, whose two events at one moment post their
            // sounds through the picture's player: the second cuts the first.
            StartMenuHelpers.Open(game, "cutscenetest");
            Assert.True(CampaignFlowHelpers.WaitFor(game, () => AkSoundEngine.posted.ContainsKey("Play_Page_2"), 60));
            GameObject picture = AkSoundEngine.posted["Play_Page_2"].lastOn;
            Assert.NotNull(picture.GetComponent<AnimationAudioEventPlayer>());
            Assert.Equal(picture, AkSoundEngine.posted["Play_Page_1"].lastOn);
            Assert.False(AkSoundEngine.IsPlaying("Play_Page_1", picture));
            Assert.True(AkSoundEngine.IsPlaying("Play_Page_2", picture));
            game.Host.Frames(2);
            Assert.False(AkSoundEngine.IsPlaying("Play_Page_2", picture));
        }
    }
}
