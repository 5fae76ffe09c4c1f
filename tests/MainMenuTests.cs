using UnityEngine;
using UnityEngine.Video;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void J14_MainMenuVideoPlaysTheIntroThenTheLoopThenIdleClips()
    {
        using (var game = new GameBoot())
        {
            var intro = new VideoClip { name = "Intro", frameCount = 30 };
            var loop = new VideoClip { name = "Loop", frameCount = 20 };
            var idles = new[] { new VideoClip { name = "Idle1", frameCount = 10 }, new VideoClip { name = "Idle2", frameCount = 10 } };
            VideoPlayer player = null;
            game.Build(() =>
            {
                var go = new GameObject("MenuVideo");
                player = go.AddComponent<VideoPlayer>();
                var video = go.AddComponent<MainMenuVideo>();
                video.introClip = intro;
                video.loopClip = loop;
                video.idleClips = idles;
            });

            game.Host.Frames(29);
            Assert.Same(intro, player.clip);
            Assert.True(player.isPlaying);
            game.Host.Frames(1);
            Assert.Same(loop, player.clip);
            Assert.True(player.isPlaying);
            game.Host.Frames(20);
            Assert.Contains(player.clip, idles);
            Assert.True(player.isPlaying);
            game.Host.Frames(10);
            Assert.Same(loop, player.clip);
        }
    }
}
