/*
 * Drives one tile of the workbench parts grid: each GUI pass it draws the part, picks its colours
 * from build/recycle mode and inventory state, and turns a click into a build or a recycle. The
 * owner calls init, then setState whenever inventory changes, then draw each pass, followed by
 * drawCallouts, the two recycle-effect layers and drawOverlay, which read the position, mode and
 * colours draw stored. Unity's Update reads underCursor from the latest draw to ease the hover and
 * overlay fades. Update also runs the recycle animations, and only when one finishes are its
 * materials granted and the campaign saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class PartElementV2 : MonoBehaviour {
	[Serializable]
	public struct DisplayState {
		public Color background;

		/// <summary>
		/// When true, the icon is drawn between FUI.beginColorize and FUI.endColorize using the
		/// highlight and shadow colours below.
		/// </summary>
		public bool colorize;
		public Color iconColourHighlight;
		public Color iconColourShadow;
		/// <summary>
		/// Tint passed to drawTexture for the icon whether or not colorize is set.
		/// </summary>
		public Color iconColorMultiply;

		public Color nameplate;
		public Color name;
		public Color progressBar;
		public Color depthOverlay;

		public Color partCount;
		public Color buildHintBackground;
		public Color buildHintForeground;
	}

	/// <summary>
	/// Unknown or partless tiles sort after known ones; known tiles sort by singular name,
	/// case-insensitively. When both x and y are unknown, they compare as equal.
	/// </summary>
	public class KnownThenNameComparer : IComparer<PartElementV2> {
		/// <summary>
		/// A null part counts as unknown. Example: x unknown and y known returns 1, so x sorts
		/// after y; known names "bolt" and "Bolt" compare equal. The tiles x and y themselves must
		/// not be null.
		/// </summary>
		public int Compare(PartElementV2 x, PartElementV2 y) {
			if (x.part == null || !x.isKnown) {
				return (y.part == null || !y.isKnown) ? 0 : 1;
			} else if (y.part == null || !y.isKnown) {
				return -1;
			} else {
				return (new CaseInsensitiveComparer()).Compare(x.part.singularName, y.part.singularName);
			}
		}
	}

	[Header("Display")]
	public Vector2 hitbox;
	public Color stubColorBuild;
	public Color stubColorRecycle;
	/// <summary>
	/// Size of the flat rectangle drawn instead of the tile for an unknown part; its colour comes
	/// from stubColorBuild or stubColorRecycle depending on mode.
	/// </summary>
	public Vector2 stubSize;
	public Texture selection;
	public Texture background;
	public Texture nameplate;
	public Vector2 nameplateOffset;
	public float iconDrop;
	public TMPro.TextMeshPro nameplateFont;
	public Vector2 nameOffset;
	public Texture progressBar;
	public Vector2 progressBarOffset;
	public float progressBarPadding;
	/// <summary>
	/// Seconds for hoverAlpha to rise from 0 to 1 (hoverTime) or fall back (unhoverTime); zero or
	/// less makes the change instant.
	/// </summary>
	public float hoverTime;
	public float unhoverTime;
	/// <summary>
	/// hoverLift is the icon's upward offset at full hover; calloutLiftScale is the fraction of
	/// that lift also applied to the count badge and build hint.
	/// </summary>
	public float hoverLift;
	public float calloutLiftScale;
	/// <summary>
	/// Maximum radius of the random per-frame icon offset while a recyclable part is hovered in
	/// recycle mode.
	/// </summary>
	public float recycleFearJiggle;

	public RecycleEffect recycleEffect;
	/// <summary>
	/// Recycle animations started by doRecycle; Update grants their materials and removes them once
	/// their progress reaches 1.
	/// </summary>
	protected List<RecycleEffect.Instance> recycleEffectInstances = new List<RecycleEffect.Instance>();

	/// <summary>
	/// Mapping used by draw: count 0 in build mode gives unbuilt or buildable; count above 0 in
	/// build mode gives built; recycle mode gives unbuiltInRecycler for count 0 and recyclable
	/// otherwise. The two click states are not assigned in this class.
	/// </summary>
	public DisplayState unbuiltDisplay;
	public DisplayState buildableDisplay;
	public DisplayState builtDisplay;
	public DisplayState buildClickDisplay;
	public DisplayState unbuiltInRecyclerDisplay;
	public DisplayState recyclableDisplay;
	public DisplayState recycleClickDisplay;

	/// <summary>
	/// Indexed by part.foundAtDepth in draw, so the list needs an entry for every depth a known
	/// part can have.
	/// </summary>
	public List<Texture> depthOverlays;
	public Vector2 depthOverlayOffset;

	public Texture partCountBackground;
	public Vector2 partCountBackgroundOffset;
	public TMPro.TextMeshPro partCountFont;
	public Vector2 partCountTextOffset;

	[HeaderAttribute("Overlay")]
	public float overlayTime;
	public float overlayDelay;

	/// <summary>
	/// Pixel offsets applied when overlayAlpha is 0 and shrinking with the cube of (1 -
	/// overlayAlpha): the inner one moves the whole overlay, the outer one widens the gap between
	/// its two panels.
	/// </summary>
	public float overlayAnimInner;
	public float overlayAnimOuter;

	[Serializable]
	public struct OverlayDisplay {
		public Sprite descriptionBackground;
		public float descriptionVerticalMargin;
		public float descriptionTopPadding;
		public float descriptionBottomPadding;

		public Sprite materialsBackground;
		public float materialsVerticalMargin;
		public float materialsTopPadding;
		public float materialsBottomPadding;
	}
	public OverlayDisplay upperOverlay;
	public OverlayDisplay lowerOverlay;

	public int materialsWidth;
	public int descriptionWidth;

	public float materialsPadding;
	public float descriptionPadding;

	public TMPro.TextMeshPro overlayDescriptionFont;
	public TMPro.TextMeshPro overlayBuildInputFont;
	public TMPro.TextMeshPro overlayMaterialsFont;
	public Color buildMaterialsHeader;
	public Color recycleMaterialsHeader;
	public Color materialsAvailable;
	public Color materialsMissing;

	/// <summary>
	/// Size of the gamepad prompt icon; the trim is subtracted when reserving vertical space for
	/// it, so the icon may overlap neighbouring padding.
	/// </summary>
	public float buildButtonSize;
	public float buildButtonSizeTrim;

	[HeaderAttribute("Audio")]
	public string buildClick;
	public string buildFromDuranium;
	public string buildFromCPUs;
	public string buildFromBiomass;
	public string buildFromEnergyCells;
	public string buildFromPlastic;
	public string hoverUnbuiltCanBuild;
	public string hoverUnbuiltCanNotBuild;
	public string hoverUnbuiltRecycleMode;
	public string hoverBuiltCanBuild;
	public string hoverBuiltCanNotBuild;
	public string hoverBuiltRecycleMode;
	public string recycleClick;
	public string failClick;

	[HeaderAttribute("Animation")]
	public float buildAnimPeriod;
	public AnimationCurve buildAnimScale;
	public AnimationCurve buildAnimBackgroundFlash;
	protected float buildAnimCooldown;
	/// <summary>
	/// Looped over its last key's time and used as the brightness pulse of a gamepad-selected tile.
	/// </summary>
	public AnimationCurve selectionBrightnessIdle;

	[HeaderAttribute("Debug")]
	public bool debugShowAll;

	protected PartItem part;
	protected int column;
	protected int row;

	protected float hoverAlpha;

	/// <summary>
	/// overlayDelayAlpha measures the hover delay; overlayAlpha only advances once it reaches 1,
	/// and both drop to 0 as soon as hover ends.
	/// </summary>
	protected float overlayDelayAlpha;
	protected float overlayAlpha;

	/// <summary>
	/// Set by draw from the button's HOVER flag and read by the next Update.
	/// </summary>
	protected bool underCursor;
	
	/// <summary>
	/// Position from the latest draw, used by drawCallouts, drawOverlay and as the origin of
	/// recycle effects.
	/// </summary>
	protected float x;
	protected float y;

	protected bool isKnown;
	protected int count;
	protected float buildProgress;
	/// <summary>
	/// Selects buildableDisplay over unbuiltDisplay and is required for the build hint.
	/// </summary>
	protected bool isDesired;

	/// <summary>
	/// Recomputed on every draw: true while the workbench is in its PARTS state, false in recycle
	/// mode.
	/// </summary>
	public bool buildMode;
	public bool canBuild;
	public bool canRecycle;

	/// <summary>
	/// Reset on each draw of a known part and carried to drawCallouts so the badges rise with the
	/// icon.
	/// </summary>
	public float calloutLift;

	public DisplayState displayParams;

	/// <summary>
	/// Only stores the part and grid cell; hover, overlay and state values are left as they were.
	/// </summary>
	public void init(PartItem part, int column, int row) {
		this.part = part;
		this.column = column;
		this.row = row;
	}

	public void setLocation(int column, int row) {
		this.column = column;
		this.row = row;
	}

	/// <summary>
	/// Values are only read during later draw and overlay calls; nothing is redrawn here.
	/// </summary>
	public void setState(bool isKnown, int count, float buildProgress, bool isDesired) {
		this.isKnown = isKnown;
		this.count = count;
		this.buildProgress = buildProgress;
		this.isDesired = isDesired;
	}

	public int getRow() {
		return row;
	}
		
	public int getColumn() {
		return column;
	}

	public PartItem getPart() {
		return part;
	}

	public void Update() {
		// Counts down as a fraction of buildAnimPeriod. Example: a 0.5 s period at 60 fps removes
		// about 0.033 per frame, so the animation lasts 30 frames.
		buildAnimCooldown = Mathf.Max(buildAnimCooldown - Time.deltaTime / buildAnimPeriod, 0f);

		// The tile stays in its hovered state for the first 75% of a build animation, even when
		// the cursor has left.
		if (this.underCursor || buildAnimCooldown > 0.25f) {
			if (this.hoverTime > 0f) {
				this.hoverAlpha = Mathf.Min(this.hoverAlpha + Time.deltaTime / this.hoverTime, 1f);
			} else {
				this.hoverAlpha = 1f;
			}

			if (this.overlayDelay > 0f) {
				this.overlayDelayAlpha = Mathf.Min(this.overlayDelayAlpha + Time.deltaTime / this.overlayDelay, 1f);
			} else {
				this.overlayDelayAlpha = 1f;
			}

			if (this.overlayDelayAlpha >= 1f) {
				if (this.overlayTime > 0f) {
					this.overlayAlpha = Mathf.Min(this.overlayAlpha + Time.deltaTime / this.overlayTime, 1f);
				} else {
					this.overlayAlpha = 1f;
				}
			}
		} else {
			if (this.unhoverTime > 0f) {
				this.hoverAlpha = Mathf.Max(this.hoverAlpha - Time.deltaTime / this.unhoverTime, 0f);
			} else {
				this.hoverAlpha = 0f;
			}

			// The overlay vanishes at once when hover ends, while hoverAlpha eases down.
			this.overlayAlpha = 0f;
			this.overlayDelayAlpha = 0f;
		}

		// Finished instances are collected and removed after the loop, because removing from a
		// List while enumerating it throws.
		List<RecycleEffect.Instance> finished = null;
		foreach (RecycleEffect.Instance instance in recycleEffectInstances) {
			instance.update();
			WorkbenchScreenV2.instance.profile.currentTab = ProfileDisplay.Tab.INV;

			// Completion is where materials are granted and the campaign saved; the part unit was
			// removed earlier, when doRecycle ran.
			if (instance.getProgress() >= 1f) {
				PlayerPersistence character = Campaign.instance.getPlayer();
				// The part itself was taken when the recycling began (doRecycle).
				instance.part.recycleFor(character.GetComponent<FL_PlayerInventory>(), character.GetComponent<Character>(), false);
				WorkbenchScreenV2.instance.refreshPartsState();

				if (Analytics.enabled) {
					Analytics.postEvent("part_recycle",
						new string[] { "part", "part_count" },
						new string[] { part.name, character.GetComponent<FL_PlayerInventory>().getUnitCount(part).ToString() }, true);
				}

				Campaign.instance.Save();

				// Allocated only on the first completion, so frames with no finished effect
				// allocate nothing.
				if (finished == null) {
					finished = new List<RecycleEffect.Instance>();
				}
				finished.Add(instance);
			}
		}

		if (finished != null) {
			foreach (RecycleEffect.Instance instance in finished) {
				recycleEffectInstances.Remove(instance);
			}
		}
	}

	/// <summary>
	/// Returns true only on the pass where a release started a build or a recycle.
	/// </summary>
	public bool draw(float x, float y) {
		bool buildOrRecycle = false;

		this.x = x;
		this.y = y;

		buildMode = (WorkbenchScreenV2.instance.getState() == WorkbenchScreenV2.State.PARTS);

		if (debugShowAll) {
			count = 1;
			isKnown = true;
		}

		// Unknown parts skip all input handling and get only the stub rectangle.
		if (isKnown) {
			string hoverMessage = null;
			string clickMessage = failClick;
			
			// canBuild comes from buildProgress, not from count, so a part already owned can be
			// built again once its progress reaches 1.
			canBuild = (buildProgress >= 1f);
			canRecycle = count > 0;
			if (count == 0) {
				if (buildMode) {
					if (canBuild) {
						// Example: count 0, build mode, progress 1 and not desired gives
						// unbuiltDisplay but still the build click sound.
						displayParams = isDesired ? buildableDisplay : unbuiltDisplay;
						hoverMessage = hoverUnbuiltCanBuild;
						clickMessage = buildClick;
					} else {
						displayParams = unbuiltDisplay;
						hoverMessage = hoverUnbuiltCanNotBuild;
					}
				} else {
					displayParams = unbuiltInRecyclerDisplay;
					hoverMessage = hoverUnbuiltRecycleMode;
				}
			} else {
				if (buildMode) {
					displayParams = builtDisplay;
					hoverMessage = canBuild ? hoverBuiltCanBuild : hoverBuiltCanNotBuild;
					clickMessage = canBuild ? buildClick : failClick;
				} else {
					displayParams = recyclableDisplay;
					hoverMessage = hoverBuiltRecycleMode;
					clickMessage = recycleClick;
				}
			}
			// Hitbox is centred: with x = 100 and hitbox.x = 80, the tile accepts input from 60 to
			// 140.
			FUI.ButtonState buttonState = FUI.getButtonState(
				left: x - hitbox.x * 0.5f, right: x + hitbox.x * 0.5f,
				top: y - hitbox.y * 0.5f, bottom: y + hitbox.y * 0.5f,
				hoverSound: hoverMessage, pressSound: clickMessage);
			underCursor = ((buttonState & FUI.ButtonState.HOVER) != 0);
			// Build and recycle are guarded by opposite values of buildMode, so at most one fires
			// per release.
			if ((buttonState & FUI.ButtonState.RELEASED) != 0) {
				if (buildMode && canBuild) {
					doBuild();
					buildOrRecycle = true;
				}

				if (!buildMode && canRecycle) {
					doRecycle();
					buildOrRecycle = true;
				}
			}

			// The selection frame appears only for gamepad input, where there is no pointer to
			// show focus.
			if (hoverAlpha > 0f && FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD) {
				Color tint = Color.white;
				tint.a = hoverAlpha;
				FUI.drawTexture(selection, x, y, tint);
			}

			Color backgroundColor = displayParams.background;
			if (buildAnimCooldown > 0f) {
				backgroundColor = Color.Lerp(backgroundColor, Color.white, buildAnimBackgroundFlash.Evaluate(1f - buildAnimCooldown));
			}
			if (hoverAlpha > 0f && FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD) {
				// Time.time is wrapped by the curve's last key time: with a last key at 2 s and
				// Time.time 5.3, the curve is read at 1.3. The curve needs at least one key, and
				// the added brightness is clamped per channel.
				float swell = hoverAlpha * selectionBrightnessIdle.Evaluate(Time.time % selectionBrightnessIdle.keys[selectionBrightnessIdle.length - 1].time);
				backgroundColor.r = Mathf.Clamp01(backgroundColor.r + swell);
				backgroundColor.g = Mathf.Clamp01(backgroundColor.g + swell);
				backgroundColor.b = Mathf.Clamp01(backgroundColor.b + swell);
			}
			FUI.drawTexture(background, x, y, backgroundColor);
			FUI.drawTexture(background, x, y, backgroundColor);

			calloutLift = 0f;
			if (part.logIcon != null) {
				if (displayParams.colorize) {
					FUI.beginColorize(displayParams.iconColourHighlight, displayParams.iconColourShadow);
				}
				// Ease-out: at hoverAlpha 0.5 the lift is hoverLift * (1 - 0.25) = 0.75 *
				// hoverLift.
				float lift = hoverLift * (1f - (1f - hoverAlpha) * (1f - hoverAlpha));
				float scale = 1f;
				calloutLift += lift * calloutLiftScale;
				float iconX = x, iconY = y + iconDrop - lift;
				// A new random direction and radius each frame make the icon shake while a
				// recyclable part is hovered in recycle mode.
				if (!buildMode && hoverAlpha > 0f && canRecycle) {
					float angle = UnityEngine.Random.value * Mathf.PI * 2f;
					float magnitude = UnityEngine.Random.value * recycleFearJiggle;
					iconX += Mathf.Sin(angle) * magnitude;
					iconY += Mathf.Cos(angle) * magnitude;
				}
				if (buildAnimCooldown > 0f) {
					scale = buildAnimScale.Evaluate(1f - buildAnimCooldown);
				}
				FUI.drawTexture(part.logIcon.texture, iconX, iconY, displayParams.iconColorMultiply,
					part.logIcon.texture.width * scale, part.logIcon.texture.height * scale);
				if (displayParams.colorize) {
					FUI.endColorize();
				}
			}

			FUI.drawTexture(nameplate, x + nameplateOffset.x, y + nameplateOffset.y, displayParams.nameplate);
			// The name box is inset 8 by 4 pixels on each side of the nameplate and centred inside
			// it, after adding nameOffset.
			FUI.drawString(nameplateFont, part.singularName, "Workbench-part-" + part.name,
				x - 8f + nameOffset.x + nameplate.width * 0.5f, y - 4f + nameOffset.y + nameplate.height * 0.5f,
				nameplate.width - 16, nameplate.height - 8, displayParams.name);

			FUI.drawTexture(depthOverlays[part.foundAtDepth], x + depthOverlayOffset.x, y + depthOverlayOffset.y, displayParams.depthOverlay);
			
			// The progress bar only shows for parts that are still unbuilt while in build mode.
			if (count == 0 && buildMode) {
				FUI.drawProgressBar(progressBar, x + progressBarOffset.x, y + progressBarOffset.y, displayParams.progressBar, progressBarPadding, buildProgress);
			}
		} else {
			FUI.drawColor((buildMode) ? stubColorBuild : stubColorRecycle, x, y, stubSize.x, stubSize.y);
			// Clearing hover here stops an unknown tile from keeping a highlight or overlay in
			// Update.
			underCursor = false;
			hoverAlpha = 0f;
		}
		return buildOrRecycle;
	}

	protected void doBuild() {
		// play build sound for each material being used
		foreach (PartItem.ComponentCount cc in part.constructComponents) {
			string fileName;
			// One sound is posted per entry in constructComponents, chosen by that material's
			// name.
			switch (cc.componentItem.name) {
			case "Duranium": fileName = buildFromDuranium; break;
			case "CPU": fileName = buildFromCPUs; break;
			case "Plastic": fileName = buildFromPlastic; break;
			case "BioMass": fileName = buildFromBiomass; break;
			case "EnergyCell": fileName = buildFromEnergyCells; break;
			default: fileName = string.Empty; break;
			}
			AkSoundEngine.PostEvent(fileName, gameObject);
		}
		// Starts the build animation, which also holds hover (see Update).
		buildAnimCooldown = 1f;

		PlayerPersistence persistence = Campaign.instance.getPlayer();
		// Upgrades are refreshed after the inventory changes so upgrade progress reflects the new
		// part, and the campaign is saved last.
		part.buildFor(persistence.GetComponent<FL_PlayerInventory>());
		persistence.GetComponent<Upgrades>().refreshStates();

		if (Analytics.enabled) {
			Analytics.postEvent("part_build",
				new string[] { "part", "part_count" },
				new string[] { part.name, persistence.GetComponent<FL_PlayerInventory>().getUnitCount(part).ToString() }, true);
		}

		CampaignDialog.instance.onBuildPart(part);
		Campaign.instance.Save();
	}

	/// <summary>
	/// Removes one unit of the part at once; its materials arrive only when the effect finishes in
	/// Update. The effect flies from the tile to the profile slot of the first recycle material.
	/// </summary>
	protected void doRecycle() {
		RecycleEffect.Instance instance = new RecycleEffect.Instance(recycleEffect, part);
		instance.setOrigin(x, y);
		// Requires at least one entry in destructComponents.
		FL_UnitType targetMaterial = part.destructComponents[0].componentItem;
		ProfileDisplay profile = WorkbenchScreenV2.instance.profile;
		instance.setTarget(profile.getItemTargetX(targetMaterial, 0), profile.getItemTargetY(targetMaterial, 0));
		instance.start();
		recycleEffectInstances.Add(instance);

		PlayerPersistence.instance.GetComponent<FL_PlayerInventory>().TryRemoveUnits(part, 1);
		PlayerPersistence.instance.GetComponent<Upgrades>().refreshStates();
	}

	public void drawCallouts() {
		// Badge only for two or more; 10 and above show "9+".
		if (count > 1) {
			FUI.drawTexture(partCountBackground, x + partCountBackgroundOffset.x, y + partCountBackgroundOffset.y - calloutLift, displayParams.partCount);
			FUI.drawString(partCountFont, (count < 10) ? count.ToString() : "9+", "Workbench-part-" + part.name + "-count",
				x + partCountTextOffset.x, y + partCountTextOffset.y - calloutLift, FUI.width, FUI.height);
		}

		// The build hint shows only for a desired, unbuilt part that can be built in build mode,
		// raised by calloutLift like the badge.
		if (count == 0 && buildMode && canBuild && isDesired) {
			WorkbenchScreenV2.instance.drawBuildHint(x, y - calloutLift, displayParams.buildHintForeground, displayParams.buildHintBackground);
		}
	}

	/// <summary>
	/// Lower and upper layers are split so the caller can draw other content between them.
	/// </summary>
	public void drawRecyclingEffectsLower() {
		foreach (RecycleEffect.Instance instance in recycleEffectInstances) {
			instance.drawLower();
		}
	}

	public void drawRecyclingEffectsUpper() {
		foreach (RecycleEffect.Instance instance in recycleEffectInstances) {
			instance.drawUpper();
		}
	}

	public void drawOverlay(float lowerUpgradeOverlayZone) {
		if (overlayAlpha <= 0f || part == null) {
			return;
		}

		// Recomputed here rather than read from the field so the overlay follows the workbench
		// state even if draw has not run since it changed.
		bool buildMode = (WorkbenchScreenV2.instance.getState() == WorkbenchScreenV2.State.PARTS);
	
		// description
		string descriptionText = string.Empty;
		Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
		bool found = false;
		string upgradesBuilt = string.Empty;
		string upgradesBuilding = string.Empty;
		foreach (Upgrade upgrade in upgrades.upgrades) {
			// Only upgrades that are not built, not hidden and not disabled count; this same
			// filter is used in haveAndIsUseless.
			if (upgrade.state.phase != Upgrade.State.Phase.BUILT && !upgrade.hidden && !upgrade.isDisabled()) {
				foreach (PartItem upgradePartItem in upgrade.parts) {
					if (upgradePartItem == part) {
						if (upgrade.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT) {
							// An unbuilt part one step short of the upgrade's total completes it.
							// Example: phaseTotal 3 and phaseProgress 2 put the upgrade in the
							// "completes" list; other cases go under "builds".
							if (count == 0 && upgrade.state.phaseProgress == upgrade.state.phaseTotal - 1) {
								if (upgradesBuilt.Length > 0) {
									upgradesBuilt += "\n";
								}
								upgradesBuilt += upgrade.name;
							} else {
								if (upgradesBuilding.Length > 0) {
									upgradesBuilding += "\n";
								}
								upgradesBuilding += upgrade.name;
							}
						}
						// Set for any counted upgrade listing the part, including ones not yet
						// discovered, which leads to the future-use text below.
						found = true;
					}
				}
			}
		}
		if (upgradesBuilt.Length > 0) {
			descriptionText += ScriptLocalization.Get("Workbench/PartsLockerOverlayCompletes") + "\n<b><i>" + upgradesBuilt + "</i></b>";
		}
		if (upgradesBuilding.Length > 0) {
			if (descriptionText.Length > 0) {
				// A blank line at 150% height separates the two lists.
				descriptionText += "<line-height=150%>\n<line-height=100%>";
			}
			descriptionText += ScriptLocalization.Get("Workbench/PartsLockerOverlayBuilds") + "\n<b><i>" + upgradesBuilding + "</i></b>";
		}
		if (descriptionText.Length == 0) {
			if (found) {
				descriptionText = ScriptLocalization.Get("Workbench/PartsLockerOverlayFutureUse");
			} else {
				descriptionText = ScriptLocalization.Get("Workbench/PartsLockerOverlayNoUse");
			}
		}

		//input indication
		string inputText = string.Empty;
		bool isController = (FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD);
		if (buildMode && canBuild) {
			inputText = "<b>" + (isController ? ScriptLocalization.Get("Workbench/Build") : ScriptLocalization.Get("Workbench/ClickToBuild")) + "</b>";
		} else if (!buildMode && canRecycle) {
			inputText = "<b>" + (isController ? ScriptLocalization.Get("Workbench/Recycle") : ScriptLocalization.Get("Workbench/ClickToRecycle")) + "</b>";
		}

		//list of materials
		string materialsText;
		FL_PlayerInventory playerInventory = upgrades.GetComponent<FL_PlayerInventory>();
		if (buildMode) {
			// Sorted copy by material name so the part's own list keeps its order.
			List<PartItem.ComponentCount> sortedList = new List<PartItem.ComponentCount>(part.constructComponents);
			sortedList.Sort((PartItem.ComponentCount a, PartItem.ComponentCount b) => {
				return string.Compare(a.componentItem.singularName, b.componentItem.singularName);
			});

			materialsText = "<color=#" + ColorUtility.ToHtmlStringRGB(buildMaterialsHeader) + "><i>" + ScriptLocalization.Get("Workbench/PartsLockerOverlayCost") + "</i>";
			foreach (PartItem.ComponentCount cc in sortedList) {
				materialsText += "\n";
				// Despite its name, this is the player's owned count, shown as owned/needed and
				// coloured available when at least the needed amount.
				int amtNeededForJob = playerInventory.getUnitCount(cc.componentItem);
				if (amtNeededForJob >= cc.count) {
					materialsText += "<color=#" + ColorUtility.ToHtmlStringRGB(materialsAvailable) + ">";
				} else {
					materialsText += "<color=#" + ColorUtility.ToHtmlStringRGB(materialsMissing) + ">";
				}
				// The 0.01% line height puts the right-aligned amount on the same visual line as
				// the name.
				materialsText += cc.componentItem.singularName + "<line-height=0.01%>\n<line-height=100%>" + "<align=\"right\">" + amtNeededForJob + "/" + cc.count + "</align>";
			}
		} else {
			List<PartItem.ComponentCount> sortedList = new List<PartItem.ComponentCount>(part.destructComponents);
			sortedList.Sort((PartItem.ComponentCount a, PartItem.ComponentCount b) => {
				return string.Compare(a.componentItem.singularName, b.componentItem.singularName);
			});

			materialsText = "<color=#" + ColorUtility.ToHtmlStringRGB(recycleMaterialsHeader) + "><i>" + ScriptLocalization.Get("Workbench/PartsLockerOverlayBenefit") + "</i>";
			// Every recycle line uses one colour, depending only on whether the player owns at
			// least one of this part.
			bool haveLeastOne = playerInventory.getUnitCount(part) > 0;
			foreach (PartItem.ComponentCount cc in sortedList) {
				materialsText += "\n";
				if (haveLeastOne) {
					materialsText += "<color=#" + ColorUtility.ToHtmlStringRGB(materialsAvailable) + ">";
				} else {
					materialsText += "<color=#" + ColorUtility.ToHtmlStringRGB(materialsMissing) + ">";
				}
				// Recycler trait rounds up: count 3 with a recyclerBonus of 0.5 gives ceil(4.5) =
				// 5.
				int amt = PlayerPersistence.instance.getCharacter().hasTrait(CharacterTrait.Tag.RECYCLER) ? Mathf.CeilToInt((float)cc.count * (1.0f + Character.recyclerBonus)) : cc.count;
				materialsText += cc.componentItem.singularName + "<line-height=0.01%>\n<line-height=100%>" + "<align=\"right\">+" + amt + "</align>";
			}
		}

		//calculate expanded size of overlay
		float descriptionTextHeight = FUI.stringSize(overlayDescriptionFont, descriptionText,
			"workbench-overlay-part-description-" + part.name, descriptionWidth - descriptionPadding * 2f).y;
		float materialsTextHeight = FUI.stringSize(overlayMaterialsFont, materialsText,
			"workbench-overlay-part-materials-" + part.name, materialsWidth - materialsPadding * 2f).y;
		float buildTextHeight = 0f;
		if (inputText != string.Empty) {
			if (isController) {
				buildTextHeight += buildButtonSize - buildButtonSizeTrim;
			} else {
				buildTextHeight += FUI.stringSize(overlayDescriptionFont, inputText,
					"workbench-overlay-buildinput-" + part.name, descriptionWidth - descriptionPadding * 2f).y;
			}
		}

		//upper or lower
		bool isUpper = (y > lowerUpgradeOverlayZone);
		OverlayDisplay theDisplay = isUpper ? upperOverlay : lowerOverlay;

		//starting y display coords
		float animPhase = 1f - overlayAlpha;
		// Cubic ease: overlayAlpha 0.5 gives animPhase 0.125, so most of the slide happens early
		// in the fade-in.
		animPhase = animPhase * animPhase * animPhase;
		float reference = y + animPhase * overlayAnimInner * (isUpper ? -1 : 1);
		float dispY, dispTopMaterialsY, dispBottomMaterialsY, dispMaterialsEndY;
		float dispTopDescriptionY, dispDescriptionTextTopY, dispDescriptionTextBottomY, dispBottomDescriptionY;
		float dispBuildTopY, dispBuildBottomY;
		// Upper layout builds from the tile toward smaller y: materials panel first, then the
		// description panel past it. Lower layout mirrors this, with the description nearest the
		// tile.
		if (isUpper) {
			dispMaterialsEndY = reference - theDisplay.materialsVerticalMargin;
			dispBottomMaterialsY = dispMaterialsEndY - theDisplay.materialsBottomPadding;
			dispTopMaterialsY = dispBottomMaterialsY - materialsTextHeight;
			dispY = dispTopMaterialsY - theDisplay.materialsTopPadding;
			
			// The outer offset is added only to the gap between the panels, so the far panel
			// slides in from further away.
			dispBottomDescriptionY = dispY - theDisplay.descriptionVerticalMargin - animPhase * overlayAnimOuter;
			dispBuildBottomY = dispBottomDescriptionY - theDisplay.descriptionBottomPadding;
			dispBuildTopY = dispBuildBottomY - buildTextHeight;
			dispDescriptionTextBottomY = dispBuildTopY;
			dispDescriptionTextTopY = dispDescriptionTextBottomY - descriptionTextHeight;
			dispTopDescriptionY = dispDescriptionTextTopY - theDisplay.descriptionTopPadding;
		} else {
			dispTopDescriptionY = reference + theDisplay.descriptionVerticalMargin;
			dispDescriptionTextTopY = dispTopDescriptionY + theDisplay.descriptionTopPadding;
			dispDescriptionTextBottomY = dispDescriptionTextTopY + descriptionTextHeight;
			dispBuildTopY = dispDescriptionTextBottomY;
			dispBuildBottomY = dispBuildTopY + buildTextHeight;
			dispBottomDescriptionY = dispBuildBottomY + theDisplay.descriptionBottomPadding;
			dispY = dispBottomDescriptionY + theDisplay.materialsVerticalMargin + animPhase * overlayAnimOuter;
			dispTopMaterialsY = dispY + theDisplay.materialsTopPadding;
			dispBottomMaterialsY = dispTopMaterialsY + materialsTextHeight;
			dispMaterialsEndY = dispBottomMaterialsY + theDisplay.materialsBottomPadding;
		}

		//display materials
		FUI.draw9Slice(theDisplay.materialsBackground, x, (dispY + dispMaterialsEndY) * 0.5f, Color.white, materialsWidth, dispMaterialsEndY - dispY);
		float dispMaterialsMinX = x - materialsWidth * 0.5f + materialsPadding;
		float dispMaterialsMaxX = x + materialsWidth * 0.5f - materialsPadding;
		float dispDescriptionX = (dispMaterialsMinX + dispMaterialsMaxX) * 0.5f;
		float dispMaterialsWidth = dispMaterialsMaxX - dispMaterialsMinX;
		FUI.drawString(overlayMaterialsFont, materialsText, "parts-locker-overlay-materials-" + part.name,
			dispDescriptionX, (dispTopMaterialsY + dispBottomMaterialsY) * 0.5f,
			dispMaterialsWidth, dispBottomMaterialsY - dispTopMaterialsY);

		//display description
		FUI.draw9Slice(theDisplay.descriptionBackground, x, (dispTopDescriptionY + dispBottomDescriptionY) * 0.5f, Color.white,
			descriptionWidth, dispBottomDescriptionY - dispTopDescriptionY);
		FUI.drawString(overlayDescriptionFont, descriptionText, "parts-locker-overlay-description-" + part.name,
			x, (dispDescriptionTextTopY + dispDescriptionTextBottomY) * 0.5f, descriptionWidth - descriptionPadding * 2f, dispDescriptionTextBottomY - dispDescriptionTextTopY);
		
		//display build/recycle input
		if (inputText != string.Empty) {
			if (isController) {
				Texture controllerPrompt = FUI.getInstance().controllerPromptsPrefab.getPromptTexture("Accept1");

				// Icon and text are centred as one block: the icon sits at the block's left edge,
				// and the text starts half a button right of x.
				float textWidth = buildButtonSize + FUI.stringSize(overlayBuildInputFont, inputText, "workbench-overlay-build-input-controller-" + part.name).x;
				FUI.drawTexture(controllerPrompt, x - textWidth * 0.5f + buildButtonSize * 0.5f, (dispBuildTopY + dispBuildBottomY) * 0.5f, Color.white, buildButtonSize, buildButtonSize);
				FUI.drawString(overlayBuildInputFont, inputText, "workbench-overlay-build-input-controller-" + part.name,
					x + buildButtonSize * 0.5f, (dispBuildTopY + dispBuildBottomY) * 0.5f, textWidth - buildButtonSize, dispBuildBottomY - dispBuildTopY);
			} else {
				FUI.drawString(overlayDescriptionFont, inputText, "workbench-overlay-build-input-" + part.name,
					x, (dispBuildTopY + dispBuildBottomY) * 0.5f, descriptionWidth - descriptionPadding * 2f, dispBuildBottomY - dispBuildTopY);
			}
		}
	}

	/// <summary>
	/// True only for a known, owned part that no counted upgrade lists; unknown or unowned parts
	/// return false.
	/// </summary>
	public bool haveAndIsUseless() {
		if (part == null || !isKnown || count == 0) {
			return false;
		}

		Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
		bool found = false;
		foreach (Upgrade upgrade in upgrades.upgrades) {
			if (upgrade.state.phase != Upgrade.State.Phase.BUILT && !upgrade.hidden && !upgrade.isDisabled()) {
				foreach (PartItem upgradePartItem in upgrade.parts) {
					if (upgradePartItem == part) {
						found = true;
					}
				}
			}
		}

		return !found;
	}

	/// <summary>
	/// Hides the highlight and overlay at once; they return only after a later draw reports hover
	/// again.
	/// </summary>
	public void clearHover() {
		hoverAlpha = 0f;
		overlayAlpha = 0f;
		underCursor = false;
	}
}
