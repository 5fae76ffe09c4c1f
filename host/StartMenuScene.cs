// The first scene, startmenuV2: the kept-alive managers, a player, the Campaign, the pause menu,
// the UI camera with the menu's video backdrop (an intro clip, then a loop with an idle clip now
// and then), and the menu page itself (a page manager with StartMenuLanding, which draws the main
// menu through the immediate-mode UI) with its intro comic, whose end starts the new run.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

static class StartMenuScene
{
    public const string Name = "startmenuV2";

    public static void Build()
    {
        FUI fui = SceneParts.PageSceneParts(out LoadScreen loadScreen);
        fui.gameObject.AddComponent<VideoPlayer>();
        MainMenuVideo video = fui.gameObject.AddComponent<MainMenuVideo>();
        video.introClip = new VideoClip { name = "MenuIntro", frameCount = 180 };
        video.loopClip = new VideoClip { name = "MenuLoop", frameCount = 240 };
        video.idleClips = new[] { new VideoClip { name = "MenuIdle1", frameCount = 120 }, new VideoClip { name = "MenuIdle2", frameCount = 120 } };

        var page = new GameObject("StartMenu", typeof(RectTransform));
        PageManager pages = page.AddComponent<PageManager>();
        pages.pageName = "StartMenu";
        pages.sceneCamera = fui.GetComponent<Camera>();
        pages.standaloneLoadScreen = loadScreen;
        pages.gamepadMode = FUI.GamepadCursorMode.PAUSE_MENU;

        StartMenuLanding menu = page.AddComponent<StartMenuLanding>();
        menu.warningFont = menu.detailFont = Content.BodyFont;
        menu.titleFont = menu.unlockFont = menu.awardPointsFont = Content.TitleFont;
        menu.DLCFont = Content.SmallFont;
        menu.buttonColor = SceneParts.ButtonColor;
        menu.lockedButtonColor = Color.gray;
        menu.dialogButtonHeight = 900f; // the y (from the top) of a dialog's buttons
        menu.backgroundTexture = Content.BlankSprite;
        menu.leftButtonBackground = menu.rightButtonBackground = Content.BlankTexture;
        menu.foonUnlockTexture = menu.tydyStickerAvailable = menu.tydyStickerPurchased = Content.BlankTexture;
        menu.tydyTextWidth = 200f;
        menu.tydyTextHeight = 60f;
        menu.challengesBackground = menu.challengesUnlockedIllustration = menu.browniePointIcon = Content.BlankTexture;
        menu.challengeLockClosed = menu.challengeLockOpen = Content.BlankTexture;
        menu.challengeOptionButtonMinWidth = 360f; // leaves the page's right part to a challenge's description
        menu.newChallengeAlertAnim = new List<Texture> { Content.BlankTexture, Content.BlankTexture };
        menu.unlockSequenceScale = Content.Curve(1f, 1f);
        menu.unlockSequenceFrame = Content.Curve(0f, 1f);
        menu.unlockSequenceOpacity = Content.Curve(1f, 0f);

        // The comic plays when a new run is confirmed; its end starts the run with the menu's choices.
        menu.cutsceneGutter = Child(page, "CutsceneGutter", false);
        menu.comicCover = Child(page, "ComicCover", true);
        menu.introComicGutter = Child(page, "IntroComicGutter", true);
        menu.introComic = Child(page, "IntroComic", false);
        GameObject comic = Child(menu.introComic, "Comic", true);
        var animation = comic.AddComponent<Animation>();
        animation.clip = new AnimationClip { name = "Intro", length = 2f };
        comic.AddComponent<CutsceneAnimation>().startsNewGame = true;
    }

    static GameObject Child(GameObject parent, string name, bool active)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }
}
