/*
 * Draws one cell of the workbench upgrade grid and drives its animations and clicks. A cell is an
 * ordered list of upgrade tiers, shown as one icon with a nameplate, a progress bar, tier stars
 * and a hover overlay that lists parts. init stores the tier list and the grid cell. Each frame,
 * manualUpdate advances the timers, picks the highest built tier and the highest
 * discovered-but-unbuilt tier, and queues discover, progress and buildable animations when a
 * tier's state has moved past its previouslyDisplayedState. draw uses those picks to choose a
 * DisplayState, hit-test the tile and handle build or locate clicks; drawOverlay and drawBuildHint
 * render later layers from values draw left behind. build crafts a tier, plays the shared build
 * animation and saves, or hands over to the campaign's loading flow.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;


/// <summary>
/// Reads WorkbenchScreenV2.instance and PlayerPersistence.instance freely, so both must exist
/// whenever these methods run. Every animation timer here runs from 1 down to 0.
/// </summary>
public class UpgradeElementV2 : MonoBehaviour
{
	/// <summary>
	/// One colour set for a visual state of the tile; draw picks one per frame for the background,
	/// icon, nameplate, name text, progress bar and build hint.
	/// </summary>
	[Serializable]
	public struct DisplayState
	{
		public Color background;

		/// <summary>
		/// When true, the icon is drawn between FUI.beginColorize and FUI.endColorize using the
		/// highlight and shadow colours below.
		/// </summary>
		public bool colorize;

		public Color iconColourHighlight;

		public Color iconColourShadow;

		/// <summary>
		/// Tint for the icon draw; the discover animation lerps it toward white, and the buildable
		/// animation replaces it outright with a black-to-white lerp.
		/// </summary>
		public Color iconColorMultiply;

		public Color nameplate;

		public Color name;

		public Color progressBar;

		/// <summary>
		/// draw copies this and the two hint colours into the element's own fields, so
		/// drawBuildHint can render them afterwards.
		/// </summary>
		public bool showBuildHint;

		public Color buildHintBackground;

		public Color buildHintForeground;
	}

	/// <summary>
	/// Layout of the hover overlay for one opening direction; FUI y grows downward, so "upper"
	/// boxes stack toward smaller y.
	/// </summary>
	[Serializable]
	public struct OverlayDisplay
	{
		/// <summary>
		/// The description and parts settings are used when a next tier exists; the
		/// finalDescription settings size the single box used when there is none.
		/// </summary>
		public Sprite descriptionBackground;

		/// <summary>
		/// Gap on the tile side of the description box: from the parts box when opening upward,
		/// from the tile origin when opening downward.
		/// </summary>
		public float descriptionVerticalMargin;

		public float descriptionTopPadding;

		public float descriptionBottomPadding;

		/// <summary>
		/// Gap on the tile side of the parts box when opening upward; when opening downward it
		/// separates the parts box from the description box.
		/// </summary>
		public Sprite partsBackground;

		public float partsVerticalMargin;

		public float partsTopPadding;

		public float partsBottomPadding;

		public Sprite finalDescriptionBackground;

		public float finalDescriptionVerticalMargin;

		public float finalDescriptionTopPadding;

		public float finalDescriptionBottomPadding;

		/// <summary>
		/// Added to the final box position only when isUndiscovered() is true, in both directions.
		/// </summary>
		public float undiscoveredVerticalOffset;

		/// <summary>
		/// Shifts both the final box and its text sideways, again only for undiscovered cells.
		/// </summary>
		public float undiscoveredHorizontalOffset;
	}

	[Header("Display")]
	public Vector2 hitbox;

	/// <summary>
	/// Used instead of hitbox for undiscovered cells when the cursor is not a gamepad; x and y
	/// offset the centre, and width and height size it.
	/// </summary>
	public Rect undiscoveredHitbox;

	public Color prerequisiteConnectionColor = Color.black;

	public float prerequisiteConnectionWidth = 5f;

	public Color stubColor;

	public Vector2 stubSize;

	/// <summary>
	/// Gamepad selection frame, drawn with alpha equal to hoverAlpha.
	/// </summary>
	public Texture selection;

	public Texture background;

	public Texture nameplate;

	public Vector2 nameplateOffset;

	public Texture undiscoveredUpgrade;

	public Texture hoverUndiscoveredUpgrade;

	public Texture locateTargetOverylay;

	/// <summary>
	/// Vertical offset added to the icon position and to both ends of the prerequisite line.
	/// </summary>
	public float iconDrop;

	public TMPro.TextMeshPro nameplateFont;

	public Vector2 nameOffset;

	public Texture star;

	/// <summary>
	/// Star i is drawn at this offset plus (i + 1) steps; with two stars and a step of (12, 0),
	/// they sit 12 and 24 units right of the offset.
	/// </summary>
	public Vector2 starLineOffset;

	public Vector2 starLineStep;

	public Texture progressBar;

	public Vector2 progressBarOffset;

	public float progressBarPadding;

	/// <summary>
	/// Seconds for hoverAlpha to rise from 0 to 1; zero or less snaps it to 1.
	/// </summary>
	public float hoverTime;

	public float unhoverTime;

	/// <summary>
	/// Maximum icon lift, eased as 1-(1-hoverAlpha)^2; at hoverAlpha 0.5 the icon rises 0.75 of
	/// this.
	/// </summary>
	public float hoverLift;

	/// <summary>
	/// Undiscovered icon scale at hoverAlpha 0; scale = 1-(1-s)(1-a)^2, so s 0.8 and a 0.5 give
	/// 0.95.
	/// </summary>
	public float unhoverScale;

	/// <summary>
	/// draw chooses one of these states each frame; see the branches in draw for which one applies.
	/// </summary>
	public DisplayState unbuiltDisplay;

	public DisplayState buildableDisplay;

	public DisplayState builtDisplay;

	public DisplayState buildClickDisplay;

	public DisplayState canLocateDisplay;

	public DisplayState locateSelectedDisplay;

	public DisplayState locateClickDisplay;

	public DisplayState canNotLocateDisplay;

	public DisplayState undiscoveredDisplay;

	[Header("Overlay")]
	public OverlayDisplay upperOverlay;

	public OverlayDisplay lowerOverlay;

	/// <summary>
	/// The overlay waits for overlayDelay seconds of hover, then fades in over overlayTime seconds.
	/// </summary>
	public float overlayTime;

	public float overlayDelay;

	/// <summary>
	/// Slide distances for the overlay, scaled by (1 - overlayAlpha)^3: the inner one moves the
	/// origin, the outer one widens the gap between the boxes.
	/// </summary>
	public float overlayAnimInner;

	public float overlayAnimOuter;

	public int partsWidth;

	public int descriptionWidth;

	/// <summary>
	/// With a gamepad prompt, the prompt row is buildButtonSize minus buildButtonSizeTrim tall
	/// instead of the measured text height.
	/// </summary>
	public float buildButtonSize;

	public float buildButtonSizeTrim;

	public float descriptionPadding;

	public TMPro.TextMeshPro overlayDescriptionFont;

	public TMPro.TextMeshPro overlayBuildInputFont;

	/// <summary>
	/// Height of each part row; the parts box content is partCount times this.
	/// </summary>
	public float overlayPartRowHeight;

	public Texture overlayPartBackground;

	public float overlayPartScale;

	public float overlayPartIconLeftPadding;

	/// <summary>
	/// Row tint chosen in drawOverlay: available when any unit is held, buildable when it can be
	/// built from inventory, missing otherwise.
	/// </summary>
	public Color partAvailable;

	public Color partMissing;

	public Color partBuildable;

	public TMPro.TextMeshPro overlayPartFont;

	public float overlayPartTextLeftPadding;

	public float overlayPartTextRightPadding;

	public float overlayPartStatusIconMargin;

	public Texture partAvailableIcon;

	public Texture partMissingIcon;

	public Texture partBuildableIcon;

	public Color finalDescriptionColor;

	public Vector2 buildHintOffset;

	/// <summary>
	/// Each animation curve is evaluated at 1 minus its timer, so curve time runs from 0 to 1 as
	/// the animation plays.
	/// </summary>
	public AnimationCurve discoverAnimScale;

	public AnimationCurve discoverAnimDrop;

	public AnimationCurve discoverAnimBrightness;

	public AnimationCurve discoverAnimBackgroundFlash;

	public AnimationCurve progressAnimCurve;

	public AnimationCurve buildableAnimScale;

	public AnimationCurve buildableAnimDrop;

	public AnimationCurve buildableAnimBrightness;

	public AnimationCurve buildableAnimBackgroundFlash;

	public AnimationCurve buildAnimScale;

	public AnimationCurve buildAnimBackgroundFlash;

	/// <summary>
	/// Gamepad brightness pulse, looped over the time of its last key.
	/// </summary>
	public AnimationCurve selectionBrightnessIdle;

	[Header("Animation")]
	public float discoverAnimPeriod = 2f;

	public float discoverAnimLockout = 0.25f;

	public float progressAnimPeriod = 0.5f;

	public float progressAnimLockout = 0.25f;

	public float buildableAnimPeriod = 0.5f;

	public float buildableAnimLockout = 0.5f;

	public float buildAnimPeriod = 1f;

	public float buildAnimLockout = 1f;

	[Header("Audio")]
	public string hoverUnbuilt;

	public string hoverBuilt;

	public string hoverInteractive;

	public string hoverNonInteractive;

	public string buildClick;

	public string cantBuildClick;

	public string hoverLocate;

	public string locateClick;

	public string discoverAudio;

	public string progressAudio;

	public string buildableAudio;

	public string buildAnimAudio;

	/// <summary>
	/// Tiers in order; the highest index in a phase wins in manualUpdate, and the built tier's
	/// index sets the star count.
	/// </summary>
	protected List<Upgrade> upgrades;

	protected Upgrades upgradesComponent;

	/// <summary>
	/// Hover ramp from 0 to 1, advanced in manualUpdate from underCursor.
	/// </summary>
	protected float hoverAlpha;

	protected float overlayDelayAlpha;

	protected float overlayAlpha;

	/// <summary>
	/// While positive, it holds back every other timer in manualUpdate.
	/// </summary>
	protected float animDelay;

	/// <summary>
	/// Set to exactly 1 when queued; the equality test in manualUpdate then fires its audio on the
	/// first advancing frame only.
	/// </summary>
	protected float discoverCooldown;

	protected float progressCooldown;

	protected float buildableCooldown;

	/// <summary>
	/// Denominator of the progress bar fraction; draw skips the bar when it is zero.
	/// </summary>
	protected int progressAnimTotal = 1;

	protected bool showingBuildAnim;

	protected float buildCooldown;

	/// <summary>
	/// Set by draw from the button state and read by the next manualUpdate.
	/// </summary>
	protected bool underCursor;

	/// <summary>
	/// Tile centre in FUI coordinates, set by setPosition or draw(x, y).
	/// </summary>
	protected float x;

	protected float y;

	/// <summary>
	/// Grid cell, read by animOrderCompareTo.
	/// </summary>
	protected int column;

	protected int row;

	/// <summary>
	/// First tier when it is not a progress upgrade; it keeps a cell drawn and described before
	/// anything is discovered.
	/// </summary>
	public Upgrade baseUpgrade;

	/// <summary>
	/// Highest built tier, recomputed every manualUpdate; currentUpgradeIndex is its list index.
	/// </summary>
	protected Upgrade currentUpgrade;

	protected int currentUpgradeIndex;

	/// <summary>
	/// Highest DISCOVERED_BUT_UNBUILT tier, recomputed every manualUpdate.
	/// </summary>
	protected Upgrade nextUpgrade;

	/// <summary>
	/// The tier whose icon and name draw shows; null shows the undiscovered icon.
	/// </summary>
	protected Upgrade primaryUpgrade;

	/// <summary>
	/// canBuild and canLocate are set by draw and read by its click handling and by drawOverlay, so
	/// the overlay reflects the last draw.
	/// </summary>
	protected bool canBuild;

	protected bool canLocate;

	/// <summary>
	/// Bar animation range in phaseProgress units, lerped by progressAnimCurve as progressCooldown
	/// falls.
	/// </summary>
	protected int progressAnimStart;

	protected int progressAnimEnd;

	public UpgradeElementV2 preqrequisite;

	/// <summary>
	/// Snapshot taken in draw and used by drawBuildHint.
	/// </summary>
	protected bool showBuildHint;

	protected float buildHintLift;

	protected Color buildHintBackground;

	protected Color buildHintForeground;

	/// <summary>
	/// Must run before manualUpdate, isKnown and animOrderCompareTo can see any tiers.
	/// </summary>
	public void init(List<Upgrade> upgrades, int column, int row)
	{
		this.upgrades = upgrades;
		upgradesComponent = PlayerPersistence.instance.GetComponent<Upgrades>();
		this.column = column;
		this.row = row;
		// An empty list, or one starting with a progress upgrade, leaves baseUpgrade null.
		if (upgrades.Count > 0 && !upgrades[0].isProgress)
		{
			baseUpgrade = upgrades[0];
		}
		else
		{
			baseUpgrade = null;
		}
	}

	/// <summary>
	/// Call once per frame: draw reads the tier picks made here, and this method reads underCursor
	/// from the previous draw.
	/// </summary>
	public void manualUpdate()
	{
		WorkbenchScreenV2 workbenchScreen = WorkbenchScreenV2.instance;
		WorkbenchScreenV2.State state = workbenchScreen.getState();
		// Nothing advances while the page is scrolling, outside the WORKBENCH and LOCATE states,
		// or on frames where deltaTime is zero.
		bool timersAdvance = workbenchScreen.pageManager.scroll == 0f && (state == WorkbenchScreenV2.State.WORKBENCH || state == WorkbenchScreenV2.State.LOCATE) && Time.deltaTime > 0f;
		if (timersAdvance)
		{
			// Only one timer advances per frame, in this priority order, so queued animations play
			// one after another; with discoverAnimPeriod 2, the progress animation begins about
			// two seconds after the discover animation starts.
			if (animDelay > 0f)
			{
				animDelay = Mathf.Max(animDelay - Time.deltaTime, 0f);
			}
			else if (showingBuildAnim)
			{
				// The build flash waits until the shared animation clip stops playing.
				if (!workbenchScreen.upgradeAnimAnimation.isPlaying)
				{
					showingBuildAnim = false;
				}
			}
			else if (buildCooldown > 0f)
			{
				// Dividing by the period keeps the timer a 0..1 fraction; with a period of 1 and
				// 0.5 s elapsed, the timer falls from 1 to 0.5.
				buildCooldown = Mathf.Max(buildCooldown - Time.deltaTime / buildAnimPeriod, 0f);
			}
			else if (discoverCooldown > 0f)
			{
				if (discoverCooldown == 1f)
				{
					AkSoundEngine.PostEvent(discoverAudio, workbenchScreen.gameObject);
				}
				discoverCooldown = Mathf.Max(discoverCooldown - Time.deltaTime / discoverAnimPeriod, 0f);
			}
			else if (progressCooldown > 0f)
			{
				if (progressCooldown == 1f)
				{
					AkSoundEngine.PostEvent(progressAudio, workbenchScreen.gameObject);
				}
				progressCooldown = Mathf.Max(progressCooldown - Time.deltaTime / progressAnimPeriod, 0f);
			}
			else if (buildableCooldown > 0f)
			{
				if (buildableCooldown == 1f)
				{
					AkSoundEngine.PostEvent(buildableAudio, workbenchScreen.gameObject);
				}
				buildableCooldown = Mathf.Max(buildableCooldown - Time.deltaTime / buildableAnimPeriod, 0f);
			}
		}
		// Both picks are rebuilt from scratch every frame.
		currentUpgrade = null;
		nextUpgrade = null;
		if (currentUpgrade == null && upgrades != null)
		{
			// Scanning downward, the first match in each phase is the highest tier; phases [BUILT,
			// BUILT, DISCOVERED_BUT_UNBUILT] give nextUpgrade at index 2 and currentUpgrade at
			// index 1.
			for (int index = upgrades.Count - 1; index >= 0; index--)
			{
				Upgrade upgrade = upgrades[index];
				if (nextUpgrade == null && upgrade.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT)
				{
					nextUpgrade = upgrade;
				}
				if (currentUpgrade == null && upgrade.state.phase == Upgrade.State.Phase.BUILT)
				{
					currentUpgrade = upgrade;
					currentUpgradeIndex = index;
				}
			}
		}
		// The next tier has advanced since it was last shown, so animations are queued; animDelay
		// is set only when idle, so a chain in progress keeps running without a fresh delay.
		if (nextUpgrade != null && nextUpgrade.state.isMoreProgressedThan(nextUpgrade.previouslyDisplayedState))
		{
			if (!isAnimating())
			{
				animDelay = workbenchScreen.getAnimLockout();
			}
			// The discover animation plays only when nothing is built yet and the tier has just
			// left UNDISCOVERED.
			if (currentUpgrade == null && nextUpgrade.state.phase > Upgrade.State.Phase.UNDISCOVERED && nextUpgrade.previouslyDisplayedState.phase == Upgrade.State.Phase.UNDISCOVERED)
			{
				discoverCooldown = 1f;
				workbenchScreen.addAnimLockout(discoverAnimLockout);
			}
			// The bar starts from the last shown progress, or 0 if the tier was undiscovered;
			// going from 1/3 to 3/3 animates 1 to 3, and because the end equals the total, the
			// buildable flash is queued too.
			if (nextUpgrade.previouslyDisplayedState.phase <= Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT && nextUpgrade.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT)
			{
				progressAnimStart = ((nextUpgrade.previouslyDisplayedState.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT) ? nextUpgrade.previouslyDisplayedState.phaseProgress : 0);
				progressAnimEnd = nextUpgrade.state.phaseProgress;
				progressAnimTotal = nextUpgrade.state.phaseTotal;
				if (progressAnimStart != progressAnimEnd)
				{
					workbenchScreen.addAnimLockout(progressAnimLockout);
					progressCooldown = 1f;
				}
				else
				{
					progressCooldown = 0f;
				}
				if (progressAnimEnd == progressAnimTotal)
				{
					buildableCooldown = 1f;
					workbenchScreen.addAnimLockout(buildableAnimLockout);
				}
			}
			// Marks the change as shown, so the same change is not queued again next frame.
			nextUpgrade.previouslyDisplayedState = nextUpgrade.state;
		}
		// The state went backwards, so all animations are cleared and the bar snaps to the new
		// values.
		if (nextUpgrade != null && nextUpgrade.previouslyDisplayedState.isMoreProgressedThan(nextUpgrade.state))
		{
			nextUpgrade.previouslyDisplayedState = nextUpgrade.state;
			discoverCooldown = 0f;
			progressCooldown = 0f;
			progressAnimStart = ((nextUpgrade.previouslyDisplayedState.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT) ? nextUpgrade.previouslyDisplayedState.phaseProgress : 0);
			progressAnimEnd = nextUpgrade.state.phaseProgress;
			progressAnimTotal = nextUpgrade.state.phaseTotal;
			buildableCooldown = 0f;
			buildCooldown = 0f;
		}
		// When idle, the bar follows the live state, so changes that do not count as more
		// progressed still show.
		if (nextUpgrade != null && !isAnimating())
		{
			progressAnimStart = ((nextUpgrade.previouslyDisplayedState.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT) ? nextUpgrade.previouslyDisplayedState.phaseProgress : 0);
			progressAnimEnd = nextUpgrade.state.phaseProgress;
			progressAnimTotal = nextUpgrade.state.phaseTotal;
		}
		if (timersAdvance)
		{
			// The overlay starts fading in only once the delay ramp reaches 1; with overlayDelay
			// 0.5, that takes half a second of hover.
			if (underCursor)
			{
				if (hoverTime > 0f)
				{
					hoverAlpha = Mathf.Min(hoverAlpha + Time.deltaTime / hoverTime, 1f);
				}
				else
				{
					hoverAlpha = 1f;
				}
				if (overlayDelay > 0f)
				{
					overlayDelayAlpha = Mathf.Min(overlayDelayAlpha + Time.deltaTime / overlayDelay, 1f);
				}
				else
				{
					overlayDelayAlpha = 1f;
				}
				if (overlayDelayAlpha >= 1f)
				{
					if (overlayTime > 0f)
					{
						overlayAlpha = Mathf.Min(overlayAlpha + Time.deltaTime / overlayTime, 1f);
					}
					else
					{
						overlayAlpha = 1f;
					}
				}
			}
			else
			{
				// Leaving the tile hides the overlay at once while hoverAlpha eases out.
				if (unhoverTime > 0f)
				{
					hoverAlpha = Mathf.Max(hoverAlpha - Time.deltaTime / unhoverTime, 0f);
				}
				else
				{
					hoverAlpha = 0f;
				}
				overlayAlpha = 0f;
				overlayDelayAlpha = 0f;
			}
		}
		// Slides the shared build animation from the tile toward a point clamped inside the
		// screen's animation area, so the animation stays within those bounds.
		if (showingBuildAnim)
		{
			float targetX = Mathf.Clamp(x, workbenchScreen.upgradeAnimArea.left + workbenchScreen.upgradeAnimSize.x * 0.5f, FUI.REFERENCE_WIDTH - workbenchScreen.upgradeAnimArea.right - workbenchScreen.upgradeAnimSize.x * 0.5f);
			float targetY = Mathf.Clamp(y, workbenchScreen.upgradeAnimArea.top + workbenchScreen.upgradeAnimSize.y * 0.5f, FUI.REFERENCE_HEIGHT - workbenchScreen.upgradeAnimArea.bottom - workbenchScreen.upgradeAnimSize.y * 0.5f);
			float t = workbenchScreen.upgradeAnimPosCurve.Evaluate((Time.time - workbenchScreen.upgradeAnimStartTime) / workbenchScreen.upgradeAnimAnimation.clip.length);
			float animX = Mathf.Lerp(x, targetX, t);
			float animY = Mathf.Lerp(y, targetY, t);
			Vector2 localPosition = workbenchScreen.upgradeAnimRectTransform.localPosition;
			// FUI y grows downward while local y grows up, hence the sign flip.
			localPosition.x = animX - 960f;
			localPosition.y = 540f - animY;
			workbenchScreen.upgradeAnimRectTransform.localPosition = localPosition;
		}
	}

	public void setPosition(float x, float y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Draws a bar centred midway between the two tiles, as long as their distance; the angle is 0
	/// for the same row, -π/2 for the same column and -π/4 for any other case.
	/// </summary>
	public void drawPrerequisiteConnection()
	{
		if (preqrequisite != null)
		{
			FUI.drawColor(prerequisiteConnectionColor, 0.5f * (x + preqrequisite.x), 0.5f * (y + iconDrop + preqrequisite.y + iconDrop), Mathf.Sqrt(Mathf.Pow(x - preqrequisite.x, 2f) + Mathf.Pow(y - preqrequisite.y, 2f)), prerequisiteConnectionWidth, (y == preqrequisite.y) ? 0f : ((x == preqrequisite.x) ? (-(float)Math.PI / 2f) : (-(float)Math.PI / 4f)));
		}
	}

	public void draw()
	{
		draw(x, y);
	}

	/// <summary>
	/// Stores the position, then draws nothing for empty cells or while a queued discover animation
	/// is still at exactly 1, that is, not yet started.
	/// </summary>
	public void draw(float x, float y)
	{
		this.x = x;
		this.y = y;
		if (currentUpgrade != null || nextUpgrade != null || baseUpgrade != null)
		{
			if (discoverCooldown < 1f)
			{
				primaryUpgrade = null;
				// Defaults before the branches below: the built look and the can't-build click
				// sound.
				DisplayState displayState = builtDisplay;
				string hoverSound = hoverInteractive;
				string pressSound = cantBuildClick;
				canBuild = false;
				canLocate = false;
				WorkbenchScreenV2.State state = WorkbenchScreenV2.instance.getState();
				if (nextUpgrade != null)
				{
					// Outside LOCATE, the tile becomes buildable once progress reaches the total
					// and the progress bar animation has finished.
					if (state != WorkbenchScreenV2.State.LOCATE)
					{
						if (currentUpgrade == null)
						{
							primaryUpgrade = nextUpgrade;
							if (nextUpgrade.state.phaseProgress >= nextUpgrade.state.phaseTotal && progressCooldown == 0f)
							{
								displayState = buildableDisplay;
								canBuild = true;
							}
							else
							{
								displayState = unbuiltDisplay;
							}
						}
						else
						{
							// With a built tier, the built tier stays on the icon while the next
							// tier is offered for building.
							primaryUpgrade = currentUpgrade;
							if (nextUpgrade.state.phaseProgress >= nextUpgrade.state.phaseTotal && progressCooldown == 0f)
							{
								displayState = buildableDisplay;
								canBuild = true;
							}
							else
							{
								displayState = builtDisplay;
							}
						}
					}
					else
					{
						// Only non-progress tiers with unfinished parts progress can be located.
						canLocate = !nextUpgrade.isProgress && nextUpgrade.state.phaseProgress < nextUpgrade.state.phaseTotal;
						primaryUpgrade = ((currentUpgrade != null) ? currentUpgrade : nextUpgrade);
					}
					hoverSound = hoverInteractive;
				}
				else if (currentUpgrade != null)
				{
					primaryUpgrade = currentUpgrade;
					if (state != WorkbenchScreenV2.State.LOCATE)
					{
						displayState = builtDisplay;
					}
					// Only built tiers remain, so hovering gives the non-interactive sound.
					hoverSound = hoverNonInteractive;
				}
				else
				{
					// Only baseUpgrade is present, so the undiscovered look is used.
					primaryUpgrade = null;
					displayState = undiscoveredDisplay;
					hoverSound = hoverNonInteractive;
				}
				// LOCATE mode overrides any display state chosen above.
				if (state == WorkbenchScreenV2.State.LOCATE)
				{
					if (canLocate)
					{
						displayState = canLocateDisplay;
						hoverSound = hoverLocate;
						pressSound = locateClick;
					}
					else if (isUndiscovered())
					{
						displayState = undiscoveredDisplay;
					}
					else
					{
						displayState = canNotLocateDisplay;
					}
				}
				else if (canBuild && !nextUpgrade.isProgress)
				{
					pressSound = buildClick;
				}
				FUI.ButtonState buttonState = FUI.ButtonState.IDLE;
				// In LOCATE mode on unlocatable tiles, or during screen animations, hit-testing is
				// skipped; the state stays IDLE, which also clears underCursor.
				if ((state != WorkbenchScreenV2.State.LOCATE || canLocate) && !WorkbenchScreenV2.instance.isAnimating())
				{
					// Undiscovered cells use the offset hitbox only with a mouse-style cursor; a
					// gamepad always uses hitbox.
					if (isUndiscovered() && FUI.getCursorInputType() != FUI.CursorInputType.GAMEPAD)
					{
						buttonState = FUI.getButtonState(x - undiscoveredHitbox.width * 0.5f + undiscoveredHitbox.x, x + undiscoveredHitbox.width * 0.5f + undiscoveredHitbox.x, y - undiscoveredHitbox.height * 0.5f + undiscoveredHitbox.y, y + undiscoveredHitbox.height * 0.5f + undiscoveredHitbox.y, hoverSound, string.Empty, pressSound);
					}
					else
					{
						buttonState = FUI.getButtonState(x - hitbox.x * 0.5f, x + hitbox.x * 0.5f, y - hitbox.y * 0.5f, y + hitbox.y * 0.5f, hoverSound, string.Empty, pressSound);
					}
				}
				underCursor = (buttonState & FUI.ButtonState.HOVER) != 0;
				if ((buttonState & FUI.ButtonState.RELEASED) != 0)
				{
					if (canBuild)
					{
						// Progress upgrades always go through the screen's confirmation.
						if (nextUpgrade.isProgress)
						{
							WorkbenchScreenV2.instance.confirmUpgradeBuild(this, nextUpgrade);
						}
						else
						{
							// If any part is a buildable progress part with exactly one unit held,
							// confirmation is asked for the first such part; otherwise the tier is
							// built at once.
							List<PartItem> partsToConfirm = new List<PartItem>();
							FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
							foreach (PartItem part in nextUpgrade.parts)
							{
								if (upgradesComponent.isBuildableProgressPart(part) && inventory.getUnitCount(part) == 1)
								{
									partsToConfirm.Add(part);
								}
							}
							if (partsToConfirm.Count > 0)
							{
								WorkbenchScreenV2.instance.confirmUseOfUpgradePart(this, nextUpgrade, partsToConfirm[0]);
							}
							else
							{
								build(nextUpgrade);
							}
						}
					}
					// Only a change of locate target saves and notifies; clicking the current
					// target again does nothing.
					if (canLocate && upgradesComponent.locateTarget != nextUpgrade)
					{
						upgradesComponent.locateTarget = nextUpgrade;
						Campaign.instance.Save();
						CampaignDialog.instance.onLocate(nextUpgrade);
						WorkbenchScreenV2.instance.newLocateTarget = true;
					}
				}
				if (hoverAlpha > 0f && FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD && !isUndiscovered())
				{
					Color selectionColor = Color.white;
					selectionColor.a = hoverAlpha;
					FUI.drawTexture(selection, x, y, selectionColor);
				}
				// The flashes stack in this order; the buildable flash is skipped at exactly 1,
				// before its timer has begun.
				Color backgroundColor = displayState.background;
				if (discoverCooldown > 0f)
				{
					backgroundColor = Color.Lerp(backgroundColor, Color.white, discoverAnimBackgroundFlash.Evaluate(1f - discoverCooldown));
				}
				if (buildableCooldown > 0f && buildableCooldown < 1f)
				{
					backgroundColor = Color.Lerp(backgroundColor, Color.white, buildableAnimBackgroundFlash.Evaluate(1f - buildableCooldown));
				}
				if (buildCooldown > 0f && !showingBuildAnim)
				{
					backgroundColor = Color.Lerp(backgroundColor, Color.white, buildAnimBackgroundFlash.Evaluate(1f - buildCooldown));
				}
				if (hoverAlpha > 0f && FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD)
				{
					// Time modulo the last key time loops the curve; with the last key at 2 s,
					// Time.time 5.3 evaluates it at 1.3.
					float brightness = hoverAlpha * selectionBrightnessIdle.Evaluate(Time.time % selectionBrightnessIdle.keys[selectionBrightnessIdle.length - 1].time);
					backgroundColor.r = Mathf.Clamp01(backgroundColor.r + brightness);
					backgroundColor.g = Mathf.Clamp01(backgroundColor.g + brightness);
					backgroundColor.b = Mathf.Clamp01(backgroundColor.b + brightness);
				}
				FUI.drawTexture(background, x, y, backgroundColor);
				float iconLift = 0f;
				// An icon is drawn when the primary tier has a texture, or for a baseUpgrade cell
				// outside LOCATE.
				if ((primaryUpgrade != null && primaryUpgrade.workbenchTexture != null) || (baseUpgrade != null && state != WorkbenchScreenV2.State.LOCATE))
				{
					if (displayState.colorize)
					{
						FUI.beginColorize(displayState.iconColourHighlight, displayState.iconColourShadow);
					}
					float iconScale = 1f;
					Color iconColor = displayState.iconColorMultiply;
					float angle = 0f;
					if (primaryUpgrade != null)
					{
						// Lift eases as 1-(1-a)^2, so the icon rises quickly early in the hover.
						iconLift = hoverLift * (1f - (1f - hoverAlpha) * (1f - hoverAlpha));
						if (discoverCooldown > 0f)
						{
							iconLift += discoverAnimDrop.Evaluate(1f - discoverCooldown);
							iconScale = discoverAnimScale.Evaluate(1f - discoverCooldown);
							iconColor = Color.Lerp(iconColor, Color.white, discoverAnimBrightness.Evaluate(1f - discoverCooldown));
						}
						// The buildable animation waits for the progress animation to finish and
						// overrides the tint from black, so the icon starts dark.
						if (buildableCooldown > 0f && progressCooldown == 0f)
						{
							iconLift += buildableAnimDrop.Evaluate(1f - buildableCooldown);
							iconScale = buildableAnimScale.Evaluate(1f - buildableCooldown);
							iconColor = Color.Lerp(Color.black, Color.white, buildableAnimBrightness.Evaluate(1f - buildableCooldown));
						}
						// The build pop changes the scale only after the shared animation has
						// stopped.
						if (buildCooldown > 0f && !showingBuildAnim)
						{
							iconScale = buildAnimScale.Evaluate(1f - buildCooldown);
						}
						FUI.drawTexture(primaryUpgrade.workbenchTexture, x, y + iconDrop - iconLift, iconColor, primaryUpgrade.workbenchTexture.width * iconScale, primaryUpgrade.workbenchTexture.height * iconScale, angle);
					}
					else
					{
						// Both undiscovered textures are sized from undiscoveredUpgrade; the hover
						// texture is swapped in from half hover onward.
						iconScale = 1f - (1f - unhoverScale) * (1f - hoverAlpha) * (1f - hoverAlpha);
						if (hoverAlpha >= 0.5f)
						{
							FUI.drawTexture(hoverUndiscoveredUpgrade, x, y + iconDrop - iconLift, iconColor, undiscoveredUpgrade.width * iconScale, undiscoveredUpgrade.height * iconScale, angle);
						}
						else
						{
							FUI.drawTexture(undiscoveredUpgrade, x, y + iconDrop - iconLift, iconColor, undiscoveredUpgrade.width * iconScale, undiscoveredUpgrade.height * iconScale, angle);
						}
					}
					if (displayState.colorize)
					{
						FUI.endColorize();
					}
				}
				if (primaryUpgrade != null)
				{
					FUI.drawTexture(nameplate, x + nameplateOffset.x, y + nameplateOffset.y, displayState.nameplate);
					// The name is fitted to the nameplate size minus 16 by 8 units.
					FUI.drawString(nameplateFont, primaryUpgrade.name, "Workbench-" + primaryUpgrade.internalName, x - 8f + nameOffset.x + nameplate.width * 0.5f, y - 4f + nameOffset.y + nameplate.height * 0.5f, nameplate.width - 16, nameplate.height - 8, displayState.name);
					float starX = x + starLineOffset.x;
					float starY = y + nameplateOffset.y - nameplate.height * 0.5f + starLineOffset.y;
					// The bar shows only for a next tier; with start 1, end 3, total 3 and a curve
					// value of 0.5, amount is 2/3, and the stars move up to sit on the bar.
					if (nextUpgrade != null && progressAnimTotal != 0)
					{
						float amount = Mathf.Lerp(progressAnimStart, progressAnimEnd, progressAnimCurve.Evaluate(1f - progressCooldown)) / progressAnimTotal;
						FUI.drawProgressBar(progressBar, x + progressBarOffset.x, y + progressBarOffset.y, displayState.progressBar, progressBarPadding, amount);
						starY = y + progressBarOffset.y - progressBar.height * 0.5f + starLineOffset.y;
					}
					// One star per tier below the built tier's index; a built tier at index 2
					// shows two stars.
					for (int i = 0; i < currentUpgradeIndex; i++)
					{
						FUI.drawTexture(star, starX + (i + 1) * starLineStep.x, starY + (i + 1) * starLineStep.y);
					}
					if (upgradesComponent.locateTarget == nextUpgrade && nextUpgrade != null)
					{
						FUI.drawTexture(locateTargetOverylay, x, y);
					}
					// Saves the lift and hint colours so drawBuildHint, called separately, matches
					// this frame.
					if (displayState.showBuildHint)
					{
						showBuildHint = true;
						buildHintLift = iconLift;
						buildHintBackground = displayState.buildHintBackground;
						buildHintForeground = displayState.buildHintForeground;
					}
					else
					{
						showBuildHint = false;
					}
				}
			}
		}
	}

	public void hideOverlays()
	{
		showBuildHint = false;
		overlayAlpha = 0f;
	}

	/// <summary>
	/// Uses the lift and colours saved by the last draw.
	/// </summary>
	public void drawBuildHint()
	{
		if (showBuildHint)
		{
			WorkbenchScreenV2.instance.drawBuildHint(x + buildHintOffset.x, y - buildHintLift + buildHintOffset.y, buildHintForeground, buildHintBackground);
		}
	}

	/// <summary>
	/// Also true for a cell showing only baseUpgrade.
	/// </summary>
	public bool isUndiscovered()
	{
		return currentUpgrade == null && nextUpgrade == null;
	}

	/// <summary>
	/// Builds the text pieces, measures their heights, then stacks boxes outward from the tile in
	/// the opening direction.
	/// </summary>
	public void drawOverlay(float lowerUpgradeOverlayZone)
	{
		bool usingGamepad = FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD;
		WorkbenchScreenV2 workbenchScreen = WorkbenchScreenV2.instance;
		WorkbenchScreenV2.State state = workbenchScreen.getState();
		// Nothing is drawn while faded out or for a cell with no tiers to show.
		if (overlayAlpha <= 0f || (currentUpgrade == null && nextUpgrade == null && baseUpgrade == null))
		{
			return;
		}
		string description = string.Empty;
		string actionPrompt = string.Empty;
		string separator = string.Empty;
		string nextDescription = string.Empty;
		if (currentUpgrade == null)
		{
			if (nextUpgrade != null)
			{
				description += nextUpgrade.description;
				if (state != WorkbenchScreenV2.State.LOCATE && canBuild)
				{
					actionPrompt = "<b>" + (usingGamepad ? ScriptLocalization.Get("Workbench/Build") : ScriptLocalization.Get("Workbench/ClickToBuild")) + "</b>";
				}
				else if (state == WorkbenchScreenV2.State.LOCATE && canLocate)
				{
					actionPrompt = "<b>" + (usingGamepad ? ScriptLocalization.Get("Workbench/Locate") : ScriptLocalization.Get("Workbench/ClickToLocate")) + "</b>";
				}
			}
			else
			{
				// Undiscovered base: a bold name followed by the description.
				description = description + "<b>" + baseUpgrade.name + "</b>\n" + baseUpgrade.description;
			}
		}
		else
		{
			description += currentUpgrade.descriptionAtLevel;
			// A "~" line separates the current tier's text from the next tier's text.
			separator = "~";
			if (nextUpgrade != null)
			{
				if (state != WorkbenchScreenV2.State.LOCATE)
				{
					actionPrompt = "<b>" + (usingGamepad ? ScriptLocalization.Get(canBuild ? "Workbench/Upgrade" : "Workbench/NextUpgrade") : ScriptLocalization.Get(canBuild ? "Workbench/ClickToUpgrade" : "Workbench/NextUpgrade")) + "</b>";
				}
				else
				{
					actionPrompt = "<b>" + (usingGamepad ? ScriptLocalization.Get("Workbench/Locate") : ScriptLocalization.Get("Workbench/ClickToLocate")) + "</b>";
				}
				nextDescription = nextDescription + nextUpgrade.name + "\n" + nextUpgrade.description;
			}
		}
		// The tier whose internalName forms the string ids below.
		Upgrade upgrade = ((currentUpgrade == null) ? ((nextUpgrade != null) ? nextUpgrade : baseUpgrade) : currentUpgrade);
		float descriptionHeight = FUI.stringSize(overlayDescriptionFont, description, "workbench-overlay-description-" + upgrade.internalName, descriptionWidth - descriptionPadding * 2f).y;
		float promptHeight = 0f;
		if (actionPrompt != string.Empty)
		{
			// A gamepad prompt row uses the button size rather than the measured text height.
			if (usingGamepad && ((canBuild && state != WorkbenchScreenV2.State.LOCATE) || (canLocate && state == WorkbenchScreenV2.State.LOCATE)))
			{
				promptHeight += buildButtonSize - buildButtonSizeTrim;
			}
			else
			{
				promptHeight += FUI.stringSize(overlayDescriptionFont, actionPrompt, "workbench-overlay-buildinput-" + upgrade.internalName, descriptionWidth - descriptionPadding * 2f).y;
			}
		}
		float separatorHeight = 0f;
		if (separator != string.Empty)
		{
			separatorHeight += FUI.stringSize(overlayDescriptionFont, separator, "workbench-overlay-separator-" + upgrade.internalName, descriptionWidth - descriptionPadding * 2f).y;
		}
		float nextDescriptionHeight = 0f;
		if (nextDescription != string.Empty)
		{
			nextDescriptionHeight += FUI.stringSize(overlayDescriptionFont, nextDescription, "workbench-overlay-next-description-" + upgrade.internalName, descriptionWidth - descriptionPadding * 2f).y;
		}
		float totalTextHeight = descriptionHeight + promptHeight + separatorHeight + nextDescriptionHeight;
		int partCount = ((nextUpgrade != null) ? nextUpgrade.parts.Count : 0);
		float partsHeight = partCount * overlayPartRowHeight;
		// The overlay opens upward when the tile's y is greater than the zone value passed in.
		bool opensUpward = this.y > lowerUpgradeOverlayZone;
		OverlayDisplay overlayDisplay = (opensUpward ? upperOverlay : lowerOverlay);
		// Cubic ease: overlayAlpha 0.5 gives a slideFactor of 0.125.
		float slideFactor = (1f - overlayAlpha) * (1f - overlayAlpha) * (1f - overlayAlpha);
		// At overlayAlpha 0, the origin sits overlayAnimInner further out in the opening direction
		// and eases back to y.
		float originY = this.y + slideFactor * overlayAnimInner * (opensUpward ? (-1) : 1);
		if (nextUpgrade != null)
		{
			float promptTop = 0f;
			float promptBottom = 0f;
			float separatorTop = 0f;
			float nextDescriptionTop = 0f;
			float separatorBottom = 0f;
			float nextDescriptionBottom = 0f;
			float partsBoxBottom;
			float partsBoxTop;
			float partsContentTop;
			float descriptionBoxBottom;
			float descriptionBoxTop;
			float descriptionTop;
			float descriptionBottom;
			// In both directions the reading order from top to bottom is description, separator,
			// prompt, next description, and the parts box sits between the tile and the
			// description box.
			if (opensUpward)
			{
				partsBoxBottom = originY - overlayDisplay.partsVerticalMargin;
				float partsContentBottom = partsBoxBottom - overlayDisplay.partsBottomPadding;
				partsContentTop = partsContentBottom - partsHeight;
				partsBoxTop = partsContentTop - overlayDisplay.partsTopPadding;
				descriptionBoxBottom = partsBoxTop - overlayDisplay.descriptionVerticalMargin - slideFactor * overlayAnimOuter;
				if (nextDescription != string.Empty)
				{
					nextDescriptionBottom = descriptionBoxBottom - overlayDisplay.descriptionBottomPadding;
					nextDescriptionTop = nextDescriptionBottom - nextDescriptionHeight;
					promptBottom = nextDescriptionTop;
					promptTop = promptBottom - promptHeight;
					separatorBottom = promptTop;
					separatorTop = separatorBottom - separatorHeight;
					descriptionBottom = separatorTop;
					descriptionTop = descriptionBottom - descriptionHeight;
				}
				else if (actionPrompt != string.Empty)
				{
					promptBottom = descriptionBoxBottom - overlayDisplay.descriptionBottomPadding;
					promptTop = promptBottom - promptHeight;
					descriptionBottom = promptTop;
					descriptionTop = descriptionBottom - descriptionHeight;
				}
				else
				{
					// Here the separator and prompt are empty, so totalTextHeight equals
					// descriptionHeight.
					descriptionBottom = descriptionBoxBottom - overlayDisplay.descriptionBottomPadding;
					descriptionTop = descriptionBottom - totalTextHeight;
				}
				descriptionBoxTop = descriptionTop - overlayDisplay.descriptionTopPadding;
			}
			else
			{
				descriptionBoxTop = originY + overlayDisplay.descriptionVerticalMargin;
				descriptionTop = descriptionBoxTop + overlayDisplay.descriptionTopPadding;
				descriptionBottom = descriptionTop + descriptionHeight;
				if (nextDescription != string.Empty)
				{
					separatorTop = descriptionBottom;
					separatorBottom = separatorTop + separatorHeight;
					promptTop = separatorBottom;
					promptBottom = promptTop + promptHeight;
					nextDescriptionTop = promptBottom;
					nextDescriptionBottom = nextDescriptionTop + nextDescriptionHeight;
					descriptionBoxBottom = nextDescriptionBottom + overlayDisplay.descriptionBottomPadding;
				}
				else if (actionPrompt != string.Empty)
				{
					promptTop = descriptionBottom;
					promptBottom = promptTop + promptHeight;
					descriptionBoxBottom = promptBottom + overlayDisplay.descriptionBottomPadding;
				}
				else
				{
					descriptionBoxBottom = descriptionBottom + overlayDisplay.descriptionBottomPadding;
				}
				partsBoxTop = descriptionBoxBottom + overlayDisplay.partsVerticalMargin + slideFactor * overlayAnimOuter;
				partsContentTop = partsBoxTop + overlayDisplay.partsTopPadding;
				float partsContentBottom = partsContentTop + partsHeight;
				partsBoxBottom = partsContentBottom + overlayDisplay.partsBottomPadding;
			}
			FUI.draw9Slice(overlayDisplay.partsBackground, x, 0.5f * (partsBoxTop + partsBoxBottom), Color.white, partsWidth, partsBoxBottom - partsBoxTop);
			float partIconX = x - partsWidth * 0.5f + overlayPartIconLeftPadding;
			float partTextLeft = x - partsWidth * 0.5f + overlayPartTextLeftPadding;
			float partTextRight = x + partsWidth * 0.5f - overlayPartTextRightPadding;
			float partTextX = 0.5f * (partTextLeft + partTextRight);
			float partTextWidth = partTextRight - partTextLeft;
			// The status icon sits just outside the right edge of the parts box.
			float partStatusIconX = x + partsWidth * 0.5f + overlayPartStatusIconMargin;
			FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
			for (int i = 0; i < partCount; i++)
			{
				PartItem partItem = nextUpgrade.parts[i];
				Texture icon = partItem.logIcon.texture;
				Color color;
				Texture statusIcon = null;
				bool colorize = false;
				// A held part is available; one that can be built from inventory is buildable;
				// otherwise it is missing, and its icon is tinted.
				if (inventory.hasAnyOfPart(partItem))
				{
					color = partAvailable;
					statusIcon = partAvailableIcon;
				}
				else if (partItem.canBuildFrom(inventory))
				{
					color = partBuildable;
					statusIcon = partBuildableIcon;
				}
				else
				{
					color = partMissing;
					statusIcon = partMissingIcon;
					colorize = true;
				}
				// Row centres: with a row height of 40, the first row sits 20 below the content
				// top and the second row 60 below it.
				float rowY = partsContentTop + overlayPartRowHeight * (i + 0.5f);
				FUI.drawTexture(overlayPartBackground, partIconX, rowY, color);
				if (colorize)
				{
					FUI.beginColorize(color, color);
				}
				FUI.drawTexture(icon, partIconX, rowY, Color.white, icon.width * overlayPartScale, icon.height * overlayPartScale);
				if (colorize)
				{
					FUI.endColorize();
				}
				FUI.drawString(overlayPartFont, partItem.singularName, "workbench-overlay-part-" + upgrade.internalName + "-" + partItem.name, partTextX, rowY, partTextWidth, overlayPartRowHeight, color);
				if (statusIcon != null)
				{
					FUI.drawTexture(statusIcon, partStatusIconX, rowY, color);
				}
			}
			FUI.draw9Slice(overlayDisplay.descriptionBackground, x, 0.5f * (descriptionBoxTop + descriptionBoxBottom), Color.white, descriptionWidth, descriptionBoxBottom - descriptionBoxTop);
			FUI.drawString(overlayDescriptionFont, description, "workbench-overlay-description-" + upgrade.internalName, x, 0.5f * (descriptionTop + descriptionBottom), descriptionWidth - descriptionPadding * 2f, descriptionBottom - descriptionTop);
			if (actionPrompt != string.Empty)
			{
				if (usingGamepad && ((canBuild && state != WorkbenchScreenV2.State.LOCATE) || (canLocate && state == WorkbenchScreenV2.State.LOCATE)))
				{
					// The button texture and the text are centred together as one unit on x.
					Texture promptTexture = FUI.getInstance().controllerPromptsPrefab.getPromptTexture("Accept1");
					float promptWidth = buildButtonSize + FUI.stringSize(overlayBuildInputFont, actionPrompt, "workbench-overlay-build-input-controller-" + upgrade.internalName).x;
					FUI.drawTexture(promptTexture, x - promptWidth * 0.5f + buildButtonSize * 0.5f, 0.5f * (promptTop + promptBottom), Color.white, buildButtonSize, buildButtonSize);
					FUI.drawString(overlayBuildInputFont, actionPrompt, "workbench-overlay-build-input-controller-" + upgrade.internalName, x + buildButtonSize * 0.5f, 0.5f * (promptTop + promptBottom), promptWidth - buildButtonSize, promptBottom - promptTop);
				}
				else
				{
					FUI.drawString(overlayDescriptionFont, actionPrompt, "workbench-overlay-build-input-" + upgrade.internalName, x, 0.5f * (promptTop + promptBottom), descriptionWidth - descriptionPadding * 2f, promptBottom - promptTop);
				}
			}
			if (separator != null)
			{
				FUI.drawString(overlayDescriptionFont, separator, "workbench-overlay-separator-" + upgrade.internalName, x, 0.5f * (separatorBottom + separatorTop), descriptionWidth - descriptionPadding * 2f, separatorBottom - separatorTop);
			}
			if (nextDescription != null)
			{
				FUI.drawString(overlayDescriptionFont, nextDescription, "workbench-overlay-next-description-" + upgrade.internalName, x, 0.5f * (nextDescriptionBottom + nextDescriptionTop), descriptionWidth - descriptionPadding * 2f, nextDescriptionBottom - nextDescriptionTop);
			}
		}
		else
		{
			// No next tier, so a single final box holds all the text.
			float finalTextTop;
			float finalBoxTop;
			float finalBoxBottom;
			float finalTextBottom;
			if (opensUpward)
			{
				finalBoxBottom = originY - overlayDisplay.finalDescriptionVerticalMargin + (isUndiscovered() ? overlayDisplay.undiscoveredVerticalOffset : 0f) - slideFactor * overlayAnimOuter;
				finalTextBottom = finalBoxBottom - overlayDisplay.finalDescriptionBottomPadding;
				finalTextTop = finalTextBottom - totalTextHeight;
				finalBoxTop = finalTextTop - overlayDisplay.finalDescriptionTopPadding;
			}
			else
			{
				finalBoxTop = originY + overlayDisplay.finalDescriptionVerticalMargin + (isUndiscovered() ? overlayDisplay.undiscoveredVerticalOffset : 0f);
				finalTextTop = finalBoxTop + overlayDisplay.finalDescriptionTopPadding;
				finalTextBottom = finalTextTop + totalTextHeight;
				finalBoxBottom = finalTextBottom + overlayDisplay.finalDescriptionBottomPadding;
			}
			float finalX = x + (isUndiscovered() ? overlayDisplay.undiscoveredHorizontalOffset : 0f);
			FUI.draw9Slice(overlayDisplay.finalDescriptionBackground, finalX, 0.5f * (finalBoxTop + finalBoxBottom), finalDescriptionColor, descriptionWidth, finalBoxBottom - finalBoxTop);
			FUI.drawString(overlayDescriptionFont, description, "workbench-overlay-description-" + upgrade.internalName, finalX, 0.5f * (finalTextTop + finalTextBottom), descriptionWidth - descriptionPadding * 2f, finalTextBottom - finalTextTop);
		}
	}

	/// <summary>
	/// Crafts the tier, refreshes the screen's parts state, notifies listeners, animates
	/// non-progress tiers, then saves and, for progress tiers, starts loading.
	/// </summary>
	public void build(Upgrade upgrade)
	{
		Campaign campaign = Campaign.instance;
		WorkbenchScreenV2 workbenchScreen = WorkbenchScreenV2.instance;
		PlayerPersistence player = campaign.getPlayer();
		Upgrades playerUpgrades = player.GetComponent<Upgrades>();
		// consumeComponents takes the parts, and craft fails without them. The following steps run
		// either way.
		playerUpgrades.craft(upgrade, player, campaign, consumeComponents: true);
		WorkbenchScreenV2.instance.refreshPartsState();
		if (Analytics.enabled)
		{
			Analytics.postEvent("upgrade_build", new string[1] { "upgrade" }, new string[1] { upgrade.internalName });
		}
		CampaignDialog.instance.onBuildUpgrade(upgrade);
		if (Achievements.instance != null)
		{
			Achievements.instance.onBuildUpgrade(upgrade);
		}
		// The animation is placed on the tile here; manualUpdate then moves it toward the clamped
		// target.
		if (!upgrade.isProgress)
		{
			showingBuildAnim = true;
			workbenchScreen.upgradeAnimStartTime = Time.time;
			workbenchScreen.upgradeAnimAnimation.Play();
			workbenchScreen.addAnimLockout(workbenchScreen.upgradeAnimAnimation.clip.length);
			Vector2 localPosition = workbenchScreen.upgradeAnimRectTransform.localPosition;
			localPosition.x = x - 960f;
			localPosition.y = 540f - y;
			workbenchScreen.upgradeAnimRectTransform.localPosition = localPosition;
			buildCooldown = 1f;
			workbenchScreen.addAnimLockout(buildAnimLockout);
			AkSoundEngine.PostEvent(buildAnimAudio, base.gameObject);
		}
		// Marks the new state as shown, so manualUpdate does not queue discover or progress
		// animations for this build.
		upgrade.previouslyDisplayedState = upgrade.state;
		bool shouldSave = true;
		// A progress tier ends the current map and sets a cutscene flag by level; level 5 also
		// completes the campaign and skips the save below, and other levels keep "none".
		if (upgrade.isProgress)
		{
			campaign.clearMap();
			campaign.respawning = false;
			campaign.pendingProgress = true;
			string cutscene = "none";
			switch (upgrade.getBaseNameAndLevel().level)
			{
				case 1:
					cutscene = "one";
					break;
				case 2:
					cutscene = "two";
					break;
				case 3:
					cutscene = "three";
					break;
				case 4:
					cutscene = "four";
					break;
				case 5:
					cutscene = "end";
					shouldSave = false;
					campaign.complete();
					break;
			}
			CampaignDialog.instance.flags.Add("want_cutscene_" + cutscene);
		}
		if (shouldSave)
		{
			campaign.Save();
		}
		// Loading starts last, after the save.
		if (upgrade.isProgress)
		{
			campaign.loadFlowSequence("Loading");
		}
	}

	public bool isKnown()
	{
		if (upgrades == null || upgrades.Count == 0 || upgrades[0] == null)
		{
			return false;
		}
		// True once the first tier is at least DISCOVERED_BUT_UNBUILT; null or empty lists give
		// false.
		return upgrades[0].state.phase >= Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT;
	}

	public bool isAnimating()
	{
		// True while any timer is nonzero or the shared build animation is still running.
		if (animDelay == 0f && discoverCooldown == 0f && progressCooldown == 0f && buildableCooldown == 0f && !showingBuildAnim)
		{
			return buildCooldown != 0f;
		}
		return true;
	}

	public bool isAnimatingBuildable()
	{
		return buildableCooldown != 0f;
	}

	/// <summary>
	/// Sorts empty cells first, then non-progress before progress cells, then by row and then by
	/// column; (row 1, column 3) comes before (row 2, column 0).
	/// </summary>
	public int animOrderCompareTo(UpgradeElementV2 other)
	{
		int count = upgrades.Count;
		int otherCount = other.upgrades.Count;
		if (count == 0 && otherCount == 0)
		{
			return 0;
		}
		if (count != 0 && otherCount == 0)
		{
			return 1;
		}
		if (count == 0 && otherCount != 0)
		{
			return -1;
		}
		bool isProgress = upgrades[0].isProgress;
		bool otherIsProgress = other.upgrades[0].isProgress;
		if (isProgress && !otherIsProgress)
		{
			return 1;
		}
		if (!isProgress && otherIsProgress)
		{
			return -1;
		}
		if (row < other.row)
		{
			return -1;
		}
		if (other.row < row)
		{
			return 1;
		}
		if (column < other.column)
		{
			return -1;
		}
		if (other.column < column)
		{
			return 1;
		}
		return 0;
	}

	public Upgrade getFirstUpgrade()
	{
		if (upgrades == null || upgrades.Count == 0)
		{
			return null;
		}
		return upgrades[0];
	}

	/// <summary>
	/// Resets hover at once, without easing; underCursor stays false until the next draw hit-tests
	/// the tile again.
	/// </summary>
	public void clearHover()
	{
		hoverAlpha = 0f;
		overlayAlpha = 0f;
		underCursor = false;
	}
}
