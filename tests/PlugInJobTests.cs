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
    public void J28_PromptFollowsTheLastUsedJoystickAndTheElementBoundToTheAction()
    {
        using (var game = new GameBoot())
        {
            var guid = Guid.NewGuid();
            Texture a = new Texture2D(1, 1), b = new Texture2D(1, 1), fallback = new Texture2D(1, 1);
            ControllerPrompts prompts = null;
            game.Build(() =>
            {
                prompts = new GameObject("Prompts").AddComponent<ControllerPrompts>();
                prompts.defaultController = new ControllerPrompts.ControllerType { elements = new List<ControllerPrompts.ControllerType.Element>() };
                prompts.controllerTypes = new List<ControllerPrompts.ControllerType> { new ControllerPrompts.ControllerType {
                    name = "Pad", GUID = guid.ToString(), elements = new List<ControllerPrompts.ControllerType.Element> {
                        new ControllerPrompts.ControllerType.Element { elementIdentifierName = "A", texture = a },
                        new ControllerPrompts.ControllerType.Element { elementIdentifierName = "B", texture = b, action = "jump" },
                        new ControllerPrompts.ControllerType.Element { elementIdentifierName = "X", texture = fallback, action = "Reload" } } } };
            });
            Joystick pad = ReInput.controllers.Connect("Pad", guid, false, "A", "B", "X");
            try
            {
                Assert.Null(prompts.getPromptTexture("Jump")); // the pad is plugged in but not used yet
                ReInput.players.GetPlayer(0).controllers.maps.Bind(pad, "Jump", "A");
                game.Host.Press("Pad/B");
                Assert.Same(a, prompts.getPromptTexture("Jump"));     // the bound element wins over the table
                Assert.Same(fallback, prompts.getPromptTexture("reload")); // unbound: the table, case ignored
            }
            finally { ReInput.controllers.Disconnect(pad); }
            Assert.Null(prompts.getPromptTexture("Jump"));
        }
    }

    [Fact]
    public void J94_AnimationAudioEventStopsThePreviousEventOfItsObject()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            StartMenuHelpers.Open(game, "cutscenetest");
            CampaignFlowHelpers.Settle(game);
            AnimationAudioEventPlayer player = UnityEngine.Object.FindObjectOfType<AnimationAudioEventPlayer>();
            player.postAudioEvent("Play_Page_1");
            player.postAudioEvent("Play_Page_2");
            Assert.False(AkSoundEngine.IsPlaying("Play_Page_1", player.gameObject));
            Assert.True(AkSoundEngine.IsPlaying("Play_Page_2", player.gameObject));
            game.Host.Frames(2);
            Assert.False(AkSoundEngine.IsPlaying("Play_Page_2", player.gameObject));
            Assert.Equal(player.gameObject, AkSoundEngine.posted["Play_Page_2"].lastOn);
        }
    }
}
