/*
 * Runs the start menu as a state machine drawn every frame with the FUI immediate-mode UI. Each
 * draw method renders its screen and handles its own button presses by assigning `state`, so a
 * transition shows from the next frame. LateUpdate waits until scenes, the load screen and the
 * splash screen are done. It then ticks the point-award sound, draws the page manager, checks for
 * one-off notices and dispatches on `state`. `selectedMode`, `difficulty` and the option flags are
 * filled in across the main, challenge, confirm and difficulty screens before Campaign.setMode and
 * playOpeningCutscene consume them. Progress flags on Campaign are set and then saved with
 * savePersistentData as each notice is reached.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using TMPro;

/// <summary>
/// Both interfaces are satisfied trivially: the page navigation callbacks are empty, and
/// deniesPauseMenu always returns true.
/// </summary>
public class StartMenuLanding : MonoBehaviour, IPageNavigateListener, IPauseMenuDenier {

	/// <summary>
	/// Assigned in Start and cleared in OnDisable only while it still refers to this component, so
	/// disabling an older copy cannot null out a newer one.
	/// </summary>
	static public StartMenuLanding instance = null;
	/// <summary>
	/// Index i is cast straight to Campaign.WeaponRestriction by the slider in
	/// drawSelectDifficulty, so the order must match that enum. The English text is only a
	/// placeholder until RefreshWeaponRestrictionLabels overwrites each entry in place.
	/// </summary>
	public static string[] weaponRestrctionLabels = { "None", "Primary","Secondary","Tool","All"};
	/// <summary>
	/// Same five entries plus a sixth slot. This array is offered only after an ironman
	/// hard-bastard completion, which makes enum value 5 reachable from the slider.
	/// </summary>
	public static string[] weaponRestrctionWithFoonLabels = { "None", "Primary", "Secondary", "Tool", "All", "FoonOnly" };
	
	/// <summary>
	/// The first five values are interactive screens. CUTSCENE_PLAYING and FADEFROMBLACK have no
	/// case in the LateUpdate switch, so in those states this class draws nothing but the page
	/// manager and DialogManager.
	/// </summary>
	public enum State {
		MAIN_MENU,
		SELECT_CHALLENGE,
		SELECT_DIFFICULTY,
		CONFIRM_NEW,
		CONFIRM_QUIT,
		
		FADETOBLACK,
		FADEFROMBLACK,
		CUTSCENE_PLAYING,
		USER_ENGAGEMENT,
		BLANK_SCREEN,
		
		UNLOCK_FOON,
		UNLOCK_CHALLENGES,
		CHALLENGE_POINTS_EARNED,
	}
	/// <summary>
	/// Written by the draw methods, by LateUpdate's notice checks and by onPersistentDataLoaded.
	/// The last write in a frame decides which screen draws next frame.
	/// </summary>
	public State state = State.MAIN_MENU;
	
	[Header("Layout")]
	public TextMeshPro warningFont;
	public TextMeshPro titleFont;
	public TextMeshPro unlockFont;
	public TextMeshPro detailFont;
	public TextMeshPro awardPointsFont;
	
	/// <summary>
	/// Taken from this GameObject in Start with drawsSelf turned off, so LateUpdate alone decides
	/// when it draws and orders it before the menu.
	/// </summary>
	private PageManager pageManager;
	private string buttonSubLabel;
	private string shortcutInput;
	
	public GameObject introComic;
	public GameObject introComicGutter;
	public GameObject comicCover;
	public GameObject cutsceneGutter;
	
	/// <summary>
	/// Null or the campaign's default mode means the main campaign; any other mode is a challenge.
	/// Confirm, cancel and Next routing all branch on this distinction.
	/// </summary>
	public CampaignMode selectedMode;
	/// <summary>
	/// Starting value for the difficulty slider, reset by each New Game path before
	/// SELECT_DIFFICULTY is entered.
	/// </summary>
	public Campaign.Difficulty difficulty = Campaign.Difficulty.NORMAL;
	/// <summary>
	/// True when there is no PlatformManager or the TYDY DLC is owned. It is recomputed from
	/// ownership on New Game and on opening challenges, so a value from a previous visit does not
	/// carry over.
	/// </summary>
	public bool enableTydy = false;
	public bool ironman = false;
	public bool timePressure = false;
	/// <summary>
	/// Edited only for the main campaign; the slider is hidden when a challenge is selected.
	/// </summary>
	public Campaign.WeaponRestriction weaponRestriction = Campaign.WeaponRestriction.NONE;
	/// <summary>
	/// Cleared by the challenge paths. It is preset from `completions &lt; 1` by the main-campaign
	/// paths and can be toggled only once the campaign has been completed.
	/// </summary>
	public bool showTutorial = false;
	/// <summary>
	/// Raised by drawFade at a third per second; the cutscene starts once it passes 1.5, about 4.5
	/// seconds from zero.
	/// </summary>
	public float fadeToBlackAlpha = 0;
	public Texture leftButtonBackground;
	public Texture rightButtonBackground;
	public Color buttonColor;
	public Color lockedButtonColor;
	public Sprite backgroundTexture;

	/// <summary>
	/// Set to 960 × 1.3 = 1248 in Start. With the 50 inset, each dialog's text box spans from
	/// FUI.width/2 − 574 to FUI.width/2 + 574.
	/// </summary>
	protected float overlayWidth;
	public Color blackOverlay = new Color(0.0f, 0.0f, 0.0f, 0.95f);
	public Color solidBlack = new Color(0.0f, 0.0f, 0.0f);
	public float textHorizontalInset = 50.0f;
	public float dialogButtonHeight;
	
	public Texture foonUnlockTexture;

	/// <summary>
	/// False until the first frame that passes the loading guard in LateUpdate, where the gamepad
	/// cursor and a pending Foon unlock are handled once.
	/// </summary>
	protected bool initialised = false;

	public Texture tydyStickerAvailable;
	public Texture tydyStickerPurchased;
	public float tydyStickerScale = 1;
	public float tydyStickerXOffset;
	public float tydyStickerYOffset;
	public float tydyStickerXBuyNowOffset;
	public float tydyStickerYBuyNowOffset;
	public TextMeshPro DLCFont;
	/// <summary>
	/// The sticker centre is derived in drawMainMenu from the texture size, scale and the X/Y
	/// offsets. The text is drawn this far below or above that centre, with its width reduced by
	/// 20.
	/// </summary>
	public float tydyTextYOffset; //relative to sticker centre
	public float tydyTextHeight;
	public float tydyTextWidth;

	public float weaponRestrictionThumbWidth = 175;

	/// <summary>
	/// Lower bound for the shared challenge button width; drawSelectChallenge widens it to fit the
	/// longest localized name.
	/// </summary>
	public float challengeOptionButtonMinWidth = 1000;
	public FUI.BoxMargin challengeDescriptionMargin = new FUI.BoxMargin();
	
	[Header("Challenges")]
	public Texture challengesBackground;
	public Vector2 challengesBackgroundOffset;
	/// <summary>
	/// Difference between a mode's new score and the score last shown, displayed as "+N" on the
	/// points-earned screen.
	/// </summary>
	protected int challengePointsAwarded = 0;
	/// <summary>
	/// Counts down from challengePointsAwarded by one per challengePointAwardDingTime seconds. A
	/// ding plays whenever its integer part drops, so N points give N dings.
	/// </summary>
	protected float challengePointsAwardDings = 0;
	public float challengePointAwardDingTime = 0.5f;
	public Texture challengesUnlockedIllustration;
	public Texture browniePointIcon;
	public Texture challengeLockClosed;
	public Texture challengeLockOpen;
	public Vector2 challengeLockOffset;
	
	public float newChallengeAlertAnimSpeed = 5;
	/// <summary>
	/// Frames for the new-challenge badge, chosen by unscaled time so the badge animates even when
	/// Time.timeScale is zero.
	/// </summary>
	public List<Texture> newChallengeAlertAnim;
	public Vector2 challengeAlertOffset;
	
	/// <summary>
	/// Each mode's unlockCooldown falls by one per unlockSequenceTime seconds, and 1 − cooldown
	/// (clamped) is the 0–1 position fed to the three curves below.
	/// </summary>
	public float unlockSequenceTime = 1;
	/// <summary>
	/// Successive unlocks are staggered by 1 − overlap: with 0.3, three new modes start at
	/// cooldowns 1, 1.7 and 2.4, each beginning 0.7 of a sequence after the previous.
	/// </summary>
	public float unlockSequenceOverlap = 0.3f;
	public AnimationCurve unlockSequenceScale;
	public AnimationCurve unlockSequenceFrame;
	public AnimationCurve unlockSequenceOpacity;
	
	
	//#### Pause Menu Interation Denial

	public bool deniesPauseMenu()
	{ return true; }
	
	//#### Initialisation

	void Start () {
		instance = this;
		
		initialised = false;
		
		pageManager = GetComponent<PageManager>();
		// With drawsSelf off, the page manager relies on LateUpdate's draw(true) call; removing
		// that call would leave the page undrawn.
		pageManager.drawsSelf = false;
		
		// Kept hidden until playOpeningCutscene shows it together with the intro comic.
		cutsceneGutter.SetActive(false);
		
		overlayWidth = 960.0f * 1.3f;
		Debug.Log("SYSTEM LANGUAGE:" + Application.systemLanguage);
		Debug.Log("Localisation Manager LANGUAGE:" + I2.Loc.LocalizationManager.CurrentLanguage);
		
		// Missing PlatformManager counts as owning the DLC, so the Tydy option is on by default on
		// builds without one.
		enableTydy = (PlatformManager.Instance == null || PlatformManager.Instance.ownsDLC(PlatformManager.DLC.TYDY));
	}
	
	/// <summary>
	/// Overwrites every slot of both static arrays with the current localization, so a language
	/// change is picked up the next time the difficulty screen draws. The first five Foon entries
	/// are copied from the plain array, keeping the two lists identical apart from the extra
	/// Item/Foon option.
	/// </summary>
	private static void RefreshWeaponRestrictionLabels()
	{
		weaponRestrctionLabels[0] = I2.Loc.ScriptLocalization.Get("Difficulty/NoWeaponRestriction");
		weaponRestrctionLabels[1] = I2.Loc.ScriptLocalization.Get("Difficulty/NoPrimaryRestriction");
		weaponRestrctionLabels[2] = I2.Loc.ScriptLocalization.Get("Difficulty/NoSecondaryRestriction");
		weaponRestrctionLabels[3] = I2.Loc.ScriptLocalization.Get("Difficulty/NoToolRestriction");
		weaponRestrctionLabels[4] = I2.Loc.ScriptLocalization.Get("Difficulty/AllWeaponRestriction");
		
		weaponRestrctionWithFoonLabels[0] = weaponRestrctionLabels[0];
		weaponRestrctionWithFoonLabels[1] = weaponRestrctionLabels[1];
		weaponRestrctionWithFoonLabels[2] = weaponRestrctionLabels[2];
		weaponRestrctionWithFoonLabels[3] = weaponRestrctionLabels[3];
		weaponRestrctionWithFoonLabels[4] = weaponRestrctionLabels[4];
		weaponRestrctionWithFoonLabels[5] = I2.Loc.ScriptLocalization.Get("Item/Foon");
	}

	void OnDisable()
	{
		if(instance == this)
		{
			instance = null;
		}
	}
	
	//#### Interface

	protected void LateUpdate()
	{
		// Nothing is drawn or checked until all scenes are loaded, no load screen is active and
		// the splash has finished. The ding countdown and the one-time initialisation wait too.
		if (!PageManager.master.allScenesLoaded || (LoadScreen.hasInstance && LoadScreen.instance.isLoading) || !SplashScreen.isFinished)
		{
			return;
		}
		
		// Example: 3 points with a 0.5 s ding time. The first frame drops the counter below 3 and
		// dings; it then dings on crossing 2 and 1 and finally on reaching 0, giving three dings
		// over 1.5 s.
		if(challengePointsAwardDings > 0)
		{
			int oldDings = Mathf.FloorToInt(challengePointsAwardDings);
			// Clamped at zero, so the final drop to 0 still changes the floor once and the counter
			// never goes negative.
			challengePointsAwardDings = Mathf.Max(challengePointsAwardDings - Time.deltaTime / challengePointAwardDingTime, 0);
			int newDings = Mathf.FloorToInt(challengePointsAwardDings);
			
			if(newDings != oldDings)
			{
				AkSoundEngine.PostEvent("Play_Challenge_Point_Ding", gameObject);
			}
		}
	
		// Drawn before the menu screens and DialogManager, which are all issued after it in the
		// same frame.
		pageManager.draw(true);
		
		// Runs once after loading completes rather than in Start, because Campaign data and cursor
		// input are only relied on past the loading guard.
		if (!initialised)
		{
			if(FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD)
			{
				// Parks the gamepad cursor at (FUI.width, FUI.height), the corner nearest the
				// Continue and New Game buttons on the bottom row.
				FUI.currentCursorState.pos = new Vector2(FUI.width, FUI.height);
			}
			// Handles an unlock flag already set before this menu first draws;
			// onPersistentDataLoaded handles the flag arriving later.
			if(Campaign.instance.showFoonUnlock)
			{
				// Delayed Foon Unlock from last campaign played
				state = State.UNLOCK_FOON;
				AkSoundEngine.PostEvent("Play_Foon_Screen", gameObject);
			}
			
			initialised = true;
		}

		Campaign campaign = Campaign.instance;
		// Notices are only raised from the main menu, so they never interrupt another screen. The
		// challenge unlock takes priority, and scores are not checked on that frame.
		if(state == State.MAIN_MENU)
		{
			// Check for new Challenges or Challenge Mode score increases
			if(campaign.completions > 0 && !campaign.challengeUnlockShown)
			{
				// Player completed one of the main campaigns: unlock Workplace Challenges mode
				campaign.challengeUnlockShown = true;
				campaign.savePersistentData();
				state = State.UNLOCK_CHALLENGES;
				AkSoundEngine.PostEvent("Play_Challenge_Unlock_Screen", gameObject);
			}
			else
			{
				// Only the first mode with a raised score is handled; the break leaves the others
				// for later frames. The next one is caught when the points screen returns to
				// MAIN_MENU.
				foreach(CampaignMode mode in campaign.challengeModes)
				{
					if(mode.score > mode.lastDisplayedScore)
					{
						// Show new challenge mode score
						challengePointsAwarded = mode.score - mode.lastDisplayedScore;
						challengePointsAwardDings = challengePointsAwarded;
						mode.lastDisplayedScore = mode.score;
						campaign.savePersistentData();
						state = State.CHALLENGE_POINTS_EARNED;
						break;
					}
				}
			}
		}

		// Runs after the notice checks, so a state they set is drawn on the same frame.
		switch(state)
		{
			case State.FADETOBLACK:                 drawFade(); break;
			
			case State.MAIN_MENU:                   drawMainMenu(); break;
			case State.SELECT_CHALLENGE:            drawSelectChallenge(); break;
			case State.SELECT_DIFFICULTY:           drawSelectDifficulty(); break;
			case State.CONFIRM_NEW:                 drawConfirmNew(); break;
			case State.CONFIRM_QUIT:                drawConfirmQuit(); break;
			case State.USER_ENGAGEMENT:             drawUserEngagement(); break;
			case State.BLANK_SCREEN:                break; // We are loading or transitioning, do not draw dialogs for user input.
			
			case State.UNLOCK_FOON:                 drawUnlockFoon(); break;
			case State.UNLOCK_CHALLENGES:           drawUnlockChallenges(); break;
			case State.CHALLENGE_POINTS_EARNED:     drawChallengePointsEarned(); break;
		}

		// Drawn last, after whichever screen the switch drew.
		DialogManager.instance.Draw();
	}

	public void onNavigateTo()
	{
	}
	
	public void onArriveAt()
	{
	}
	
	public void onLeave()
	{
	}

	/// <summary>
	/// Single Start button centred two button heights above the bottom. Pressing it asks
	/// PlatformManager to pick a user and routes the result through the UserChanged callback.
	/// </summary>
	private void drawUserEngagement()
	{
		FUI fui = FUI.getInstance();
		FUI.setProjection(1, 1, 0, 0, false, false);

		float buttonX = FUI.width * 0.5f;
		float buttonY = FUI.height - fui.buttonHeight * 2;
		bool pressed = false;
		string playLabel = "PauseMenu/Start";
		pressed = FUI.drawButton(playLabel, buttonSubLabel, buttonX, buttonY, 0.5f, 0.5f, buttonColor, true, null, null, null, null, "Accept1");
		if (pressed)
		{
			// Success goes to the main menu and sets presence; failure returns to this screen so
			// the player can press Start again.
			PlatformManager.Instance.UserChanged += (bool success) =>
			{ 
				if (success) 
				{
					 PlatformManager.Instance.SetPresence("star_map");
					 state = State.MAIN_MENU;
				}
				else
					state = State.USER_ENGAGEMENT;
				};
			// Set before SetUser so that, if the callback runs during SetUser, its MAIN_MENU or
			// USER_ENGAGEMENT assignment is the one left standing. Meanwhile BLANK_SCREEN hides
			// the Start button.
			state = State.BLANK_SCREEN;
			PlatformManager.Instance.SetUser();
		}
	}
	
	/// <summary>
	/// Bottom row built from both edges. Continue and New Game/Demo step leftward from the right
	/// edge with 20-pixel gaps, and Quit, Options and Language step rightward from x = 20.
	/// Challenges sits one and a quarter button heights higher, right-aligned.
	/// </summary>
	public void drawMainMenu()
	{
		FUI fui = FUI.getInstance();
		FUI.setProjection(1, 1, 0, 0, false, false);
		
		float buttonX = FUI.width * 0.5f - 200;
		float buttonY = FUI.height - fui.buttonHeight * 2;
		bool pressed = true;
		string newGameLabel = "PauseMenu/NewGame";
		string continueGameLabel = "PauseMenu/ContinueGame";
		string challengesLabel = "PauseMenu/ChallengesButtonLabel";
		string optionsLabel = "PauseMenu/OptionsButtonLabel";
		string languageLabel = "PauseMenu/LanguageButtonLabel";
		string quitLabel = "PauseMenu/QuitButtonLabel";
		string DemoLabel = "PauseMenu/DemoButtonLabel";
		string switchUser = I2.Loc.ScriptLocalization.Get("PauseMenu/SwitchUser");

		// The sticker appears when there is no PlatformManager, the DLC is purchasable or it is
		// owned. Ownership (or no manager) picks the purchased art; otherwise the available art is
		// shown with an optional Buy Now button.
		if (PlatformManager.Instance == null || PlatformManager.Instance.isDLCPurchasable(PlatformManager.DLC.TYDY) || PlatformManager.Instance.ownsDLC(PlatformManager.DLC.TYDY))
		{
			      if (PlatformManager.Instance == null || PlatformManager.Instance.ownsDLC(PlatformManager.DLC.TYDY))
				  {
			// Half the scaled width plus the offset puts the sticker's left edge at
			// tydyStickerXOffset. The vertical centre uses the unscaled texture height, halved
			// with integer division.
			float tydyStickerX = tydyStickerPurchased.width * tydyStickerScale * 0.5f + tydyStickerXOffset;
			float tydyStickerY = FUI.height - tydyStickerPurchased.height / 2 + tydyStickerYOffset; 
			FUI.drawTexture(tydyStickerPurchased, tydyStickerX, tydyStickerY, Color.white, 
			                tydyStickerPurchased.width * tydyStickerScale, tydyStickerPurchased.height * tydyStickerScale);
			FUI.drawString(DLCFont, I2.Loc.ScriptLocalization.Get("DLC/TydyPurchased"), "DLCTidyText", tydyStickerX, tydyStickerY + tydyTextYOffset, tydyTextWidth - 20, tydyTextHeight);
				  }
				  else
				  {
					float tydyStickerX = tydyStickerAvailable.width * tydyStickerScale * 0.5f + tydyStickerXOffset;
					float tydyStickerY = FUI.height - tydyStickerAvailable.height / 2 + tydyStickerYOffset; 
					FUI.drawTexture(tydyStickerAvailable, tydyStickerX, tydyStickerY, Color.white, 
					                tydyStickerAvailable.width * tydyStickerScale, tydyStickerAvailable.height * tydyStickerScale);
					FUI.drawString(DLCFont, I2.Loc.ScriptLocalization.Get("DLC/TydyPurchaseNow"), "DLCTidyText", tydyStickerX, tydyStickerY + tydyTextYOffset, tydyTextWidth - 20, tydyTextHeight);
					
					// Buy Now is offered only when a PlatformManager exists and reports a store
					// button for this DLC.
					if (PlatformManager.Instance != null && PlatformManager.Instance.showStoreButtonForDLC(PlatformManager.DLC.TYDY))
					{
						pressed = FUI.drawButton("DLC/BuyNow", buttonSubLabel, tydyStickerX + tydyStickerXBuyNowOffset, tydyStickerY + tydyStickerYBuyNowOffset, 0, 0, buttonColor, true, null, null, null, null, shortcutInput);
						if (pressed && PlatformManager.Instance != null)
						{
							PlatformManager.Instance.ShowStoreForDLC(PlatformManager.DLC.TYDY);
						}
					}
				  }
		}
		
		// Continue is hidden in demo mode even when a save exists.
		if (Campaign.instance.HasSave() && !Campaign.instance.demoMode)
		{
			// Anchored at its left, so x = width − buttonWidth − 20 puts its right edge 20 pixels
			// from the screen edge.
			buttonX = FUI.width - FUI.getButtonWidth(continueGameLabel) - 20;
			pressed = FUI.drawButton(continueGameLabel, buttonSubLabel, buttonX, buttonY, 0, 0, buttonColor, true, null, null, null, null, shortcutInput);
			if (pressed)
			{
				Campaign.instance.onContinueGame();
			}
		}
		else
		{
			// With no Continue button, the next button measures from the screen edge and takes its
			// right-edge slot.
			buttonX = FUI.width;
		}
		
		if (Campaign.instance.demoMode)
		{
			// Example: Continue at left L means Demo's left becomes L − demoWidth − 20, leaving a
			// 20-pixel gap between them.
			buttonX -= (FUI.getButtonWidth(DemoLabel) + 20);
			pressed = FUI.drawButton(DemoLabel, buttonSubLabel, buttonX, buttonY, 0, 0, buttonColor, true, null, null, null, null, shortcutInput);
			if (pressed)
			{
				Campaign.instance.demoLoad();
			}
		}
		else
		{
			buttonX -= (FUI.getButtonWidth(newGameLabel) + 20);
			pressed = FUI.drawButton(newGameLabel, buttonSubLabel, buttonX, buttonY, 0, 0, buttonColor, true, null, null, null, null, shortcutInput);
			if (pressed)
			{
				// With a save, the overwrite confirmation comes first, and drawConfirmNew sets its
				// own difficulty defaults. Without one, the difficulty screen opens on NORMAL,
				// with the tutorial on until the campaign has been completed.
				if (Campaign.instance.HasSave())
				{
					// Show confirm overwriting previous game screen
					state = State.CONFIRM_NEW;
				}
				else
				{
					// New game start.
					difficulty = Campaign.Difficulty.NORMAL;
					showTutorial = Campaign.instance.completions < 1;
					state = State.SELECT_DIFFICULTY;
				}
				// Applies to both branches in the same frame, so the confirm or difficulty screen
				// sees the default mode and fresh DLC ownership.
				enableTydy = (PlatformManager.Instance == null || PlatformManager.Instance.ownsDLC(PlatformManager.DLC.TYDY));
				selectedMode = Campaign.instance.defaultMode;
			}
		}

		if (Application.isConsolePlatform)
		{
			buttonX = 20;
			float switchUserX = buttonX + FUI.getButtonWidth(switchUser, null, true) + 20;
		}
		else
		{
			buttonX = 20;
			// Each button's x is the previous button's x plus its measured width plus 20, giving
			// equal gaps left to right.
			float optionsX = buttonX + FUI.getButtonWidth(quitLabel) + 20;
			float languageX = optionsX + FUI.getButtonWidth(optionsLabel) + 20;
			pressed = FUI.drawButton(quitLabel, buttonSubLabel, buttonX, buttonY, 0, 0, buttonColor, true, null, null, null, null, shortcutInput);
			if (pressed)
			{
				state = State.CONFIRM_QUIT;
			}

			pressed = FUI.drawButton(optionsLabel, buttonSubLabel, optionsX, buttonY, 0, 0, buttonColor, true, null, null, null, null, shortcutInput);
			if (pressed)
			{
				// Options and Language are not drawn here; they open the matching screen of the
				// pause menu's main screen.
				MainPauseScreen mainScreen = ((PauseMenu.instance.mainScreen as MainPauseScreen));
				PauseMenuScreen screen = mainScreen.optionsScreen;
				PauseMenu.instance.setScreen(screen, false);
			}

			pressed = FUI.drawButton(languageLabel, buttonSubLabel, languageX, buttonY, 0, 0, buttonColor, true, null, null, null, null, shortcutInput);
			if (pressed)
			{
				MainPauseScreen mainScreen = ((PauseMenu.instance.mainScreen as MainPauseScreen));
				PauseMenuScreen screen = mainScreen.languageScreen;
				PauseMenu.instance.setScreen(screen, false);
			}
		}

		// X left aligns to right edge, Y is button centre line
		pressed = FUI.drawButton(challengesLabel, buttonSubLabel, FUI.width - 20f, buttonY - fui.buttonHeight * 1.25f - 10, 1, 0, buttonColor, true);
		// Besides opening the list, the press queues the lock-opening animation for every newly
		// unlocked challenge. It marks them shown and saves only if at least one changed.
		if(pressed)
		{
			// Draw the challenges menu
			state = State.SELECT_CHALLENGE;

			// Animate new challenges
			float cooldown = 0;
			bool changed = false;
			foreach(CampaignMode mode in Campaign.instance.challengeModes)
			{
				if(!mode.isLocked() && !mode.unlockSequenceShown)
				{
					// Example with overlap 0.3: the first new mode gets 1, the second 1.7, the
					// third 2.4. drawSelectChallenge counts each down, so they open one after
					// another with overlap.
					mode.unlockCooldown = 1 + cooldown;
					// Marked at once, so the main-menu alert below disappears and reopening the
					// list does not replay the animation.
					mode.unlockSequenceShown = true;
					changed = true;
					cooldown += 1 - unlockSequenceOverlap;
				}
			}
			enableTydy = (PlatformManager.Instance == null || PlatformManager.Instance.ownsDLC(PlatformManager.DLC.TYDY));
			if (changed)
			{
				Campaign.instance.savePersistentData();
			}
		}
		
		// Same test as the press handler: the badge shows while any unlocked challenge has not yet
		// had its unlock sequence queued.
		bool isAlertShown = false;
		foreach(CampaignMode mode in Campaign.instance.challengeModes)
		{
			if(!mode.isLocked() && !mode.unlockSequenceShown)
			{
				isAlertShown = true;
				break;
			}
		}
		if(isAlertShown)
		{
			// Example: speed 5, four frames, 1.3 s of unscaled time gives 6.5 % 4 = 2.5, so frame
			// 2. The badge is offset from the Challenges button's right edge.
			FUI.drawTexture(newChallengeAlertAnim[Mathf.FloorToInt(Time.unscaledTime * newChallengeAlertAnimSpeed % newChallengeAlertAnim.Count)], FUI.width - 20f + challengeAlertOffset.x, buttonY - fui.buttonHeight * 1.25f - 10 + challengeAlertOffset.y);
		}
	}

	/// <summary>
	/// Challenge picker. It shows a title and the group score, then one equal-width button per
	/// workplace challenge with its lock animation. The selected challenge's description or lock
	/// text appears beside the buttons, with Next and Back below. Selecting only sets selectedMode;
	/// Next commits.
	/// </summary>
	public void drawSelectChallenge()
	{
		Campaign campaign = Campaign.instance;

		string nextLabel = "PauseMenu/Next";
		string backLabel = "Options/BackButtonLabel";
		
		// Next and Back share the wider of their two widths so the pair looks symmetrical.
		float buttonWidth = FUI.getButtonWidth(nextLabel, null, false, false);
		buttonWidth = Mathf.Max(buttonWidth, FUI.getButtonWidth(backLabel, null, false, false));
		
		FUI.setProjection(1, 1, 0, 0, false, false);
		
		float pauseBoxLeft  = FUI.width * 0.5f - (overlayWidth * 0.5f - textHorizontalInset);
		float pauseBoxRight = FUI.width * 0.5f + (overlayWidth * 0.5f - textHorizontalInset);
		float pauseBoxTop = 0.0f;
		float pauseBoxBottom = FUI.height * 0.25f;
		
		FUI.draw9Slice(backgroundTexture, FUI.width / 2, FUI.height / 2, Color.white, overlayWidth, FUI.height);
		FUI.drawColor(blackOverlay, FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height);

		FUI.drawString(titleFont, I2.Loc.ScriptLocalization.Get("Challenges/WorkplaceChallengesTitle"), "WorkplaceChallengesHeading",
			(pauseBoxLeft + pauseBoxRight) * 0.5f, (pauseBoxTop + pauseBoxBottom) * 0.5f, pauseBoxRight - pauseBoxLeft, pauseBoxBottom - pauseBoxTop);

		FUI fui = FUI.getInstance();
		float buttonX = FUI.width * 0.5f;
		float buttonY = pauseBoxBottom;
		
		// The score line uses one warningFont size of space below the title band.
		pauseBoxBottom += warningFont.fontSize;
		int score = campaign.getModeReleaseScore(CampaignMode.ReleaseGroup.WORKPLACE_CHALLENGES);
		int maxScore = campaign.getModeReleaseScoreMax(CampaignMode.ReleaseGroup.WORKPLACE_CHALLENGES);
		string scoreLabel = I2.Loc.ScriptLocalization.Get("Challenges/ScoreTotal") + " " + score + "/" + maxScore;
		float scoreFontSize = warningFont.fontSize;
		// The text is centred half a font size to the left, and the icon is placed at centre plus
		// half the measured string width. Together they read as "total N/M" followed by the point
		// icon. stringWidth looks up the string by the key it was drawn with.
		FUI.drawString(warningFont, scoreLabel, "challenge-group-score", (pauseBoxLeft + pauseBoxRight) * 0.5f - scoreFontSize * 0.5f, (buttonY + pauseBoxBottom) * 0.5f, pauseBoxRight - pauseBoxLeft, pauseBoxBottom - buttonY, null, TextAlignmentOptions.Top);
		FUI.drawTexture(browniePointIcon, (pauseBoxLeft + pauseBoxRight) * 0.5f + FUI.stringWidth("challenge-group-score") * 0.5f, buttonY + FUI.stringHeight("challenge-group-score") * 0.5f, Color.white, warningFont.fontSize, warningFont.fontSize);

		// The button list starts below the score line, and buttonYStart keeps that top for the
		// description panel.
		buttonY = pauseBoxBottom + FUI.stringHeight("challenge-group-score");
		float buttonYStart = buttonY;
		
		float challengeCentreColumnX = FUI.width * 0.5f + challengesBackgroundOffset.x;
		FUI.drawTexture(challengesBackground, challengeCentreColumnX, buttonY + challengesBackgroundOffset.y);
		
		// Calculate width to draw buttons
		float minWidth = challengeOptionButtonMinWidth;
		foreach (CampaignMode mode in campaign.challengeModes)
		{
			if(mode.releaseGroup == CampaignMode.ReleaseGroup.WORKPLACE_CHALLENGES)
			{
				minWidth = Mathf.Max(minWidth, FUI.getButtonWidth("Challenges/" + mode.internalName, null, false, false));
			}
		}

		foreach (CampaignMode mode in campaign.challengeModes)
		{
			if(mode.releaseGroup == CampaignMode.ReleaseGroup.WORKPLACE_CHALLENGES)
			{
				// Animate challenge lock opening
				if(mode.unlockCooldown > 0)
				{
					// True when the cooldown was already below 1 before this frame's decrement.
					// The unlock sound therefore plays on the single frame this mode's countdown
					// first falls below 1, after its stagger delay.
					bool wasAboveHalf = mode.unlockCooldown < 1;
					mode.unlockCooldown = Mathf.Max(mode.unlockCooldown - Time.deltaTime / unlockSequenceTime, 0);
					if(!wasAboveHalf && mode.unlockCooldown < 1)
					{
						AkSoundEngine.PostEvent("Play_Challenge_Unlock", gameObject);
					}
				}
				// Locked modes stay at 0. An unlocked mode still waiting (cooldown ≥ 1) also reads
				// 0 and shows the closed lock until its turn; at 1 no icon is drawn.
				float lockState = mode.isLocked() ? 0 : Mathf.Clamp01(1 - mode.unlockCooldown);
				Color buttonColourState = buttonColor;
				if(lockState < 1)
				{
					float iconScale = unlockSequenceScale.Evaluate(lockState);
					float iconOpacity = unlockSequenceOpacity.Evaluate(lockState);
					Texture iconTexture = challengeLockOpen;
					// The frame curve picks between the closed and open lock. The button keeps its
					// locked colour for as long as the closed frame is showing.
					if(unlockSequenceFrame.Evaluate(lockState) < 0.5f)
					{
						iconTexture = challengeLockClosed;
						buttonColourState = lockedButtonColor;
					}
					// The icon is positioned from the closed lock's width even when the open
					// texture is drawn, so swapping frames does not shift its centre.
					FUI.drawTexture(iconTexture, pauseBoxLeft - challengeLockClosed.width * 0.5f + challengeLockOffset.x, buttonY + fui.buttonHeight * 0.5f + challengeLockOffset.y, new Color(1, 1, 1, iconOpacity), iconTexture.width * iconScale, iconTexture.height * iconScale);
				}
				bool isButtonSelected = mode == selectedMode;
				// Locked challenges can still be selected, which is how their lock text is shown;
				// the Next button checks the lock.
				if (FUI.drawButton("Challenges/" + mode.internalName, string.Empty, pauseBoxLeft, buttonY, 0, 0, buttonColourState, true, null, null, null, null, null, false, minWidth, isButtonSelected, false))
				{
					selectedMode = mode;
				}
				buttonY += fui.buttonHeight;
			}
		}
		
		// The description panel starts right of the button column, one button height further
		// across, adjusted by the margin. It runs from the first button's centre to the bottom of
		// the list.
		if(selectedMode != null && !selectedMode.isDefault())
		{
			// Challenge is selected, show description
			float descriptionLeft = pauseBoxLeft + minWidth + fui.buttonHeight + challengeDescriptionMargin.left;
			float descriptionTop = buttonYStart + fui.buttonHeight * 0.5f + challengeDescriptionMargin.top;
			float descriptionRight = pauseBoxRight + challengeDescriptionMargin.right;
			float descriptionBottom = buttonY + challengeDescriptionMargin.bottom;
			bool isLocked = selectedMode.isLocked();
			if(isLocked)
			{
				string lockText = selectedMode.getLockText();
				// With no points requirement, the zero size removes both the left shift and the
				// icon space, so the lock text stays centred.
				float fontSize = selectedMode.pointsRequired > 0 ? detailFont.fontSize : 0;
				FUI.drawString(detailFont, lockText, "challenge-locked", (descriptionLeft + descriptionRight) * 0.5f - fontSize * 0.5f, (descriptionTop + descriptionBottom) * 0.5f, descriptionRight - descriptionLeft - fontSize, descriptionBottom - descriptionTop, null, TextAlignmentOptions.Top);
				if(selectedMode.pointsRequired > 0)
				{
					FUI.drawTexture(browniePointIcon, (descriptionLeft + descriptionRight) * 0.5f + FUI.stringWidth("challenge-locked") * 0.5f, descriptionTop + FUI.stringHeight("challenge-locked") * 0.5f, Color.white, fontSize, fontSize);
				}
			}
			string description = I2.Loc.ScriptLocalization.Get("Challenges/" + selectedMode.internalName + " description");
			// For locked modes, the two leading line breaks push the description below the lock
			// text sharing the same top-aligned box. A rich-text colour tag is wrapped around it.
			if(isLocked) description = "\n\n<color=#ffffff21>" + description + "</color>";
			FUI.drawString(detailFont, description, "challenge-description", (descriptionLeft + descriptionRight) * 0.5f, (descriptionTop + descriptionBottom) * 0.5f, descriptionRight - descriptionLeft, descriptionBottom - descriptionTop, null, TextAlignmentOptions.TopLeft);
			
			if(!isLocked)
			{
				// Draw Brownie Points awarded text
				description = I2.Loc.ScriptLocalization.Get("Challenges/ModeScore") + " " + selectedMode.score + "/" + selectedMode.calcMaxScore();
				float fontSize = detailFont.fontSize;
				FUI.drawString(detailFont, description, "challenge-description-points", (descriptionLeft + descriptionRight) * 0.5f - fontSize * 0.5f, (descriptionTop + descriptionBottom) * 0.5f, descriptionRight - descriptionLeft - fontSize, descriptionBottom - descriptionTop, null, TextAlignmentOptions.Bottom);
				FUI.drawTexture(browniePointIcon, (descriptionLeft + descriptionRight) * 0.5f + FUI.stringWidth("challenge-description-points") * 0.5f, descriptionBottom - FUI.stringHeight("challenge-description-points") * 0.5f, Color.white, fontSize, fontSize);
			}
		}
		
		// Next and Back sit half a button height below the last challenge button.
		buttonY += fui.buttonHeight * 0.5f;
		
		// Enabled only when a non-default, unlocked challenge is selected.
		bool pressed = FUI.drawButton(nextLabel, buttonSubLabel, challengeCentreColumnX + buttonWidth, buttonY, 0.5f, 0.0f, buttonColor, selectedMode != null && !selectedMode.isDefault() && !selectedMode.isLocked(), null, null, null, null, null, false, buttonWidth, false, false);
		if (pressed)
		{	
			if (Campaign.instance.HasSave())
			{
				// Show confirm overwriting previous game screen
				state = State.CONFIRM_NEW;
			}
			else
			{
				// New game start.
				difficulty = Campaign.Difficulty.HARD;
				showTutorial = false;
				state = State.SELECT_DIFFICULTY;
			}
		}
		// Back keeps selectedMode, so returning to the challenge list later still shows the last
		// choice.
		pressed = FUI.drawButton(backLabel, buttonSubLabel, challengeCentreColumnX - buttonWidth, buttonY, 0.5f, 0.0f, buttonColor, true, null, null, null, null, null, false, buttonWidth, false, false);
		if (pressed)
		{
			state = State.MAIN_MENU;
		}
	}

	/// <summary>
	/// Hides the comic cover if one is assigned, shows the gutter and the intro comic, and starts
	/// the first CutsceneAnimation found under it. CUTSCENE_PLAYING has no case in the LateUpdate
	/// switch, so the menus stop drawing from the next frame.
	/// </summary>
	public void playOpeningCutscene()
	{
		if(comicCover)
		{
			comicCover.SetActive(false);
		}
		
		cutsceneGutter.SetActive(true);
		
		introComic.SetActive(true);
		introComic.GetComponentInChildren<CutsceneAnimation>().play(string.Empty);
		
		state = State.CUTSCENE_PLAYING;
	}

	/// <summary>
	/// Difficulty and options screen. Sliders stack down from a third of the screen height, each
	/// adding sliderHeight. A challenge run gets a points preview. The Next and Cancel buttons are
	/// placed from dialogButtonHeight plus the preview height, independent of the slider stack.
	/// </summary>
	public void drawSelectDifficulty()
	{
		string nextLabel = "PauseMenu/Next";
		string quitCancel = "PauseMenu/QuitCancel";
		
		float buttonWidth = FUI.getButtonWidth(nextLabel, null, false, false);
		buttonWidth = Mathf.Max(buttonWidth, FUI.getButtonWidth(quitCancel, null, false, false));
		
		FUI.setProjection(1, 1, 0, 0, false, false);
		
		float pauseBoxLeft  = FUI.width * 0.5f - (overlayWidth * 0.5f - textHorizontalInset);
		float pauseBoxRight = FUI.width * 0.5f + (overlayWidth * 0.5f - textHorizontalInset);
		float pauseBoxTop = 0.0f;
		float pauseBoxBottom = FUI.height * 0.25f;
		
		FUI.draw9Slice(backgroundTexture, FUI.width / 2, FUI.height / 2, Color.white, overlayWidth, FUI.height);
		FUI.drawColor(blackOverlay, FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height);

		FUI.drawString(titleFont, I2.Loc.ScriptLocalization.Get("PauseMenu/DifficultyButtonLabel"), "DifficultyHeading",
			(pauseBoxLeft + pauseBoxRight) * 0.5f, (pauseBoxTop + pauseBoxBottom) * 0.5f, pauseBoxRight - pauseBoxLeft, pauseBoxBottom - pauseBoxTop);

		FUI fui = FUI.getInstance();

		// Labels are rebuilt every frame so they follow the current language.
		OptionsScreen.RefreshSliderLabels();
		RefreshWeaponRestrictionLabels();
		float buttonX = FUI.width * 0.5f;
		float buttonY = FUI.height * 0.33f + fui.buttonHeight;
		bool pressed = true;
		DifficultyScreen dScreen = ((PauseMenu.instance.mainScreen as MainPauseScreen)).difficultyScreen as DifficultyScreen;
		Campaign campaign = Campaign.instance;
		Color musicButtonColor = buttonColor;
		float jiggle = 0;
		if (difficulty == Campaign.Difficulty.INSANE)
		{
			musicButtonColor = dScreen.insaneColor;
			// A new random offset each frame, within ±insaneJiggle/2, makes the difficulty slider
			// shake while INSANE is selected.
			jiggle = (UnityEngine.Random.value - 0.5f) * dScreen.insaneJiggle;
		}
		DifficultyScreen.RebuildLabels();
		bool changed = false;
		// The slider returns a label index cast to the enum, so DifficultyScreen.difficultyLabels
		// must list difficulties in enum order.
		difficulty = (Campaign.Difficulty)FUI.drawSlider((int)difficulty, "Difficulty/SliderLabel", DifficultyScreen.difficultyLabels, FUI.width * 0.5f, buttonY + jiggle, dScreen.sliderWidth, ref changed, dScreen.difficultyThumbWidth, musicButtonColor, true);
		// Checked before any other slider receives `changed`, so the sound reacts only to the
		// difficulty slider moving onto INSANE.
		if (changed && difficulty == Campaign.Difficulty.INSANE)
		{
			AkSoundEngine.PostEvent("Play_Hard_Bastard_Selected", gameObject);
		}
		buttonY += fui.sliderHeight;
		
		// Without the DLC the slider is hidden and enableTydy keeps the false value set from
		// ownership on the way here.
		if(PlatformManager.Instance == null || PlatformManager.Instance.ownsDLC(PlatformManager.DLC.TYDY))
		{
			enableTydy = FUI.drawSlider(enableTydy ? 1 : 0, "Difficulty/Tydy", OptionsScreen.noYesLabels, FUI.width * 0.5f, buttonY, dScreen.sliderWidth, ref changed, -1, buttonColor, true) != 0 ? true : false;
			buttonY += fui.sliderHeight;
		}
		
		// Ironman and time pressure pass completions > 0 as the slider's final flag, so before a
		// first completion they are drawn with that flag false.
		ironman = FUI.drawSlider(ironman ? 1 : 0, "Difficulty/Ironman", OptionsScreen.noYesLabels, FUI.width * 0.5f, buttonY, dScreen.sliderWidth, ref changed, -1, buttonColor, (campaign.completions > 0)) != 0 ? true : false;
		buttonY += fui.sliderHeight;
		
		timePressure = FUI.drawSlider(timePressure ? 1 : 0, "Difficulty/TimePressure", OptionsScreen.noYesLabels, FUI.width * 0.5f, buttonY, dScreen.sliderWidth, ref changed, -1, buttonColor, (campaign.completions > 0)) != 0 ? true : false;
		buttonY += fui.sliderHeight;
		
		// Weapon restriction applies only to the main campaign; challenge runs skip this slider
		// and its row.
		if (selectedMode == null || selectedMode.isDefault())
		{	
			if(campaign.ironmanHardBastardCompletions > 0)
			{
				weaponRestriction = (Campaign.WeaponRestriction)FUI.drawSlider((int)weaponRestriction, "Difficulty/WeaponRestriction", weaponRestrctionWithFoonLabels, FUI.width * 0.5f, buttonY, dScreen.sliderWidth, ref changed, weaponRestrictionThumbWidth, buttonColor, true);
			}
			else
			{
				weaponRestriction = (Campaign.WeaponRestriction)FUI.drawSlider((int)weaponRestriction, "Difficulty/WeaponRestriction", weaponRestrctionLabels, FUI.width * 0.5f, buttonY, dScreen.sliderWidth, ref changed, weaponRestrictionThumbWidth, buttonColor, (campaign.completions > 0));
			}
			buttonY += fui.sliderHeight;
		}

		// Before a first completion the tutorial row is hidden and showTutorial keeps the value
		// preset by the New Game path.
		if(campaign.completions > 0)
		{
			showTutorial = FUI.drawSlider(showTutorial ? 1 : 0, "Difficulty/Tutorial", OptionsScreen.noYesLabels, FUI.width * 0.5f, buttonY, dScreen.sliderWidth, ref changed, -1, buttonColor, true) != 0 ? true : false;
			buttonY += fui.sliderHeight;
		}

		float nextButtonYOffset = dialogButtonHeight;
		// Preview of challenge points for the current settings. Example, max 8: score 8 shows
		// "complete"; an attempt worth 8 or more shows "maximum". Score 0 with attempt 5 shows
		// "value 5". Score 2 with attempt 5 shows "additional 3"; score 5 with attempt 4 shows "no
		// additional". Both of the last two, and the score-0 case, also show the max-score
		// suggestion.
		if(selectedMode != null && !selectedMode.isDefault())
		{
			//figure out points earned
			int modeScore = selectedMode.score;
			int attemptScore = selectedMode.calcAttemptScore(difficulty, ironman, timePressure);
			int maxScore = selectedMode.calcMaxScore();
			bool additionalEarnings = false;
			bool showMaxScoreLabel = false;
			string pointsScoreLabel = string.Empty;
			if (modeScore >= maxScore)
			{
				pointsScoreLabel = I2.Loc.ScriptLocalization.Get("Challenges/DifficultySelectComplete");
			}
			else if (attemptScore >= maxScore)
			{
				pointsScoreLabel = I2.Loc.ScriptLocalization.Get("Challenges/DifficultySelectMaximumSelected");
			}
			else if (modeScore == 0)
			{
				pointsScoreLabel = I2.Loc.ScriptLocalization.Get("Challenges/DifficultySelectSettingsValue") + " " + attemptScore.ToString();
				additionalEarnings = true;
				showMaxScoreLabel = true;
			}
			else
			{
				if (attemptScore > modeScore)
				{
					additionalEarnings = true;
					pointsScoreLabel = I2.Loc.ScriptLocalization.Get("Challenges/DifficultySelectSettingsAdditionalValue") + " " + (attemptScore - modeScore);
				}
				else
				{
					pointsScoreLabel = I2.Loc.ScriptLocalization.Get("Challenges/DifficultySelectSettingsNoAdditionalValue");
				}
				showMaxScoreLabel = true;
			}

			//draw the score labels
			float fontSize = additionalEarnings ? detailFont.fontSize : 0;
			FUI.drawString(detailFont, pointsScoreLabel, "campaign-points-for-difficulty", (pauseBoxLeft + pauseBoxRight) * 0.5f - fontSize * 0.5f, (pauseBoxTop + pauseBoxBottom) * 0.5f + buttonY - pauseBoxTop - 20, pauseBoxRight - pauseBoxLeft, pauseBoxBottom - pauseBoxTop, null, TextAlignmentOptions.Top);
			if (additionalEarnings)
			{
				FUI.drawTexture(browniePointIcon, (pauseBoxLeft + pauseBoxRight) * 0.5f + FUI.stringWidth("campaign-points-for-difficulty") * 0.5f, buttonY - 20 + fontSize * 0.5f, Color.white, fontSize, fontSize);
			}
			buttonY += FUI.stringHeight("campaign-points-for-difficulty");
			// The label heights are added to the offset so the Next and Cancel buttons move down
			// to clear the preview text.
			nextButtonYOffset += FUI.stringHeight("campaign-points-for-difficulty");

			if (showMaxScoreLabel)
			{
				//draw the suggested difficulty label
				fontSize = detailFont.fontSize;
				pointsScoreLabel = I2.Loc.ScriptLocalization.Get("Challenges/DifficultySelectSuggestHarder") + " " + maxScore;
				FUI.drawString(detailFont, pointsScoreLabel, "campaign-suggest-higher-difficulty", (pauseBoxLeft + pauseBoxRight) * 0.5f - fontSize * 0.5f, (pauseBoxTop + pauseBoxBottom) * 0.5f + buttonY - pauseBoxTop - 20, pauseBoxRight - pauseBoxLeft, pauseBoxBottom - pauseBoxTop, null, TextAlignmentOptions.Top);
				FUI.drawTexture(browniePointIcon, (pauseBoxLeft + pauseBoxRight) * 0.5f + FUI.stringWidth("campaign-suggest-higher-difficulty") * 0.5f, buttonY - 20 + fontSize * 0.5f, Color.white, fontSize, fontSize);
				nextButtonYOffset += FUI.stringHeight("campaign-suggest-higher-difficulty");
			}
			
			
		}

		// Resets from the slider stack to dialogButtonHeight plus any preview height.
		buttonY = nextButtonYOffset;
		
		pressed = FUI.drawButton(nextLabel, buttonSubLabel, buttonX + buttonWidth, buttonY, 0.5f, 0.5f, buttonColor, true, null, null, null, null, null, false, buttonWidth, false, false);
		if (pressed)
		{
			// Commits the chosen mode, which is the default mode for a main-campaign start. The
			// cutscene then takes over.
			Campaign.instance.setMode(selectedMode);
			playOpeningCutscene();
		}
		
		pressed = FUI.drawButton(quitCancel, buttonSubLabel, buttonX - buttonWidth, buttonY, 0.5f, 0.5f, buttonColor, true, null, null, null, null, null, false, buttonWidth, false, false);
		if (pressed)
		{
			// Cancel returns to the screen the run was chosen from: the main menu for the
			// campaign, the challenge list for a challenge.
			if(selectedMode == null || selectedMode.isDefault()) state = State.MAIN_MENU;
			else                                                 state = State.SELECT_CHALLENGE;
		}
	}

	/// <summary>
	/// Quit confirmation over the darkened panel; the warning fills the upper half and the two
	/// buttons sit at dialogButtonHeight.
	/// </summary>
	public void drawConfirmQuit()
	{
		string nextLabel = "PauseMenu/QuitConfirm";
		string quitCancel = "PauseMenu/QuitCancel";
		
		float buttonWidth = FUI.getButtonWidth(nextLabel, null, false, false);
		buttonWidth = Mathf.Max(buttonWidth, FUI.getButtonWidth(quitCancel, null, false, false));
		
		FUI.setProjection(1, 1, 0, 0, false, false);
		
		float pauseBoxLeft  = FUI.width * 0.5f - (overlayWidth * 0.5f - textHorizontalInset);
		float pauseBoxRight = FUI.width * 0.5f + (overlayWidth * 0.5f - textHorizontalInset);
		float pauseBoxTop = 0.0f;
		float pauseBoxBottom = FUI.height * 0.5f;
		
		FUI.draw9Slice(backgroundTexture, FUI.width / 2, FUI.height / 2, Color.white, overlayWidth, FUI.height);
		FUI.drawColor(blackOverlay, FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height);

		FUI.drawString(warningFont, I2.Loc.ScriptLocalization.Get("PauseMenu/QuitConfirmWarning"), "QuitConfirmWarning",
			(pauseBoxLeft + pauseBoxRight) * 0.5f, (pauseBoxTop + pauseBoxBottom) * 0.5f, pauseBoxRight - pauseBoxLeft, pauseBoxBottom - pauseBoxTop);

		float buttonX = FUI.width * 0.5f;
		float buttonY = dialogButtonHeight;
		bool pressed = true;
		
		pressed = FUI.drawButton(nextLabel, buttonSubLabel, buttonX + buttonWidth, buttonY, 0.5f, 0.5f, buttonColor, true, null, null, null, null, null, false, buttonWidth, false, false);
		if (pressed)
		{
			// Application.Quit has no effect inside the Unity editor, so this button does nothing
			// there.
			Application.Quit();
		}
		
		pressed = FUI.drawButton(quitCancel, buttonSubLabel, buttonX - buttonWidth, buttonY, 0.5f, 0.5f, buttonColor, true, null, null, null, null, null, false, buttonWidth, false, false);
		if (pressed)
		{
			state = State.MAIN_MENU;
		}
	}

	/// <summary>
	/// Overwrite-save confirmation reached from both New Game and challenge Next. Confirming
	/// presets the difficulty screen: HARD with the tutorial on only before a first completion for
	/// the campaign, or INSANE without the tutorial for a challenge.
	/// </summary>
	public void drawConfirmNew()
	{
		string nextLabel = "PauseMenu/NewGame";
		string quitCancel = "PauseMenu/QuitCancel";
		
		float buttonWidth = FUI.getButtonWidth(nextLabel, null, false, false);
		buttonWidth = Mathf.Max(buttonWidth, FUI.getButtonWidth(quitCancel, null, false, false));
		
		FUI.setProjection(1, 1, 0, 0, false, false);
		
		float pauseBoxLeft  = FUI.width * 0.5f - (overlayWidth * 0.5f - textHorizontalInset);
		float pauseBoxRight = FUI.width * 0.5f + (overlayWidth * 0.5f - textHorizontalInset);
		float pauseBoxTop = 0.0f;
		float pauseBoxBottom = FUI.height * 0.5f;
		
		FUI.draw9Slice(backgroundTexture, FUI.width / 2, FUI.height / 2, Color.white, overlayWidth, FUI.height);
		FUI.drawColor(blackOverlay, FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height);

		FUI.drawString(warningFont, I2.Loc.ScriptLocalization.Get("PauseMenu/NewGameConfirmWarning"), "newGameConfirmWarning",
			(pauseBoxLeft + pauseBoxRight) * 0.5f, (pauseBoxTop + pauseBoxBottom) * 0.5f, pauseBoxRight - pauseBoxLeft, pauseBoxBottom - pauseBoxTop);

		float buttonX = FUI.width * 0.5f;
		float buttonY = dialogButtonHeight;
		bool pressed = true;
		
		pressed = FUI.drawButton(nextLabel, buttonSubLabel, buttonX + buttonWidth, buttonY, 0.5f, 0.5f, buttonColor, true, null, null, null, null, null, false, buttonWidth, false, false);
		if (pressed)
		{
			difficulty = (selectedMode == null || selectedMode.isDefault() ? Campaign.Difficulty.HARD : Campaign.Difficulty.INSANE);
			showTutorial = selectedMode == null || selectedMode.isDefault() ? (Campaign.instance.completions < 1) : false;
			state = State.SELECT_DIFFICULTY;
		}
		
		pressed = FUI.drawButton(quitCancel, buttonSubLabel, buttonX - buttonWidth, buttonY, 0.5f, 0.5f, buttonColor, true, null, null, null, null, null, false, buttonWidth, false, false);
		if (pressed)
		{
			if(selectedMode == null || selectedMode.isDefault()) state = State.MAIN_MENU;
			else                                                 state = State.SELECT_CHALLENGE;
		}
	}
	
	/// <summary>
	/// Foon unlock notice with the picture between two text blocks. Next clears showFoonUnlock and
	/// saves, so neither the initialisation check nor onPersistentDataLoaded raises it again.
	/// </summary>
	public void drawUnlockFoon()
	{
		string nextLabel = "PauseMenu/Next";
		
		float buttonWidth = FUI.getButtonWidth(nextLabel, null, false, false);
		
		FUI.setProjection(1, 1, 0, 0, false, false);
		
		float boxLeft  = FUI.width * 0.5f - (overlayWidth * 0.5f - textHorizontalInset);
		float boxRight = FUI.width * 0.5f + (overlayWidth * 0.5f - textHorizontalInset);
		float boxTop = 100;
		float boxBottom = FUI.height * 0.75f;
		float boxHeight = boxBottom - boxTop;
		float h = 30;
		
		FUI.draw9Slice(backgroundTexture, FUI.width / 2, FUI.height / 2, Color.white, overlayWidth, FUI.height);
		FUI.drawColor(blackOverlay, FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height);
		
		float y = FUI.height * 0.33f;
		
		FUI.drawString(unlockFont, I2.Loc.ScriptLocalization.Get("StartMenu/UnlockFoon"), "unlockfoon",
			(boxLeft + boxRight) * 0.5f, y, boxRight - boxLeft, FUI.height * 0.33f);

		// Each block moves y down by half the previous block's measured height plus a 30-pixel
		// gap. The texture is drawn centred half its height below that point.
		y += FUI.stringHeight("unlockfoon") * 0.5f + h;
		FUI.drawTexture(foonUnlockTexture, (boxLeft + boxRight) * 0.5f, y + foonUnlockTexture.height / 2, Color.white, foonUnlockTexture.width, foonUnlockTexture.height);

		y += foonUnlockTexture.height + h * 2f;
		FUI.drawString(unlockFont, I2.Loc.ScriptLocalization.Get("StartMenu/UnlockFoon2"), "unlockfoon2",
			(boxLeft + boxRight) * 0.5f, y + (boxHeight - y) * 0.5f, boxRight - boxLeft, boxHeight - y);

		float buttonX = FUI.width * 0.5f;
		// The button sits 75 pixels below three quarters of the screen height, regardless of how
		// tall the text ran.
		y = boxBottom + (75);
		bool pressed = true;
		pressed = FUI.drawButton(nextLabel, buttonSubLabel, buttonX, y, 0.5f, 0.5f, buttonColor, true, null, null, null, null, null, false, buttonWidth, false, false);
		if (pressed)
		{
			Campaign.instance.showFoonUnlock = false;
			Campaign.instance.savePersistentData();
			state = State.MAIN_MENU;
		}
	}
	
	/// <summary>
	/// Challenge-unlock notice. The illustration is centred on screen; the first text is
	/// bottom-aligned in the space above it and the second top-aligned below. The seen flag was
	/// already saved when LateUpdate entered this state, so Next only returns to the main menu.
	/// </summary>
	public void drawUnlockChallenges()
	{
		string nextLabel = "PauseMenu/Next";
		
		float buttonWidth = FUI.getButtonWidth(nextLabel, null, false, false);
		
		FUI.setProjection(1, 1, 0, 0, false, false);
		
		float boxLeft  = FUI.width * 0.5f - (overlayWidth * 0.5f - textHorizontalInset);
		float boxRight = FUI.width * 0.5f + (overlayWidth * 0.5f - textHorizontalInset);
		float boxTop = 0;
		float boxBottom = 0;
		// The reserved middle band is the illustration height plus one line of unlockFont, split
		// evenly above and below the screen centre.
		float showImageAt = challengesUnlockedIllustration.height + unlockFont.fontSize;
		
		FUI.draw9Slice(backgroundTexture, FUI.width / 2, FUI.height / 2, Color.white, overlayWidth, FUI.height);
		FUI.drawColor(blackOverlay, FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height);
		
		boxTop = 0;
		boxBottom = FUI.height * 0.5f - showImageAt * 0.5f;
		FUI.drawString(unlockFont, I2.Loc.ScriptLocalization.Get("Challenges/AwardUnlock1"), "unlockchallenges1",
			(boxLeft + boxRight) * 0.5f, (boxTop + boxBottom) * 0.5f, boxRight - boxLeft, boxBottom - boxTop, null, TextAlignmentOptions.Bottom);

		FUI.drawTexture(challengesUnlockedIllustration, (boxLeft + boxRight) * 0.5f, FUI.height * 0.5f, Color.white, challengesUnlockedIllustration.width, challengesUnlockedIllustration.height);

		boxTop = FUI.height * 0.5f + showImageAt * 0.5f;
		boxBottom = FUI.height;
		FUI.drawString(unlockFont, I2.Loc.ScriptLocalization.Get("Challenges/AwardUnlock2"), "unlockchallenges2",
			(boxLeft + boxRight) * 0.5f, (boxTop + boxBottom) * 0.5f, boxRight - boxLeft, boxBottom - boxTop, null, TextAlignmentOptions.Top);

		float buttonX = FUI.width * 0.5f;
		
		// Placed one button height below the measured height of the second text block.
		bool pressed = FUI.drawButton(nextLabel, buttonSubLabel, buttonX, boxTop + FUI.stringHeight("unlockchallenges2") + FUI.getInstance().buttonHeight, 0.5f, 0, buttonColor, true, null, null, null, null, null, false, buttonWidth, false, false);
		if (pressed)
		{
			state = State.MAIN_MENU;
		}
	}
	
	/// <summary>
	/// Points-earned notice laid out like drawUnlockChallenges, with a large "+N" and the point
	/// icon in the middle band. LateUpdate plays the dings while this shows, and Next returns to
	/// the main menu, where any other raised score is picked up.
	/// </summary>
	public void drawChallengePointsEarned()
	{
		string nextLabel = "PauseMenu/Next";
		
		float buttonWidth = FUI.getButtonWidth(nextLabel, null, false, false);
		
		FUI.setProjection(1, 1, 0, 0, false, false);
		
		float boxLeft  = FUI.width * 0.5f - (overlayWidth * 0.5f - textHorizontalInset);
		float boxRight = FUI.width * 0.5f + (overlayWidth * 0.5f - textHorizontalInset);
		float boxTop = 0;
		float boxBottom = 0;
		// The middle band is one line of each font, so the number fits between the two text
		// blocks.
		float showImageAt = awardPointsFont.fontSize + unlockFont.fontSize;
		
		FUI.draw9Slice(backgroundTexture, FUI.width / 2, FUI.height / 2, Color.white, overlayWidth, FUI.height);
		FUI.drawColor(blackOverlay, FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height);
		
		boxTop = 0;
		boxBottom = FUI.height * 0.5f - showImageAt * 0.5f;
		FUI.drawString(unlockFont, I2.Loc.ScriptLocalization.Get("Challenges/AwardPoints1"), "awardpoints1", 
			(boxLeft + boxRight) * 0.5f, (boxTop + boxBottom) * 0.5f, boxRight - boxLeft, boxBottom - boxTop, null, TextAlignmentOptions.Bottom);

		float fontSize = awardPointsFont.fontSize;
		// As elsewhere, the number is shifted left by half a font size and the icon placed after
		// its measured width, so "+N" and the icon read as one centred unit.
		FUI.drawString(awardPointsFont, "+" + challengePointsAwarded, "awardpointsnumber", (boxLeft + boxRight) * 0.5f - fontSize * 0.5f, FUI.height * 0.5f, boxRight - boxLeft, showImageAt, null, TextAlignmentOptions.Midline);
		FUI.drawTexture(browniePointIcon, (boxLeft + boxRight) * 0.5f + FUI.stringWidth("awardpointsnumber") * 0.5f, FUI.height * 0.5f, Color.white, fontSize, fontSize);

		boxTop = FUI.height * 0.5f + showImageAt * 0.5f;
		boxBottom = FUI.height;
		FUI.drawString(unlockFont, I2.Loc.ScriptLocalization.Get("Challenges/AwardPoints2"), "awardpoints2",
			(boxLeft + boxRight) * 0.5f, (boxTop + boxBottom) * 0.5f, boxRight - boxLeft, boxBottom - boxTop, null, TextAlignmentOptions.Top);

		float buttonX = FUI.width * 0.5f;
		
		bool pressed = FUI.drawButton(nextLabel, buttonSubLabel, buttonX, boxTop + FUI.stringHeight("awardpoints2") + FUI.getInstance().buttonHeight, 0.5f, 0, buttonColor, true, null, null, null, null, null, false, buttonWidth, false, false);
		if (pressed)
		{
			state = State.MAIN_MENU;
		}
	}

	/// <summary>
	/// Fades a black cover in over the menu; playOpeningCutscene moves the state on, so this stops
	/// drawing after the threshold frame.
	/// </summary>
	public void drawFade()
	{
		FUI.setProjection(1, 1, 0, 0, false, false);
		FUI.drawColor(new Color(0, 0, 0, fadeToBlackAlpha), 0.5f, 0.5f, FUI.width, FUI.height);
		fadeToBlackAlpha += Time.deltaTime / 3.0f;
		if (fadeToBlackAlpha > 1.5)
		{
			playOpeningCutscene();
		}
	}
	
	/// <summary>
	/// Switches only from the main menu, so a Foon unlock arriving with loaded data never replaces
	/// another screen. It is handled on a later return to MAIN_MENU via the initialisation check
	/// only if that check has not run yet.
	/// </summary>
	public void onPersistentDataLoaded()
	{
		// Check if we have any end-of-campaign unlocks to display
		if(Campaign.instance.showFoonUnlock && state == State.MAIN_MENU)
		{
			state = State.UNLOCK_FOON;
			AkSoundEngine.PostEvent("Play_Foon_Screen", gameObject);
		}
	}
}
