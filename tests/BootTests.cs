using System.Linq;
using UnityEngine;
using Xunit;
using static ThePlayer;

public class BootTests
{
    [Fact]
    public void J01_StartupLogsTheBuildLine()
    {
        using (var game = new GameBoot())
        {
            string build = "Build: " + Analytics.getBuildID();
            Assert.Contains(game.Log.SelectMany(l => l.Split('\n')), line => line == build);
        }
    }

    [Fact]
    public void J07_DebugLightControlKeysStepTheLightAndTheAmbientIntensity()
    {
        using (var game = new GameBoot())
        {
            Light light = null;
            RenderSettings.ambientIntensity = 0.5f;
            game.Build(() =>
            {
                var go = new GameObject("Light");
                light = go.AddComponent<Light>();
                light.intensity = 2f;
                go.AddComponent<DebugLightControl>();
            });
            game.Host.Frames(1);

            game.Host.Press("Minus");
            Assert.Equal(0.81f * 2f, light.intensity, 4);
            game.Host.Press("Equals");
            game.Host.Press("Equals");
            Assert.Equal(1.21f * 2f, light.intensity, 4);

            game.Host.Press("RightBracket");
            Assert.Equal(1.21f * 0.5f, RenderSettings.ambientIntensity, 4);
            for (int i = 0; i < 12; i++) game.Host.Press("LeftBracket");
            Assert.Equal(0f, RenderSettings.ambientIntensity);
            game.Host.Press("RightBracket");
            Assert.Equal(0.01f * 0.5f, RenderSettings.ambientIntensity, 4);
        }
    }
    [Fact]
    public void J07_JaysStartScriptMakesThePlayerInvulnerableWithAmmoAndTheScreenshotScriptHidesTheHud()
    {
        using (var game = Combat.Boot())
        {
            int shells = Inventory.GetUnitCount(Content.ShotgunShell);
            game.Build(() =>
            {
                var go = new GameObject("TestScene");
                go.AddComponent<JaysStartScipt>();
                go.AddComponent<ScreenshotStartScript>();
            });
            game.Host.Frames(1);
            Assert.Equal(shells + 900, Inventory.GetUnitCount(Content.ShotgunShell));
            Assert.False(Combat.Player.GetComponent<OxygenSupply>().enabled);
            Assert.True(Combat.Player.GetComponent<FL_WeaponHandler>().ignoreSlots);
            float health = Health.CurrentHealth;
            Health.Damage(new vp_DamageInfo(100f, Combat.Player.transform, vp_DamageInfo.DamageType.Explosion));
            Assert.Equal(health, Health.CurrentHealth);
            Assert.True(FL_NewHUD.hideCheat);
        }
    }
}
