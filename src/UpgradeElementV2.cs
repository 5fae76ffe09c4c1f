using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;


public class UpgradeElementV2 : MonoBehaviour
{
	[Serializable]
	public struct DisplayState
	{
		public Color background;

		public bool colorize;

		public Color iconColourHighlight;

		public Color iconColourShadow;

		public Color iconColorMultiply;

		public Color nameplate;

		public Color name;

		public Color progressBar;

		public bool showBuildHint;

		public Color buildHintBackground;

		public Color buildHintForeground;
	}

	[Serializable]
	public struct OverlayDisplay
	{
		public Sprite descriptionBackground;

		public float descriptionVerticalMargin;

		public float descriptionTopPadding;

		public float descriptionBottomPadding;

		public Sprite partsBackground;

		public float partsVerticalMargin;

		public float partsTopPadding;

		public float partsBottomPadding;

		public Sprite finalDescriptionBackground;

		public float finalDescriptionVerticalMargin;

		public float finalDescriptionTopPadding;

		public float finalDescriptionBottomPadding;

		public float undiscoveredVerticalOffset;

		public float undiscoveredHorizontalOffset;
	}

	[Header("Display")]
	public Vector2 hitbox;

	public Rect undiscoveredHitbox;

	public Color prerequisiteConnectionColor = Color.black;

	public float prerequisiteConnectionWidth = 5f;

	public Color stubColor;

	public Vector2 stubSize;

	public Texture selection;

	public Texture background;

	public Texture nameplate;

	public Vector2 nameplateOffset;

	public Texture undiscoveredUpgrade;

	public Texture hoverUndiscoveredUpgrade;

	public Texture locateTargetOverylay;

	public float iconDrop;

	public TMPro.TextMeshPro nameplateFont;

	public Vector2 nameOffset;

	public Texture star;

	public Vector2 starLineOffset;

	public Vector2 starLineStep;

	public Texture progressBar;

	public Vector2 progressBarOffset;

	public float progressBarPadding;

	public float hoverTime;

	public float unhoverTime;

	public float hoverLift;

	public float unhoverScale;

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

	public float overlayTime;

	public float overlayDelay;

	public float overlayAnimInner;

	public float overlayAnimOuter;

	public int partsWidth;

	public int descriptionWidth;

	public float buildButtonSize;

	public float buildButtonSizeTrim;

	public float descriptionPadding;

	public TMPro.TextMeshPro overlayDescriptionFont;

	public TMPro.TextMeshPro overlayBuildInputFont;

	public float overlayPartRowHeight;

	public Texture overlayPartBackground;

	public float overlayPartScale;

	public float overlayPartIconLeftPadding;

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

	protected List<Upgrade> upgrades;

	protected Upgrades upgradesComponent;

	protected float hoverAlpha;

	protected float overlayDelayAlpha;

	protected float overlayAlpha;

	protected float animDelay;

	protected float discoverCooldown;

	protected float progressCooldown;

	protected float buildableCooldown;

	protected int progressAnimTotal = 1;

	protected bool showingBuildAnim;

	protected float buildCooldown;

	protected bool underCursor;

	protected float x;

	protected float y;

	protected int column;

	protected int row;

	public Upgrade baseUpgrade;

	protected Upgrade currentUpgrade;

	protected int currentUpgradeIndex;

	protected Upgrade nextUpgrade;

	protected Upgrade primaryUpgrade;

	protected bool canBuild;

	protected bool canLocate;

	protected int progressAnimStart;

	protected int progressAnimEnd;

	public UpgradeElementV2 preqrequisite;

	protected bool showBuildHint;

	protected float buildHintLift;

	protected Color buildHintBackground;

	protected Color buildHintForeground;

	public void init(List<Upgrade> upgrades, int column, int row)
	{
		this.upgrades = upgrades;
		upgradesComponent = PlayerPersistence.instance.GetComponent<Upgrades>();
		this.column = column;
		this.row = row;
		if (upgrades.Count > 0 && !upgrades[0].isProgress)
		{
			baseUpgrade = upgrades[0];
		}
		else
		{
			baseUpgrade = null;
		}
	}

