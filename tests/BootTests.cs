/*
 * Boots the game and checks what startup leaves behind. The build line must appear in the boot
 * log, and the test room's start scripts must arm the player, make them immune to damage and hide
 * the HUD. Its light keys must step the room light and the ambient light.
 */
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
            // Log entries can hold several lines, so each is split on newlines and one piece must
            // equal the build line exactly.
            Assert.Contains(game.Log.SelectMany(l => l.Split('\n')), line => line == build);
        }
    }

    [Fact]
    public void J07_TheTestRoomsStartScriptsArmThePlayerAndHideTheHudAndItsLightStepsByKeys()
    {
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            int shells = Inventory.GetUnitCount(Content.ShotgunShell);
            StartMenuHelpers.Open(game, "testroom");

            // Jay's start script and the screenshot one.
            Assert.Equal(shells + 900, Inventory.GetUnitCount(Content.ShotgunShell));
            Assert.False(PlayerPersistence.instance.GetComponent<OxygenSupply>().enabled);
            Assert.True(PlayerPersistence.instance.GetComponent<FL_WeaponHandler>().ignoreSlots);
            float health = Health.CurrentHealth;
            Health.Damage(new vp_DamageInfo(100f, PlayerPersistence.instance.transform, vp_DamageInfo.DamageType.Explosion));
            Assert.Equal(health, Health.CurrentHealth);
            Assert.True(FL_NewHUD.hideCheat);

            // The room's light and the ambient light step by keys.
            Light light = Object.FindObjectOfType<DebugLightControl>().GetComponent<Light>();
            game.Host.Run("key Minus");
            Assert.Equal(0.81f * 2f, light.intensity, 4);
            game.Host.Run("key Equals");
            game.Host.Run("key Equals");
            Assert.Equal(1.21f * 2f, light.intensity, 4);

            // Twelve presses drive the ambient to exactly 0 without going negative, and one press
            // up from there gives 0.01 × 0.5.
            game.Host.Run("key RightBracket");
            Assert.Equal(1.21f * 0.5f, RenderSettings.ambientIntensity, 4);
            for (int i = 0; i < 12; i++) game.Host.Run("key LeftBracket");
            Assert.Equal(0f, RenderSettings.ambientIntensity);
            game.Host.Run("key RightBracket");
            Assert.Equal(0.01f * 0.5f, RenderSettings.ambientIntensity, 4);
        }
    }
}
