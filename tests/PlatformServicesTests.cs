using System.IO;
using UnityEngine;
using Xunit;

public class PlatformServicesTests
{
    [Fact]
    public void J04_SaveWrittenThroughThePlatformIsFoundAndReadBackAfterARestart()
    {
        using (var game = new GameBoot())
        {
            Platform desktop = EngineLoop.Asset(() => new GameObject("Desktop", typeof(DesktopPlatform))).GetComponent<Platform>();
            PlatformManager Start()
            {
                PlatformManager manager = null;
                game.Build(() =>
                {
                    manager = new GameObject("Platform").AddComponent<PlatformManager>();
                    manager.platforms.Add(new PlatformBinding { platform = PlatformManager.PlatformType.DESKTOP, platformPrefab = desktop });
                });
                return manager;
            }

            // The start menu's own platform manager first; a new one after the restart.
            PlatformManager platform = PlatformManager.Instance;
            Assert.True(platform.IsUserLoggedIn);
            Assert.False(platform.SaveExists());
            byte[] loaded = new byte[0];
            platform.LoadData("VB", data => loaded = data);
            Assert.Null(loaded);

            var save = new SaveData("VB");
            save["campaign.days"] = 3;
            platform.SaveData("VB", save.GetBytes());
            Object.Destroy(platform.gameObject);
            game.Host.Frames(1);

            platform = Start();
            Assert.True(platform.SaveExists());
            platform.LoadData("VB", data => loaded = data);
            Assert.Equal(3, SaveData.Load(new MemoryStream(loaded)).GetValue<int>("campaign.days"));
            Assert.True(platform.ownsDLC(PlatformManager.DLC.BASE));
            Assert.False(platform.ownsDLC(PlatformManager.DLC.TYDY));
            Assert.False(platform.isDLCPurchasable(PlatformManager.DLC.TYDY));

            platform.DeleteData("VB");
            Assert.False(platform.SaveExists());
        }
    }
}