	public void manualUpdate()
	{
		WorkbenchScreenV2 instance = WorkbenchScreenV2.instance;
		WorkbenchScreenV2.State state = instance.getState();
		// Tile animations only advance while the page is not scrolling, the screen is idle or
		// locating, and time is running; with time paused, every timer and hover fade stays
		// frozen.
		bool flag = instance.pageManager.scroll == 0f && (state == WorkbenchScreenV2.State.WORKBENCH || state == WorkbenchScreenV2.State.LOCATE) && Time.deltaTime > 0f;
		if (flag)
		{
			// Only one animation stage advances per frame, in this priority: the shared start
			// delay, the big build animation, the build flash, then discover, progress and
			// buildable. Each later stage waits until the earlier ones have reached zero.
			if (animDelay > 0f)
			{
				animDelay = Mathf.Max(animDelay - Time.deltaTime, 0f);
			}
			else if (showingBuildAnim)
			{
				if (!instance.upgradeAnimAnimation.isPlaying)
				{
					showingBuildAnim = false;
				}
			}
			else if (buildCooldown > 0f)
			{
				// Cooldowns run from 1 down to 0 as a normalised phase, so dividing by the period
				// makes a stage last that many seconds. With buildAnimPeriod 1 and deltaTime
				// 0.016, one frame removes 0.016.
				buildCooldown = Mathf.Max(buildCooldown - Time.deltaTime / buildAnimPeriod, 0f);
			}
			else if (discoverCooldown > 0f)
			{
				// The sound posts only on the first frame of the stage, while the value is still
				// exactly 1. Any code that sets a cooldown to a value other than 1 starts that
				// stage without its sound.
				if (discoverCooldown == 1f)
				{
					AkSoundEngine.PostEvent(discoverAudio, instance.gameObject);
				}
				discoverCooldown = Mathf.Max(discoverCooldown - Time.deltaTime / discoverAnimPeriod, 0f);
			}
			else if (progressCooldown > 0f)
			{
				if (progressCooldown == 1f)
				{
					AkSoundEngine.PostEvent(progressAudio, instance.gameObject);
				}
				progressCooldown = Mathf.Max(progressCooldown - Time.deltaTime / progressAnimPeriod, 0f);
			}
			else if (buildableCooldown > 0f)
			{
				if (buildableCooldown == 1f)
				{
					AkSoundEngine.PostEvent(buildableAudio, instance.gameObject);
				}
				buildableCooldown = Mathf.Max(buildableCooldown - Time.deltaTime / buildableAnimPeriod, 0f);
			}
		}
		// Both references are rebuilt from scratch every frame. Scanning from the end gives the
		// highest-index built upgrade and the highest-index discovered but unbuilt one.
		currentUpgrade = null;
		nextUpgrade = null;
		if (currentUpgrade == null && upgrades != null)
		{
			for (int num = upgrades.Count - 1; num >= 0; num--)
			{
				Upgrade upgrade = upgrades[num];
				if (nextUpgrade == null && upgrade.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT)
				{
					nextUpgrade = upgrade;
				}
				if (currentUpgrade == null && upgrade.state.phase == Upgrade.State.Phase.BUILT)
				{
					currentUpgrade = upgrade;
					// currentUpgradeIndex keeps its old value when nothing is built. It is read
					// only when drawing stars for a primaryUpgrade.
					currentUpgradeIndex = num;
				}
			}
		}
		// The state moved forward since it was last shown, so the change is queued as animations.
		// previouslyDisplayedState is then caught up, so each change plays only once.
		if (nextUpgrade != null && nextUpgrade.state.isMoreProgressedThan(nextUpgrade.previouslyDisplayedState))
		{
			// The screen-wide lockout is read into animDelay only if this tile is idle. A tile
			// already animating keeps its current schedule.
			if (!isAnimating())
			{
				animDelay = instance.getAnimLockout();
			}
			// The discover flash plays only for the first reveal of a chain, when nothing in it is
			// built yet.
			if (currentUpgrade == null && nextUpgrade.state.phase > Upgrade.State.Phase.UNDISCOVERED && nextUpgrade.previouslyDisplayedState.phase == Upgrade.State.Phase.UNDISCOVERED)
			{
				discoverCooldown = 1f;
				instance.addAnimLockout(discoverAnimLockout);
			}
			if (nextUpgrade.previouslyDisplayedState.phase <= Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT && nextUpgrade.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT)
			{
				// The bar animates from the last shown progress, or from 0 if the upgrade was
				// undiscovered until now. Example: shown 1 of 4, now 3 of 4, so the bar goes from
				// 0.25 to 0.75.
				progressAnimStart = ((nextUpgrade.previouslyDisplayedState.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT) ? nextUpgrade.previouslyDisplayedState.phaseProgress : 0);
				progressAnimEnd = nextUpgrade.state.phaseProgress;
				progressAnimTotal = nextUpgrade.state.phaseTotal;
				if (progressAnimStart != progressAnimEnd)
				{
					instance.addAnimLockout(progressAnimLockout);
					progressCooldown = 1f;
				}
				else
				{
					progressCooldown = 0f;
				}
				// Reaching the total also queues the buildable stage. It plays after the progress
				// stage because of the priority order in the timers above.
				if (progressAnimEnd == progressAnimTotal)
				{
					buildableCooldown = 1f;
					instance.addAnimLockout(buildableAnimLockout);
				}
			}
			nextUpgrade.previouslyDisplayedState = nextUpgrade.state;
		}
		// State went backwards, for example after a reload, so it is shown at once. The pending
		// animations are cancelled so they do not replay stale changes.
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
		// While idle, the bar range is kept in line with the current state, so progress changes
		// that do not count as "more progressed" still show.
		if (nextUpgrade != null && !isAnimating())
		{
			progressAnimStart = ((nextUpgrade.previouslyDisplayedState.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT) ? nextUpgrade.previouslyDisplayedState.phaseProgress : 0);
			progressAnimEnd = nextUpgrade.state.phaseProgress;
			progressAnimTotal = nextUpgrade.state.phaseTotal;
		}
		if (flag)
		{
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
				// The overlay stays hidden until the cursor has rested on the tile for
				// overlayDelay seconds, then fades in over overlayTime. Leaving the tile resets
				// both at once, but the hover lift eases out.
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
		if (showingBuildAnim)
		{
			// The flying build animation is held inside the allowed area, half its size in from
			// each edge, on a 1920x1080 reference canvas. It is then eased from the tile toward
			// that spot along upgradeAnimPosCurve.
			float min = Mathf.Clamp(x, instance.upgradeAnimArea.left + instance.upgradeAnimSize.x * 0.5f, 1920f - instance.upgradeAnimArea.right - instance.upgradeAnimSize.x * 0.5f);
			float min2 = Mathf.Clamp(y, instance.upgradeAnimArea.top + instance.upgradeAnimSize.y * 0.5f, 1080f - instance.upgradeAnimArea.bottom - instance.upgradeAnimSize.y * 0.5f);
			float t = instance.upgradeAnimPosCurve.Evaluate((Time.time - instance.upgradeAnimStartTime) / instance.upgradeAnimAnimation.clip.length);
			float num2 = Mathf.Lerp(x, min, t);
			float num3 = Mathf.Lerp(y, min2, t);
			Vector2 zero = instance.upgradeAnimRectTransform.localPosition;
			// Converts screen coordinates (origin top-left, y down) to local coordinates centred
			// on the canvas (y up). For example, x 960 and y 540 become 0,0.
			zero.x = num2 - 960f;
			zero.y = 540f - num3;
			instance.upgradeAnimRectTransform.localPosition = zero;
		}
	}

	public void setPosition(float x, float y)
	{
		this.x = x;
		this.y = y;
	}

	public void drawPrerequisiteConnection()
	{
		if (preqrequisite != null)
		{
			// The line is drawn at the midpoint, with the distance as its length. Only three
			// angles are used: horizontal, vertical, or a fixed 45 degrees for any other layout.
			FUI.drawColor(prerequisiteConnectionColor, 0.5f * (x + preqrequisite.x), 0.5f * (y + iconDrop + preqrequisite.y + iconDrop), Mathf.Sqrt(Mathf.Pow(x - preqrequisite.x, 2f) + Mathf.Pow(y - preqrequisite.y, 2f)), prerequisiteConnectionWidth, (y == preqrequisite.y) ? 0f : ((x == preqrequisite.x) ? (-(float)Math.PI / 2f) : (-(float)Math.PI / 4f)));
		}
	}

	public void draw()
	{
		draw(x, y);
	}

	public void draw(float x, float y)
	{
		this.x = x;
		this.y = y;
		if (currentUpgrade != null || nextUpgrade != null || baseUpgrade != null)
		{
			// The tile stays hidden until the discover stage has started ticking, which also keeps
			// the reveal from showing before its queued delay.
			if (discoverCooldown < 1f)
			{
				primaryUpgrade = null;
				DisplayState displayState = builtDisplay;
				string button = hoverInteractive;
				string button2 = cantBuildClick;
				canBuild = false;
				canLocate = false;
				WorkbenchScreenV2.State state = WorkbenchScreenV2.instance.getState();
				bool flag = WorkbenchScreenV2.instance.isAnimating();
				if (nextUpgrade != null)
				{
					if (state != WorkbenchScreenV2.State.LOCATE)
					{
						if (currentUpgrade == null)
						{
							primaryUpgrade = nextUpgrade;
							// Even when all parts are present, the tile is not buildable until the
							// progress bar animation has finished, so the state does not jump
							// ahead of the bar.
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
						// In locate mode only non-progress upgrades that are still missing parts
						// can be targeted.
						canLocate = !nextUpgrade.isProgress && nextUpgrade.state.phaseProgress < nextUpgrade.state.phaseTotal;
						primaryUpgrade = ((currentUpgrade != null) ? currentUpgrade : nextUpgrade);
					}
					button = hoverInteractive;
				}
				else if (currentUpgrade != null)
				{
					primaryUpgrade = currentUpgrade;
					if (state != WorkbenchScreenV2.State.LOCATE)
					{
						displayState = builtDisplay;
					}
					button = hoverNonInteractive;
				}
				else
				{
					primaryUpgrade = null;
					displayState = undiscoveredDisplay;
					button = hoverNonInteractive;
				}
				if (state == WorkbenchScreenV2.State.LOCATE)
				{
					if (canLocate)
					{
						displayState = canLocateDisplay;
						button = hoverLocate;
						button2 = locateClick;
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
					button2 = buildClick;
				}
				FUI.ButtonState buttonState = FUI.ButtonState.IDLE;
				// Input is ignored while any animation on the screen is playing, and in locate
				// mode it is ignored on tiles that cannot be located.
				if ((state != WorkbenchScreenV2.State.LOCATE || canLocate) && !flag)
				{
					if (isUndiscovered() && FUI.getCursorInputType() != FUI.CursorInputType.GAMEPAD)
					{
						buttonState = FUI.getButtonState(x - undiscoveredHitbox.width * 0.5f + undiscoveredHitbox.x, x + undiscoveredHitbox.width * 0.5f + undiscoveredHitbox.x, y - undiscoveredHitbox.height * 0.5f + undiscoveredHitbox.y, y + undiscoveredHitbox.height * 0.5f + undiscoveredHitbox.y, button, string.Empty, button2);
					}
					else
					{
						buttonState = FUI.getButtonState(x - hitbox.x * 0.5f, x + hitbox.x * 0.5f, y - hitbox.y * 0.5f, y + hitbox.y * 0.5f, button, string.Empty, button2);
					}
				}
				// A gamepad tile with no hover state keeps underCursor false, which makes the
				// hover and overlay timers fade out.
				underCursor = (buttonState & FUI.ButtonState.HOVER) != 0;
				if ((buttonState & FUI.ButtonState.RELEASED) != 0)
				{
					if (canBuild)
					{
						if (nextUpgrade.isProgress)
						{
							WorkbenchScreenV2.instance.confirmUpgradeBuild(this, nextUpgrade);
						}
						else
						{
							List<PartItem> list = new List<PartItem>();
							FL_PlayerInventory component = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
							foreach (PartItem part in nextUpgrade.parts)
							{
								// A part the player holds exactly one of, and which could also
								// feed a progress build, needs confirmation before it is used.
								// Only the first such part is asked about.
								if (upgradesComponent.isBuildableProgressPart(part) && component.getUnitCount(part) == 1)
								{
									list.Add(part);
								}
							}
							if (list.Count > 0)
							{
								WorkbenchScreenV2.instance.confirmUseOfUpgradePart(this, nextUpgrade, list[0]);
							}
							else
							{
								build(nextUpgrade);
							}
						}
					}
					// Setting the same target again is skipped, so nothing is saved and no dialog
					// shows.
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
					Color color = Color.white;
					color.a = hoverAlpha;
					FUI.drawTexture(selection, x, y, color);
				}
				Color color2 = displayState.background;
				if (discoverCooldown > 0f)
				{
					color2 = Color.Lerp(color2, Color.white, discoverAnimBackgroundFlash.Evaluate(1f - discoverCooldown));
				}
				if (buildableCooldown > 0f && buildableCooldown < 1f)
				{
					color2 = Color.Lerp(color2, Color.white, buildableAnimBackgroundFlash.Evaluate(1f - buildableCooldown));
				}
				if (buildCooldown > 0f && !showingBuildAnim)
				{
					color2 = Color.Lerp(color2, Color.white, buildAnimBackgroundFlash.Evaluate(1f - buildCooldown));
				}
				if (hoverAlpha > 0f && FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD)
				{
					// The idle pulse loops over the curve's length, taken as the time of its last
					// key. The curve needs at least one key with a non-zero time.
					float num = hoverAlpha * selectionBrightnessIdle.Evaluate(Time.time % selectionBrightnessIdle.keys[selectionBrightnessIdle.length - 1].time);
					color2.r = Mathf.Clamp01(color2.r + num);
					color2.g = Mathf.Clamp01(color2.g + num);
					color2.b = Mathf.Clamp01(color2.b + num);
				}
				FUI.drawTexture(background, x, y, color2);
				float num2 = 0f;
				if ((primaryUpgrade != null && primaryUpgrade.workbenchTexture != null) || (baseUpgrade != null && state != WorkbenchScreenV2.State.LOCATE))
				{
					if (displayState.colorize)
					{
						FUI.beginColorize(displayState.iconColourHighlight, displayState.iconColourShadow);
					}
					float num3 = 1f;
					Color color3 = displayState.iconColorMultiply;
					float angle = 0f;
					if (primaryUpgrade != null)
					{
						// Ease-out lift: with hoverAlpha at 0.5 the lift is 0.75 of hoverLift.
						num2 = hoverLift * (1f - (1f - hoverAlpha) * (1f - hoverAlpha));
						if (discoverCooldown > 0f)
						{
							num2 += discoverAnimDrop.Evaluate(1f - discoverCooldown);
							num3 = discoverAnimScale.Evaluate(1f - discoverCooldown);
							color3 = Color.Lerp(color3, Color.white, discoverAnimBrightness.Evaluate(1f - discoverCooldown));
						}
						if (buildableCooldown > 0f && progressCooldown == 0f)
						{
							num2 += buildableAnimDrop.Evaluate(1f - buildableCooldown);
							num3 = buildableAnimScale.Evaluate(1f - buildableCooldown);
							// The buildable pulse replaces the state's icon tint, lerping from
							// black instead of from iconColorMultiply.
							color3 = Color.Lerp(Color.black, Color.white, buildableAnimBrightness.Evaluate(1f - buildableCooldown));
						}
						if (buildCooldown > 0f && !showingBuildAnim)
						{
							num3 = buildAnimScale.Evaluate(1f - buildCooldown);
						}
						FUI.drawTexture(primaryUpgrade.workbenchTexture, x, y + iconDrop - num2, color3, (float)primaryUpgrade.workbenchTexture.width * num3, (float)primaryUpgrade.workbenchTexture.height * num3, angle);
					}
					else
					{
						// Undiscovered icons shrink to unhoverScale when not hovered and grow to
						// full size on hover, with the same ease-out. The hover texture is drawn
						// at the size of undiscoveredUpgrade.
						num3 = 1f - (1f - unhoverScale) * (1f - hoverAlpha) * (1f - hoverAlpha);
						if (hoverAlpha >= 0.5f)
						{
							FUI.drawTexture(hoverUndiscoveredUpgrade, x, y + iconDrop - num2, color3, (float)undiscoveredUpgrade.width * num3, (float)undiscoveredUpgrade.height * num3, angle);
						}
						else
						{
							FUI.drawTexture(undiscoveredUpgrade, x, y + iconDrop - num2, color3, (float)undiscoveredUpgrade.width * num3, (float)undiscoveredUpgrade.height * num3, angle);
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
					FUI.drawString(nameplateFont, primaryUpgrade.name, "Workbench-" + primaryUpgrade.internalName, x - 8f + nameOffset.x + (float)nameplate.width * 0.5f, y - 4f + nameOffset.y + (float)nameplate.height * 0.5f, nameplate.width - 16, nameplate.height - 8, displayState.name);
					float num4 = x + starLineOffset.x;
					float num5 = y + nameplateOffset.y - (float)nameplate.height * 0.5f + starLineOffset.y;
					if (nextUpgrade != null && progressAnimTotal != 0)
					{
						// The bar eases from progressAnimStart to progressAnimEnd along the curve
						// and is then normalised. A total of 0 is skipped above to avoid dividing
						// by zero.
						float amount = Mathf.Lerp(progressAnimStart, progressAnimEnd, progressAnimCurve.Evaluate(1f - progressCooldown)) / (float)progressAnimTotal;
						FUI.drawProgressBar(progressBar, x + progressBarOffset.x, y + progressBarOffset.y, displayState.progressBar, progressBarPadding, amount);
						num5 = y + progressBarOffset.y - (float)progressBar.height * 0.5f + starLineOffset.y;
					}
					// There is one star per built level above the base, so the base upgrade at
					// index 0 shows no stars.
					for (int i = 0; i < currentUpgradeIndex; i++)
					{
						FUI.drawTexture(star, num4 + (float)(i + 1) * starLineStep.x, num5 + (float)(i + 1) * starLineStep.y);
					}
					if (upgradesComponent.locateTarget == nextUpgrade && nextUpgrade != null)
					{
						FUI.drawTexture(locateTargetOverylay, x, y);
					}
					if (displayState.showBuildHint)
					{
						// The hint values are stored here and drawn later by drawBuildHint, so the
						// hint can be layered above other tiles.
						showBuildHint = true;
						buildHintLift = num2;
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

	public void drawBuildHint()
	{
		if (showBuildHint)
		{
			WorkbenchScreenV2.instance.drawBuildHint(x + buildHintOffset.x, y - buildHintLift + buildHintOffset.y, buildHintForeground, buildHintBackground);
		}
	}

	public bool isUndiscovered()
	{
		return currentUpgrade == null && nextUpgrade == null;
	}

	public void drawOverlay(float lowerUpgradeOverlayZone)
	{
		bool flag = FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD;
		WorkbenchScreenV2 instance = WorkbenchScreenV2.instance;
		WorkbenchScreenV2.State state = instance.getState();
		// Overlay text is split into description, action prompt, separator and next-level
		// description. Each part is measured on its own so the boxes can be stacked.
		if (overlayAlpha <= 0f || (currentUpgrade == null && nextUpgrade == null && baseUpgrade == null))
		{
			return;
		}
		string text = string.Empty;
		string text2 = string.Empty;
		string text3 = string.Empty;
		string text4 = string.Empty;
		if (currentUpgrade == null)
		{
			if (nextUpgrade != null)
			{
				text += nextUpgrade.description;
				if (state != WorkbenchScreenV2.State.LOCATE && canBuild)
				{
					text2 = "<b>" + (flag ? ScriptLocalization.Get("Workbench/Build") : ScriptLocalization.Get("Workbench/ClickToBuild")) + "</b>";
				}
				else if (state == WorkbenchScreenV2.State.LOCATE && canLocate)
				{
					text2 = "<b>" + (flag ? ScriptLocalization.Get("Workbench/Locate") : ScriptLocalization.Get("Workbench/ClickToLocate")) + "</b>";
				}
			}
			else
			{
				string text5 = text;
				text = text5 + "<b>" + baseUpgrade.name + "</b>\n" + baseUpgrade.description;
			}
		}
		else
		{
			text += currentUpgrade.descriptionAtLevel;
			text3 = "~";
			if (nextUpgrade != null)
			{
				if (state != WorkbenchScreenV2.State.LOCATE)
				{
					text2 = "<b>" + (flag ? ScriptLocalization.Get(canBuild ? "Workbench/Upgrade" : "Workbench/NextUpgrade") : ScriptLocalization.Get(canBuild ? "Workbench/ClickToUpgrade" : "Workbench/NextUpgrade")) + "</b>";
				}
				else
				{
					text2 = "<b>" + (flag ? ScriptLocalization.Get("Workbench/Locate") : ScriptLocalization.Get("Workbench/ClickToLocate")) + "</b>";
				}
				text4 = text4 + nextUpgrade.name + "\n" + nextUpgrade.description;
			}
		}
		// Measurement and drawing keys use the upgrade that is displayed, which is the current one
		// first, then the next, then the base.
		Upgrade upgrade = ((currentUpgrade == null) ? ((nextUpgrade != null) ? nextUpgrade : baseUpgrade) : currentUpgrade);
		float y = FUI.stringSize(overlayDescriptionFont, text, "workbench-overlay-description-" + upgrade.internalName, (float)descriptionWidth - descriptionPadding * 2f).y;
		float num = 0f;
		if (text2 != string.Empty)
		{
			// With a gamepad action available, the prompt row has a fixed button height instead of
			// the text height.
			if (flag && ((canBuild && state != WorkbenchScreenV2.State.LOCATE) || (canLocate && state == WorkbenchScreenV2.State.LOCATE)))
			{
				num += buildButtonSize - buildButtonSizeTrim;
			}
			else
			{
				num += FUI.stringSize(overlayDescriptionFont, text2, "workbench-overlay-buildinput-" + upgrade.internalName, (float)descriptionWidth - descriptionPadding * 2f).y;
			}
		}
		float num2 = 0f;
		if (text3 != string.Empty)
		{
			num2 += FUI.stringSize(overlayDescriptionFont, text3, "workbench-overlay-separator-" + upgrade.internalName, (float)descriptionWidth - descriptionPadding * 2f).y;
		}
		float num3 = 0f;
		if (text4 != string.Empty)
		{
			num3 += FUI.stringSize(overlayDescriptionFont, text4, "workbench-overlay-next-description-" + upgrade.internalName, (float)descriptionWidth - descriptionPadding * 2f).y;
		}
		float num4 = y + num + num2 + num3;
		int num5 = ((nextUpgrade != null) ? nextUpgrade.parts.Count : 0);
		float num6 = (float)num5 * overlayPartRowHeight;
		// Tiles below the threshold open their overlay upward, with the parts box nearest the tile
		// and the description box beyond it. The others open downward with the boxes in the same
		// order.
		bool flag2 = this.y > lowerUpgradeOverlayZone;
		OverlayDisplay overlayDisplay = (flag2 ? upperOverlay : lowerOverlay);
		// Cubic ease: both boxes slide in from an offset scaled by (1 - alpha)^3, so at alpha 0.5
		// they sit 1/8 of the offset away.
		float num7 = (1f - overlayAlpha) * (1f - overlayAlpha) * (1f - overlayAlpha);
		float num8 = this.y + num7 * overlayAnimInner * (float)(flag2 ? (-1) : 1);
		if (nextUpgrade != null)
		{
			float num9 = 0f;
			float num10 = 0f;
			float num11 = 0f;
			float num12 = 0f;
			float num13 = 0f;
			float num14 = 0f;
			float num18;
			float num21;
			float num22;
			float num27;
			float num32;
			float num37;
			float num44;
			if (flag2)
			{
				num18 = num8 - overlayDisplay.partsVerticalMargin;
				float num19 = num18 - overlayDisplay.partsBottomPadding;
				num22 = num19 - num6;
				num21 = num22 - overlayDisplay.partsTopPadding;
				num27 = num21 - overlayDisplay.descriptionVerticalMargin - num7 * overlayAnimOuter;
				if (text4 != string.Empty)
				{
					num14 = num27 - overlayDisplay.descriptionBottomPadding;
					num12 = num14 - num3;
					num10 = num12;
					num9 = num10 - num;
					num13 = num9;
					num11 = num13 - num2;
					num44 = num11;
					num37 = num44 - y;
				}
				else if (text2 != string.Empty)
				{
					num10 = num27 - overlayDisplay.descriptionBottomPadding;
					num9 = num10 - num;
					num44 = num9;
					num37 = num44 - y;
				}
				else
				{
					num44 = num27 - overlayDisplay.descriptionBottomPadding;
					num37 = num44 - num4;
				}
				num32 = num37 - overlayDisplay.descriptionTopPadding;
			}
			else
			{
				num32 = num8 + overlayDisplay.descriptionVerticalMargin;
				num37 = num32 + overlayDisplay.descriptionTopPadding;
				num44 = num37 + y;
				if (text4 != string.Empty)
				{
					num11 = num44;
					num13 = num11 + num2;
					num9 = num13;
					num10 = num9 + num;
					num12 = num10;
					num14 = num12 + num3;
					num27 = num14 + overlayDisplay.descriptionBottomPadding;
				}
				else if (text2 != string.Empty)
				{
					num9 = num44;
					num10 = num9 + num;
					num27 = num10 + overlayDisplay.descriptionBottomPadding;
				}
				else
				{
					num27 = num44 + overlayDisplay.descriptionBottomPadding;
				}
				num21 = num27 + overlayDisplay.partsVerticalMargin + num7 * overlayAnimOuter;
				num22 = num21 + overlayDisplay.partsTopPadding;
				float num25 = num22 + num6;
				num18 = num25 + overlayDisplay.partsBottomPadding;
			}
			FUI.draw9Slice(overlayDisplay.partsBackground, x, 0.5f * (num21 + num18), Color.white, partsWidth, num18 - num21);
			float num33 = x - (float)partsWidth * 0.5f + overlayPartIconLeftPadding;
			float num34 = x - (float)partsWidth * 0.5f + overlayPartTextLeftPadding;
			float num35 = x + (float)partsWidth * 0.5f - overlayPartTextRightPadding;
			float x2 = 0.5f * (num34 + num35);
			float x3 = num35 - num34;
			float num36 = x + (float)partsWidth * 0.5f + overlayPartStatusIconMargin;
			FL_PlayerInventory component = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
			for (int i = 0; i < num5; i++)
			{
				PartItem partItem = nextUpgrade.parts[i];
				Texture icon = partItem.logIcon.texture;
				Color color;
				Texture texture = null;
				bool colorize = false;
				if (component.hasAnyOfPart(partItem))
				{
					color = partAvailable;
					texture = partAvailableIcon;
				}
				else if (partItem.canBuildFrom(component))
				{
					color = partBuildable;
					texture = partBuildableIcon;
				}
				else
				{
					color = partMissing;
					texture = partMissingIcon;
					colorize = true;
				}
				// Rows are centred inside the parts area: row i sits at top + (i + 0.5) *
				// rowHeight.
				float y2 = num22 + overlayPartRowHeight * ((float)i + 0.5f);
				FUI.drawTexture(overlayPartBackground, num33, y2, color);
				if (colorize)
				{
					FUI.beginColorize(color, color);
				}
				FUI.drawTexture(icon, num33, y2, Color.white, (float)icon.width * overlayPartScale, (float)icon.height * overlayPartScale);
				if (colorize)
				{
					FUI.endColorize();
				}
				FUI.drawString(overlayPartFont, partItem.singularName, "workbench-overlay-part-" + upgrade.internalName + "-" + partItem.name, x2, y2, x3, overlayPartRowHeight, color);
				if (texture != null)
				{
					FUI.drawTexture(texture, num36, y2, color);
				}
			}
			FUI.draw9Slice(overlayDisplay.descriptionBackground, x, 0.5f * (num32 + num27), Color.white, descriptionWidth, num27 - num32);
			FUI.drawString(overlayDescriptionFont, text, "workbench-overlay-description-" + upgrade.internalName, x, 0.5f * (num37 + num44), (float)descriptionWidth - descriptionPadding * 2f, num44 - num37);
			if (text2 != string.Empty)
			{
				if (flag && ((canBuild && state != WorkbenchScreenV2.State.LOCATE) || (canLocate && state == WorkbenchScreenV2.State.LOCATE)))
				{
					Texture promptTexture = FUI.getInstance().controllerPromptsPrefab.getPromptTexture("Accept1");
					float num38 = buildButtonSize + FUI.stringSize(overlayBuildInputFont, text2, "workbench-overlay-build-input-controller-" + upgrade.internalName).x;
					FUI.drawTexture(promptTexture, x - num38 * 0.5f + buildButtonSize * 0.5f, 0.5f * (num9 + num10), Color.white, buildButtonSize, buildButtonSize);
					FUI.drawString(overlayBuildInputFont, text2, "workbench-overlay-build-input-controller-" + upgrade.internalName, x + buildButtonSize * 0.5f, 0.5f * (num9 + num10), num38 - buildButtonSize, num10 - num9);
				}
				else
				{
					FUI.drawString(overlayDescriptionFont, text2, "workbench-overlay-build-input-" + upgrade.internalName, x, 0.5f * (num9 + num10), (float)descriptionWidth - descriptionPadding * 2f, num10 - num9);
				}
			}
			if (text3 != null)
			{
				FUI.drawString(overlayDescriptionFont, text3, "workbench-overlay-separator-" + upgrade.internalName, x, 0.5f * (num13 + num11), (float)descriptionWidth - descriptionPadding * 2f, num13 - num11);
			}
			if (text4 != null)
			{
				FUI.drawString(overlayDescriptionFont, text4, "workbench-overlay-next-description-" + upgrade.internalName, x, 0.5f * (num14 + num12), (float)descriptionWidth - descriptionPadding * 2f, num14 - num12);
			}
		}
		else
		{
			float num30;
			float num31;
			float num28;
			float num29;
			if (flag2)
			{
				// With no next upgrade, only the description box is drawn. Undiscovered tiles
				// shift it by the configured offsets.
				num28 = num8 - overlayDisplay.finalDescriptionVerticalMargin + (isUndiscovered() ? overlayDisplay.undiscoveredVerticalOffset : 0f) - num7 * overlayAnimOuter;
				num29 = num28 - overlayDisplay.finalDescriptionBottomPadding;
				num30 = num29 - num4;
				num31 = num30 - overlayDisplay.finalDescriptionTopPadding;
			}
			else
			{
				num31 = num8 + overlayDisplay.finalDescriptionVerticalMargin + (isUndiscovered() ? overlayDisplay.undiscoveredVerticalOffset : 0f);
				num30 = num31 + overlayDisplay.finalDescriptionTopPadding;
				num29 = num30 + num4;
				num28 = num29 + overlayDisplay.finalDescriptionBottomPadding;
			}
			float x4 = x + (isUndiscovered() ? overlayDisplay.undiscoveredHorizontalOffset : 0f);
			FUI.draw9Slice(overlayDisplay.finalDescriptionBackground, x4, 0.5f * (num31 + num28), finalDescriptionColor, descriptionWidth, num28 - num31);
			FUI.drawString(overlayDescriptionFont, text, "workbench-overlay-description-" + upgrade.internalName, x4, 0.5f * (num30 + num29), (float)descriptionWidth - descriptionPadding * 2f, num29 - num30);
		}
	}

	public void build(Upgrade upgrade)
	{
		Campaign instance = Campaign.instance;
		WorkbenchScreenV2 instance2 = WorkbenchScreenV2.instance;
		PlayerPersistence player = instance.getPlayer();
		Upgrades component = player.GetComponent<Upgrades>();
		// consumeComponents takes the parts, and craft fails without them. The following steps run
		// either way.
		component.craft(upgrade, player, instance, consumeComponents: true);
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
		if (!upgrade.isProgress)
		{
			showingBuildAnim = true;
			instance2.upgradeAnimStartTime = Time.time;
			instance2.upgradeAnimAnimation.Play();
			// The lockout covers the whole flying animation clip, then the tile's own flash
			// lockout is added on top.
			instance2.addAnimLockout(instance2.upgradeAnimAnimation.clip.length);
			Vector2 localPosition = instance2.upgradeAnimRectTransform.localPosition;
			localPosition.x = x - 960f;
			localPosition.y = 540f - y;
			instance2.upgradeAnimRectTransform.localPosition = localPosition;
			buildCooldown = 1f;
			instance2.addAnimLockout(buildAnimLockout);
			AkSoundEngine.PostEvent(buildAnimAudio, base.gameObject);
		}
		// The built state is marked as shown, so manualUpdate does not play the discover or
		// progress animations for it again.
		upgrade.previouslyDisplayedState = upgrade.state;
		bool flag = true;
		if (upgrade.isProgress)
		{
			instance.clearMap();
			instance.respawning = false;
			instance.pendingProgress = true;
			string text = "none";
			// The progress level picks the cutscene flag. Level 5 completes the campaign and skips
			// the normal save. Levels outside 1 to 5 add "want_cutscene_none".
			switch (upgrade.getBaseNameAndLevel().level)
			{
				case 1:
					text = "one";
					break;
				case 2:
					text = "two";
					break;
				case 3:
					text = "three";
					break;
				case 4:
					text = "four";
					break;
				case 5:
					text = "end";
					flag = false;
					instance.complete();
					break;
			}
			CampaignDialog.instance.flags.Add("want_cutscene_" + text);
		}
		if (flag)
		{
			instance.Save();
		}
		// A progress build always leaves the screen through the loading sequence, after the map is
		// cleared and the campaign is saved.
		if (upgrade.isProgress)
		{
			instance.loadFlowSequence("Loading");
		}
	}

	public bool isKnown()
	{
		if (upgrades == null || upgrades.Count == 0 || upgrades[0] == null)
		{
			return false;
		}
		// This is based only on the first upgrade of the chain, so later levels do not count.
		return upgrades[0].state.phase >= Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT;
	}

	public bool isAnimating()
	{
		// A tile counts as animating while any delay, cooldown or build animation is still
		// running.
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
	/// Ordering: empty chains first, then normal chains before progress chains, then by row and
	/// then by column. It reads upgrades[0], so non-empty chains need a non-null first entry.
	/// </summary>
	public int animOrderCompareTo(UpgradeElementV2 other)
	{
		int count = upgrades.Count;
		int count2 = other.upgrades.Count;
		if (count == 0 && count2 == 0)
		{
			return 0;
		}
		if (count != 0 && count2 == 0)
		{
			return 1;
		}
		if (count == 0 && count2 != 0)
		{
			return -1;
		}
		bool isProgress = upgrades[0].isProgress;
		bool isProgress2 = other.upgrades[0].isProgress;
		if (isProgress && !isProgress2)
		{
			return 1;
		}
		if (!isProgress && isProgress2)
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

	public void clearHover()
	{
		hoverAlpha = 0f;
		overlayAlpha = 0f;
		underCursor = false;
	}
}
