using System.Linq;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void J14_MainMenuVideoPlaysTheIntroThenTheLoopThenIdleClips()
    {
        // The start menu's video backdrop: its intro (3 s), its loop (4 s), one of its idle clips
        // (2 s), the loop again; the screen shows the clip playing behind the menu.
        using (GameBoot game = StartMenuHelpers.Boot())
        {
            string Playing() => game.Host.Shown().Select(t => t.text).Single(t => t.StartsWith("[Menu"));
            Assert.Equal("[MenuIntro]", Playing());
            game.Host.Frames(180);
            Assert.Equal("[MenuLoop]", Playing());
            game.Host.Frames(240);
            Assert.Contains(Playing(), new[] { "[MenuIdle1]", "[MenuIdle2]" });
            game.Host.Frames(120);
            Assert.Equal("[MenuLoop]", Playing());
        }
    }
}
