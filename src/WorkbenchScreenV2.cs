/*
 * Draws and drives the workbench page, which has two halves: an upgrade grid with a
 * progress-upgrade column (plain or locate mode), and a parts locker (browse or recycle mode).
 * Start buckets every visible upgrade and part into pre-instantiated element grids, with a main
 * group and an extra group for each half. After that, LateUpdate runs every frame. It updates the
 * elements, draws the half chosen by state, then the shared next-page button, overlays and the
 * upgrade animation. Buttons call setState to switch modes. setState plays the audio for each mode
 * and restarts the border slide-in whenever the view crosses between the two halves. The confirm
 * methods park a pending build and open a modal panel, which is drawn over an input-locked
 * workbench.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using I2.Loc;
using TMPro;
using System;

public class WorkbenchScreenV2 : MonoBehaviour, IPageNavigateListener
{
	/// <summary>
	/// Assigned in Start and cleared in OnDisable only if it still points at this object, so a
	/// newer screen's registration is not wiped.
	/// </summary>
	public static WorkbenchScreenV2 instance;

	/// <summary>
	/// 0 shows the main upgrade grid and 1 the extra grid. drawWorkbench forces it back to 0
	/// whenever there are no extra upgrades.
	/// </summary>
	public int upgradesGroupIndex;
	/// <summary>
	/// 0 shows the main parts list and 1 the extra parts list. drawPartsLocker changes it together
	/// with partElements and refreshPartsState.
	/// </summary>
	public int partsGroupIndex;
	/// <summary>
	/// Starts at WORKBENCH, the enum's zero value. Change it through setState so that audio and the
	/// border animation follow the change.
	/// </summary>
	State state;
	ConfirmState confirmState;
	/// <summary>
	/// Seconds spent in the current half of the page. It only grows while the page is not
	/// scrolling, and it feeds the border slide-in curve in drawWorkbench and drawSilhouette.
	/// </summary>
	float stateTime;

	[HideInInspector]
	public PageManager pageManager;

	[Header("Workbench")]
	public TextMeshPro workbenchTitleFont;
	public string showWorkbenchAudio;

	/// <summary>
	/// Grid size in cells, truncated to int. Each upgrade's workbenchPosition must fall inside it,
	/// or Start indexes outside the arrays.
	/// </summary>
	public Vector2 upgradeMainCount;
	public FUI.BoxMargin upgradeMainMargin;

	public Texture openPartsIllustration;
	public Vector2 openPartsButtonOffset;

	public Color workbenchBackground;
	public BackgroundCorneredSilhouette workbenchSilhouette;

	public UpgradeElementV2 upgradePrefab;
	public float lowerUpgradeOverlayZone;

	public List<Rect> upgradeGroupRects;
	public Vector2 upgradeGroupPadding;
	public Color upgradeGroupColor;

	[Header("Workbench Progress Area")]
	public int upgradeProgressCount;
	public UpgradeElementV2 progressPrefab;
	public float progressDrop;
	public Texture progressBackgroundTop;
	public Texture progressBackgroundBottom;

	public TextMeshPro progressTitleFont;
	public FUI.BoxMargin progressTitleMargin;

	public Color progressDetailBackground;
	public FUI.BoxMargin progressDetailBackgroundMargin;
	public TextMeshPro progressDetailFont;
	public FUI.BoxMargin progressDetailMargin;

	[Header("Locate Mode")]
	public Texture activateLocateBackground;

	public Color activateLocateHighlight;
	public Color activateLocateShadow;
	public Color deactivateLocateHighlight;
	public Color deactivateLocateShadow;

	public TextMeshPro workbenchTitleLocateFont;
	public string showLocateAudio;
	public Texture locateTitleOverlay;
	public float locateTitleOverlayDrop;
	public float locateTitleOverlayTime;

	public Color locateProfileHighlight;
	public Color locateProfileShadow;
	public Color locateBackground;
	public Color locateUpgradeGroupColor;

	[HideInInspector]
	public bool newLocateTarget;

	[Header("Upgrade Confirm")]
	public Color confirmationDarken;
	public Color confirmationPanel;
	public Vector2 confirmationPanelSize;
	public TextMeshPro confirmationFont;
	public Vector2 confirmationCancelButtonOffset;
	public Vector2 confirmationConfirmButtonOffset;

	[Header("Parts Locker")]
	public TextMeshPro partsLockerTitleFont;
	public TextMeshPro partsLockerRecycleTitleFont;
	public Texture recycleTitleOverlay;
	public float recycleTitleOverlayDrop;
	public float recycleTitleOverlayTime;
	public string showPartsLockerAudio;

	public string recycleModeStart;
	public string recycleModeEnd;

	public Texture backToWorkbenchIllustration;
	public Vector2 backToWorkbenchButtonOffset;

	public Color partsLockerBackground;
	public Color partsLockerRecycleBackground;
	public Color partsProfileHighlight;
	public Color partsProfileShadow;
	public Color partsRecycleProfileHighlight;
	public Color partsRecycleProfileShadow;

	public BackgroundStripSilhouette partsLockerSilhouette;

	public Texture recycleToggleBackground;
	public Vector2 recycleToggleOffset;
	public Color activateRecycleHighlight;
	public Color activateRecycleShadow;
	public Color deactivateRecycleHighlight;
	public Color deactivateRecycleShadow;

	public PartElementV2 partPrefab;
	/// <summary>
	/// One entry per row, giving how many part slots that row holds. The total number of slots caps
	/// how many parts each group can show.
	/// </summary>
	public List<int> partRowWidths;
	public FUI.BoxMargin partsMargin;

	[Header("Groups")]
	public Vector2 nextGroupOffset;
	public Vector2 previousGroupOffset;
	public Vector2 nextPartsGroupOffset;

	[Header("Build Hint")]
	public Texture buildHintBackground;
	public Vector2 buildHintBackgroundOffset;
	public Texture buildHintForeground;
	public Vector2 buildHintForegroundOffset;

	public float buildHintAnimSpeed;
	public float buildHintAnimScale;

	[Header("Upgrade Anim")]
	public GameObject upgradeAnim;

	public Vector2 upgradeAnimSize;
	public FUI.BoxMargin upgradeAnimArea;

	public AnimationCurve upgradeAnimPosCurve;

	[HideInInspector]
	public RectTransform upgradeAnimRectTransform;
	[HideInInspector]
	public Animation upgradeAnimAnimation;
	[HideInInspector]
	public float upgradeAnimStartTime;
	public Material upgradeAnimBackground;

	[Header("Misc")]
	public float titleDrop;
	public float titleOverlayOffscreenDrop;
	public Texture nextPageIllustration;
	public Vector2 nextPageButtonOffset;
	public float borderAnimTime;
	public float borderAnimDistance;

	[HideInInspector]
	public ProfileDisplay profile;

	/// <summary>
	/// Points at either mainUpgradeElements or extraUpgradeElements, whichever group is on screen.
	/// Cells with no upgrade stay null.
	/// </summary>
	UpgradeElementV2[,] currentUpgradeElements;
	UpgradeElementV2[,] mainUpgradeElements;
	UpgradeElementV2[,] extraUpgradeElements;
	/// <summary>
	/// Indexed by workbenchPosition.y of progress upgrades, with upgradeProgressCount entries.
	/// </summary>
	UpgradeElementV2[] progressUpgradeElements;
	/// <summary>
	/// Aliases either allMainUpgradeElements or allExtraUpgradeElements. Start adds the progress
	/// elements through this alias, so they live in the main list only.
	/// </summary>
	List<UpgradeElementV2> allUpgradeElements;
	List<UpgradeElementV2> allMainUpgradeElements;
	List<UpgradeElementV2> allExtraUpgradeElements;
	/// <summary>
	/// Number of distinct grid cells holding an extra upgrade whose DLC is enabled. When it is
	/// zero, the group buttons for both upgrades and parts are hidden.
	/// </summary>
	int extraUpgradeCount;

	/// <summary>
	/// Widest entry of partRowWidths. It is the column divisor for part spacing.
	/// </summary>
	int maxPartRowWidth;
	/// <summary>
	/// Number of rows in partRowWidths. It is the row divisor for part spacing.
	/// </summary>
	int maxPartColumnHeight;

	/// <summary>
	/// Aliases mainPartElements or extraPartElements, whichever group is on screen. Everything that
	/// draws or refreshes parts uses only this list.
	/// </summary>
	List<PartElementV2> partElements;
	List<PartElementV2> mainPartElements;
	List<PartElementV2> extraPartElements;

	/// <summary>
	/// Fade values from 0 to 1 for the two title overlays. Each ramps toward 1 while its mode is
	/// active and back to 0 otherwise, over its own overlay time.
	/// </summary>
	float recycleTitleOverlayAlpha;
	float locateTitleOverlayAlpha;

	UpgradeElementV2 upgradeElementToConfirm;
	Upgrade upgradeToConfirm;
	PartItem partToConfimUseOf;

	/// <summary>
	/// True if any element reported it was animating during the last update pass. A change from
	/// true to false notifies the campaign dialog once.
	/// </summary>
	bool animating;

	/// <summary>
	/// Seconds of lockout left. LateUpdate counts it down to zero, and addAnimLockout adds to it.
	/// </summary>
	float animLockout;

	/// <summary>
	/// Set by onArriveAt and consumed at the end of the next LateUpdate that gets past its
	/// early-return checks. The arrival notice therefore fires after a full frame has been drawn.
	/// </summary>
	bool pendingArrivalNotification;

	void Start()
	{
		// Registered before anything else so that elements created below can reach the screen
		// through instance.
		instance = this;

		pageManager = GetComponent<PageManager>();
		// LateUpdate calls pageManager.draw itself, in the middle of this screen's own draw order,
		// so the page manager must not also draw on its own.
		pageManager.drawsSelf = false;
		if(upgradeAnim != null)
		{
			upgradeAnimRectTransform = upgradeAnim.GetComponent<RectTransform>();
			upgradeAnimAnimation = upgradeAnim.GetComponent<Animation>();
		}

		// Each cell gets a list, because several upgrades can share one workbenchPosition. They
		// are collected into one element for that cell.
		List<Upgrade>[,] mainUpgrades = new List<Upgrade>[(int)upgradeMainCount.x, (int)upgradeMainCount.y];
		List<Upgrade>[,] extraUpgrades = new List<Upgrade>[(int)upgradeMainCount.x, (int)upgradeMainCount.y];
		List<Upgrade>[] progressUpgrades = new List<Upgrade>[upgradeProgressCount];
		Upgrades upgrades = PlayerPersistence.instance.GetComponent<Upgrades>();
		// Hidden and disabled upgrades are skipped. Progress upgrades are bucketed by y only.
		// Extra upgrades are kept only when their DLC is enabled. Everything else goes to the main
		// grid.
		extraUpgradeCount = 0;
		foreach(Upgrade upgrade in upgrades.upgrades)
		{
			if(!upgrade.hidden && !upgrade.isDisabled())
			{
				if(upgrade.isProgress)
				{
					if(progressUpgrades[(int)upgrade.workbenchPosition.y] == null)
					{
						progressUpgrades[(int)upgrade.workbenchPosition.y] = new List<Upgrade>();
					}
					progressUpgrades[(int)upgrade.workbenchPosition.y].Add(upgrade);
				}
				else if(upgrade.isExtra)
				{
					if(Campaign.isDLCEnabled(upgrade.dlc))
					{
						if(extraUpgrades[(int)upgrade.workbenchPosition.x, (int)upgrade.workbenchPosition.y] == null)
						{
							extraUpgrades[(int)upgrade.workbenchPosition.x, (int)upgrade.workbenchPosition.y] = new List<Upgrade>();
							// Counted only when a cell's list is first created. For example, three
							// extra upgrades in two cells give a count of 2.
							extraUpgradeCount++;
						}
						extraUpgrades[(int)upgrade.workbenchPosition.x, (int)upgrade.workbenchPosition.y].Add(upgrade);
					}
				}
				else
				{
					if(mainUpgrades[(int)upgrade.workbenchPosition.x, (int)upgrade.workbenchPosition.y] == null)
					{
						mainUpgrades[(int)upgrade.workbenchPosition.x, (int)upgrade.workbenchPosition.y] = new List<Upgrade>();
					}
					mainUpgrades[(int)upgrade.workbenchPosition.x, (int)upgrade.workbenchPosition.y].Add(upgrade);
				}
			}
		}

		// One element per occupied cell. Empty cells stay null, so every later loop over the grids
		// checks for null.
		allMainUpgradeElements = new List<UpgradeElementV2>();
		mainUpgradeElements = new UpgradeElementV2[(int)upgradeMainCount.x, (int)upgradeMainCount.y];
		for(int i = 0; i < upgradeMainCount.x; i++)
		{
			for(int j = 0; j < upgradeMainCount.y; j++)
			{
				if(mainUpgrades[i, j] != null)
				{
					UpgradeElementV2 upgradeElement = GameObject.Instantiate(upgradePrefab, transform);
					mainUpgradeElements[i, j] = upgradeElement;
					allMainUpgradeElements.Add(upgradeElement);
					upgradeElement.init(mainUpgrades[i, j], i, j);
				}
			}
		}

		allExtraUpgradeElements = new List<UpgradeElementV2>();
		extraUpgradeElements = new UpgradeElementV2[(int)upgradeMainCount.x, (int)upgradeMainCount.y];
		for(int j = 0; j < upgradeMainCount.x; j++)
		{
			for(int k = 0; k < upgradeMainCount.y; k++)
			{
				if(extraUpgrades[j, k] != null)
				{
					UpgradeElementV2 upgradeElement = GameObject.Instantiate(upgradePrefab, transform);
					extraUpgradeElements[j, k] = upgradeElement;
					allExtraUpgradeElements.Add(upgradeElement);
					upgradeElement.init(extraUpgrades[j, k], j, k);
				}
			}
		}

		// From here on, allUpgradeElements is the same list object as allMainUpgradeElements. The
		// progress elements added below go into the main list, and the sort reorders it.
		allUpgradeElements = allMainUpgradeElements;
		currentUpgradeElements = mainUpgradeElements;

		// A progress element is created for every slot, even when no progress upgrade uses that y.
		// In that case init receives a null list.
		progressUpgradeElements = new UpgradeElementV2[upgradeProgressCount];
		for(int i = 0; i < upgradeProgressCount; i++)
		{
			UpgradeElementV2 upgradeElement = GameObject.Instantiate(progressPrefab, transform);
			progressUpgradeElements[i] = upgradeElement;
			allUpgradeElements.Add(upgradeElement);
			upgradeElement.init(progressUpgrades[i], 0, 0);
		}

		// Sets the order in which LateUpdate updates the elements and drawWorkbenchOverlay draws
		// their hints and overlays.
		allUpgradeElements.Sort((UpgradeElementV2 element1, UpgradeElementV2 element2) =>
			{
				return element1.animOrderCompareTo(element2);
			}
		);

		// Links each main-grid element to the element whose base upgrade's internalName matches
		// the first entry of its prerequisites. Only prerequisites[0] is checked, and only
		// main-grid elements are searched, because currentUpgradeElements is still the main grid
		// here.
		foreach(UpgradeElementV2 upgradeElementA in currentUpgradeElements)
		{
			if(upgradeElementA != null && upgradeElementA.baseUpgrade != null && upgradeElementA.baseUpgrade.prerequisites != null && upgradeElementA.baseUpgrade.prerequisites.Count > 0)
			{
				foreach(UpgradeElementV2 upgradeElementB in currentUpgradeElements)
				{
					if(upgradeElementB != null && upgradeElementB.baseUpgrade != null && upgradeElementA.baseUpgrade.prerequisites != null && upgradeElementA.baseUpgrade.prerequisites.Count > 0 && upgradeElementB.baseUpgrade.internalName == upgradeElementA.baseUpgrade.prerequisites[0])
					{
						upgradeElementA.preqrequisite = upgradeElementB;
						break;
					}
				}
			}
		}

		// Main and extra parts are split before the list is sorted. The grid positions given to
		// init are later overwritten by refreshPartsState, which places elements by its own sort.
		List<PartItem> partsUsedByGame = upgrades.getPartsUsedByGame();
		List<PartItem> extraParts = partsUsedByGame.FindAll(x => x.isExtra());
		List<PartItem> mainParts = partsUsedByGame.FindAll(x => !x.isExtra());

		mainPartElements = new List<PartElementV2>();
		partsUsedByGame.Sort(new PartItem.NameComparer());

		// Every slot gets an element. Parts past the slot count are not shown, and spare slots
		// hold a null part. For example, widths 5,5,4 give 14 slots: with 16 parts the last 2 are
		// dropped, and with 10 parts four slots are empty.
		maxPartRowWidth = 0;
		maxPartColumnHeight = partRowWidths.Count;

		int part = 0;
		for(int i = 0; i < maxPartColumnHeight; i++)
		{
			for(int j = 0; j < partRowWidths[i]; j++)
			{
				PartElementV2 element = GameObject.Instantiate(this.partPrefab, transform);

				if(part < mainParts.Count)
				{
					element.init(mainParts[part], j, i);

					part++;
				}
				else
				{
					element.init(null, j, i);
				}

				mainPartElements.Add(element);
			}

			maxPartRowWidth = Mathf.Max(maxPartRowWidth, partRowWidths[i]);
		}

		// The extra parts fill an identically shaped grid, so both groups have the same element
		// count and refreshPartsState can place either one.
		extraPartElements = new List<PartElementV2>();
		part = 0;
		for(int i = 0; i < maxPartColumnHeight; i++)
		{
			for(int j = 0; j < partRowWidths[i]; j++)
			{
				PartElementV2 element = GameObject.Instantiate(this.partPrefab, transform);

				if(part < extraParts.Count)
				{
					element.init(extraParts[part], j, i);

					part++;
				}
				else
				{
					element.init(null, j, i);
				}

				extraPartElements.Add(element);
			}

			maxPartRowWidth = Mathf.Max(maxPartRowWidth, partRowWidths[i]);
		}

		partElements = mainPartElements;

		// Runs once here so the first frame already shows known state and sorted placement.
		refreshPartsState();
	}

	void OnDisable()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// All screen drawing happens here, once per frame. The order fixes layering: workbench or
	/// locker, then the next-page button, then overlays, recycling effects and the upgrade
	/// animation on top.
	/// </summary>
	protected void LateUpdate()
	{
		// Nothing is drawn while scenes are still loading, or when the page has scrolled two or
		// more pages away.
		if(!PageManager.master.allScenesLoaded
		  || (LoadScreen.hasInstance && LoadScreen.instance.isLoading)
		  || (pageManager != null && Mathf.Abs(pageManager.scroll) >= 2f))
		{
			return;
		}

		// The border slide-in waits until the page has stopped scrolling, so it is not used up
		// during the page transition.
		if(pageManager.scroll == 0f)
		{
			stateTime += Time.deltaTime;
		}

		// With recycleTitleOverlayTime at 0.5 the alpha moves by 2 per second, so it goes from 0
		// to 1 in half a second, clamped at both ends.
		if(state == State.RECYCLING)
		{
			recycleTitleOverlayAlpha = Mathf.Min(recycleTitleOverlayAlpha + Time.deltaTime / recycleTitleOverlayTime, 1f);
		}
		else
		{
			recycleTitleOverlayAlpha = Mathf.Max(recycleTitleOverlayAlpha - Time.deltaTime / recycleTitleOverlayTime, 0f);
		}

		if(state == State.LOCATE)
		{
			locateTitleOverlayAlpha = Mathf.Min(locateTitleOverlayAlpha + Time.deltaTime / locateTitleOverlayTime, 1f);
		}
		else
		{
			locateTitleOverlayAlpha = Mathf.Max(locateTitleOverlayAlpha - Time.deltaTime / locateTitleOverlayTime, 0f);
		}

		animLockout = Mathf.Max(animLockout - Time.deltaTime, 0f);

		// Elements are updated only in workbench and locate modes. While confirming or in the
		// parts locker, animating falls to false, which can fire the finished-animating notice.
		bool wasAnimating = animating;
		animating = false;

		if(state == State.WORKBENCH || state == State.LOCATE)
		{
			foreach(UpgradeElementV2 element in allUpgradeElements)
			{
				if(element != null)
				{
					element.manualUpdate();
					animating |= element.isAnimating();
				}
			}
		}

		if(wasAnimating && !animating)
		{
			CampaignDialog.instance.onWorkbenchFinishedAnimating();
		}

		// The animation object is visible only while its clip plays. The block further down reads
		// this flag to draw its backdrop.
		upgradeAnimRectTransform.gameObject.SetActive(upgradeAnimAnimation.isPlaying);

		// Profile colours follow the current mode. Workbench and confirm copy the profile prefab's
		// own colours back, undoing any mode tint.
		profile = pageManager.getProfileDisplay();
		profile.setWorkbenchV2Parent(this);
		switch(state)
		{
			case State.WORKBENCH:
			case State.WORKBENCH_CONFIRM:
			{
				profile.highlightColor = pageManager.profilePrefab.highlightColor;
				profile.shadowColor = pageManager.profilePrefab.shadowColor;
				break;
			}
			case State.LOCATE:
			{
				profile.highlightColor = locateProfileHighlight;
				profile.shadowColor = locateProfileShadow;
				break;
			}
			case State.PARTS:
			{
				profile.highlightColor = partsProfileHighlight;
				profile.shadowColor = partsProfileShadow;
				break;
			}
			case State.RECYCLING:
			{
				profile.highlightColor = partsRecycleProfileHighlight;
				profile.shadowColor = partsRecycleProfileShadow;
				break;
			}
		}

		// Passes false while the workbench grid is animating, or while the confirm panel is open.
		pageManager.draw((state != State.WORKBENCH || !isAnimating()) && state != State.WORKBENCH_CONFIRM);

		switch(state)
		{
			case State.WORKBENCH:
			case State.LOCATE:
			{
				drawWorkbench();
				break;
			}
			// The workbench is drawn with input locked, so its buttons cannot be clicked behind
			// the modal. The confirm panel is then drawn unlocked on top.
			case State.WORKBENCH_CONFIRM:
			{
				FUI.setInputLock(true);
				drawWorkbench();
				FUI.setInputLock(false);

				drawUpgradeConfirm();
				break;
			}
			case State.PARTS:
			case State.RECYCLING:
			{
				drawPartsLocker();
				break;
			}
		}

		// Same middle region as drawWorkbench computes. The lower recycling effects are clipped to
		// it so they stay inside the content area.
		float middleLeft = pageManager.getProfileDisplay().width + FUI.gutter * 4f;
		float middleRight = FUI.width - nextPageIllustration.width - FUI.gutter * 4f;
		float middleBottom = FUI.gutter * 0.5f;
		float middleTop = FUI.height - FUI.gutter * 0.5f;
		float middleX = (middleLeft + middleRight) * 0.5f;

		FUI.setClipRect(middleX, (middleBottom + middleTop) * 0.5f,
						middleRight - middleLeft, middleTop - middleBottom);

		foreach(PartElementV2 element in partElements)
		{
			element.drawRecyclingEffectsLower();
		}

		FUI.clearClipRect();

		FUI.drawGutter(FUI.width - FUI.gutter * 3f - nextPageIllustration.width * 0.5f,
					   FUI.height - FUI.gutter * 0.5f - nextPageIllustration.height * 0.5f,
					   nextPageIllustration.width + FUI.gutter * 2f, nextPageIllustration.height + FUI.gutter * 2f);

		FUI.drawTexture(nextPageIllustration,
						FUI.width - FUI.gutter * 3f - nextPageIllustration.width * 0.5f,
						FUI.height - FUI.gutter * 0.5f - nextPageIllustration.height * 0.5f);

		PageManager nextPage = pageManager.getNext();
		if(nextPage != null)
		{
			// The next-page button is disabled while confirming or while upgrades animate, so the
			// page cannot change mid-animation.
			if(FUI.drawButton(nextPage.getNextLabel(), nextPage.getNextSubLabel(),
							  FUI.width - FUI.gutter * 3f + nextPageButtonOffset.x,
							  FUI.height - FUI.gutter * 0.5f + nextPageButtonOffset.y,
							  1f, 1f,
							  null, state != State.WORKBENCH_CONFIRM && !isAnimating(),
							  null, null, null, null, "Next Page"))
			{
				pageManager.onNextButton();
			}
		}

		switch(state)
		{
			case State.WORKBENCH:
			case State.LOCATE:
			{
				drawWorkbenchOverlay();
				break;
			}
			case State.PARTS:
			case State.RECYCLING:
			{
				drawPartsLockerOverlay();
				break;
			}
		}

		foreach(PartElementV2 element in partElements)
		{
			element.drawRecyclingEffectsUpper();
		}

		FUI.setInputLock(false);

		// Draws a backdrop behind the animation. Its alpha is the elapsed fraction of the clip, so
		// it fades in from 0 to 1 over one clip length. The rect's local position is shifted by
		// half of 1920×1080 and its y flipped to get FUI coordinates.
		if(upgradeAnim.gameObject.activeSelf)
		{
			float phase = (Time.time - upgradeAnimStartTime) / upgradeAnimAnimation.clip.length;
			Vector3 position = upgradeAnimRectTransform.localPosition;
			Color color = Color.white;

			// max(1920, 1080) × 2 = 3840, a square large enough to cover the whole screen from any
			// centre point.
			float scale = Mathf.Max(1920f, 1080f) * 2f;

			color.a = phase;
			FUI.drawMaterial(upgradeAnimBackground, position.x + 960f, 540f - position.y, color, scale, scale);

			Vector3 scale3d = upgradeAnimRectTransform.localScale;
			FUI.drawGutter(position.x + 960f, 540f - position.y, upgradeAnimSize.x * scale3d.x + FUI.gutter * 2f, upgradeAnimSize.y * scale3d.y + FUI.gutter * 2f);
			FUI.uncutout(FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height);
		}

		if(pendingArrivalNotification)
		{
			CampaignDialog.instance.onArriveAtWorkbench();
			pendingArrivalNotification = false;
		}
	}

	public State getState()
	{
		return state;
	}

	/// <summary>
	/// Lays out and draws the upgrade grid, the progress column and the title, and handles their
	/// buttons. Mode changes from the locate toggle are held in locateActive and applied only at
	/// the end, after the whole frame is drawn. The parts-locker button wins if both are pressed.
	/// </summary>
	public void drawWorkbench()
	{
		float left = pageManager.getProfileDisplay().width + FUI.gutter * 4f;
		float right = FUI.width - nextPageIllustration.width - FUI.gutter * 4f;
		float bottom = FUI.gutter * 0.5f;
		float top = FUI.height - FUI.gutter * 0.5f;
		float middleX = (left + right) * 0.5f;

		FUI.setClipRect(middleX, (bottom + top) * 0.5f, right - left, top - bottom);

		FUI.drawColor(state == State.LOCATE ? locateBackground : workbenchBackground, (left + right) * 0.5f, (bottom + top) * 0.5f, right - left, top - bottom);

		drawSilhouette(workbenchSilhouette, left, right, bottom, top);

		bool locateActive = state == State.LOCATE;
		// The locate toggle exists only once the MonsterScan upgrade is level 1 or more. It uses
		// recycleToggleOffset, so it sits in the same place as the recycling toggle in the locker.
		if(PlayerPersistence.instance.GetComponent<Upgrades>().getLevel("MonsterScan") >= 1)
		{
			if(state == State.WORKBENCH || state == State.WORKBENCH_CONFIRM)
			{
				FUI.beginColorize(activateLocateHighlight, activateLocateShadow);
				FUI.drawTexture(activateLocateBackground, left + activateLocateBackground.width * 0.5f, bottom + activateLocateBackground.height * 0.5f);
				FUI.endColorize();

				if(FUI.drawButton("Workbench/ActivateLocateButtonTop", "Workbench/ActivateLocateButtonBottom",
								  left + recycleToggleOffset.x,
								  bottom + recycleToggleOffset.y,
								  0f, 0f,
								  null, true, null, null, null, null, "Left Menu toggle"))
				{
					locateActive = true;
				}
			}
			else
			{
				FUI.beginColorize(deactivateLocateHighlight, deactivateLocateShadow);
				FUI.drawTexture(activateLocateBackground, left + activateLocateBackground.width * 0.5f, bottom + activateLocateBackground.height * 0.5f);
				FUI.endColorize();

				if(FUI.drawButton("Workbench/ExitLocateButtonTop", "Workbench/ExitLocateButtonBottom",
								  left + recycleToggleOffset.x,
								  bottom + recycleToggleOffset.y,
								  0f, 0f,
								  null, true, null, null, null, null, "Left Menu toggle"))
				{
					locateActive = false;
				}
			}
		}

		// Switching groups swaps both the grid used for layout and the list used for update and
		// overlays.
		if(extraUpgradeCount > 0)
		{
			switch(upgradesGroupIndex)
			{
				case 0:
				{
					if(FUI.drawButton("Workbench/NextGroupButton", "Workbench/NextGroupButton",
									  right + nextGroupOffset.x,
									  top + nextGroupOffset.y,
									  1f, 1f,
									  null, true, null, null, null, null, "Cancel"))
					{
						upgradesGroupIndex = 1;
						allUpgradeElements = allExtraUpgradeElements;
						currentUpgradeElements = extraUpgradeElements;
					}
					break;
				}
				case 1:
				{
					if(FUI.drawButton("Workbench/PreviousGroupButton", "Workbench/PreviousGroupButton",
									  left + previousGroupOffset.x,
									  top + previousGroupOffset.y,
									  0f, 1f,
									  null, true, null, null, null, null, "Cancel"))
					{
						upgradesGroupIndex = 0;
						allUpgradeElements = allMainUpgradeElements;
						currentUpgradeElements = mainUpgradeElements;
					}
					break;
				}
			}
		}
		else
		{
			upgradesGroupIndex = 0;
			allUpgradeElements = allMainUpgradeElements;
			currentUpgradeElements = mainUpgradeElements;
		}

		// The grid is spread evenly between the inset edges. For example, left 100, right 900 and
		// 5 columns put column 2 at 100 + 800 × 2 / 4 = 500. A dimension of 1 would make the
		// divisor zero.
		left += upgradeMainMargin.left;
		right -= upgradeMainMargin.right;
		bottom += upgradeMainMargin.top;
		top -= upgradeMainMargin.bottom;

		for(int i = 0; i < upgradeMainCount.x; i++)
		{
			for(int j = 0; j < upgradeMainCount.y; j++)
			{
				if(currentUpgradeElements[i, j] != null)
				{
					currentUpgradeElements[i, j].setPosition(left + (right - left) * i / (upgradeMainCount.x - 1), bottom + (top - bottom) * j / (upgradeMainCount.y - 1));
				}
			}
		}

		// Prerequisite links are drawn before any element, so the elements cover the connecting
		// lines. Locate mode leaves the links out.
		if(state == State.WORKBENCH || state == State.WORKBENCH_CONFIRM)
		{
			for(int i = 0; i < upgradeMainCount.x; i++)
			{
				for(int j = 0; j < upgradeMainCount.y; j++)
				{
					if(currentUpgradeElements[i, j] != null)
					{
						currentUpgradeElements[i, j].drawPrerequisiteConnection();
					}
				}
			}
		}

		for(int i = 0; i < upgradeMainCount.x; i++)
		{
			for(int j = 0; j < upgradeMainCount.y; j++)
			{
				if(currentUpgradeElements[i, j] != null)
				{
					currentUpgradeElements[i, j].draw();
				}
			}
		}

		// Switches to the narrow progress column between the parts-locker illustration and the
		// next-page illustration.
		left = FUI.width - nextPageIllustration.width - FUI.gutter * 3f;
		right = FUI.width - FUI.gutter * 3f;
		bottom = openPartsIllustration.height + FUI.gutter * 1.5f;
		top = FUI.height - nextPageIllustration.height - FUI.gutter * 1.5f;

		FUI.setClipRect((left + right) * 0.5f, (bottom + top) * 0.5f, right - left, top - bottom);

		FUI.drawColor(state == State.LOCATE ? locateBackground : workbenchBackground, (left + right) * 0.5f, (bottom + top) * 0.5f, right - left, top - bottom);

		FUI.setClipRect((left + right) * 0.5f, (bottom + top) * 0.5f, right - left, top - bottom);

		// Ease-out of the cubic form (1 − t/T)³. With borderAnimTime 0.5 and stateTime 0.25 this
		// gives 0.125 × borderAnimDistance of displacement, and 0 once T is reached.
		float stateProgress = Mathf.Min(stateTime / borderAnimTime, 1f);
		stateProgress = Mathf.Pow(1f - stateProgress, 3f);
		float borderTopDisc = stateProgress * borderAnimDistance;

		FUI.drawTexture(progressBackgroundTop,
						(left + right) * 0.5f, bottom + progressBackgroundTop.height * 0.5f - borderTopDisc);
		FUI.drawTexture(progressBackgroundBottom,
						(left + right) * 0.5f, top - progressBackgroundBottom.height * 0.5f + borderTopDisc);

		FUI.clearClipRect();

		float innerLeft = left + progressTitleMargin.left;
		float innerRight = right - progressTitleMargin.right;
		float innerBottom = bottom + progressTitleMargin.top;
		float innerTop = top - progressTitleMargin.bottom;

		FUI.drawString(progressTitleFont, ScriptLocalization.Get("Workbench/ProgressUpgradeTitle"), "progress upgrade title", (innerLeft + innerRight) * 0.5f, (innerBottom + innerTop) * 0.5f, innerRight - innerLeft, innerTop - innerBottom);

		bool drawnDetails = false;

		// Scans from the highest slot down. Only the first known element gets the detail panel and
		// is drawn. Every lower slot hides its overlays. Unknown slots above it are left alone.
		// For example, with 3 slots where slot 2 is unknown and slot 1 is known, slot 1 is drawn
		// and slot 0 hidden.
		for(int i = upgradeProgressCount - 1; i >= 0; i--)
		{
			UpgradeElementV2 element = progressUpgradeElements[i];

			if(!drawnDetails)
			{
				if(element.isKnown())
				{
					innerLeft = left + progressDetailBackgroundMargin.left;
					innerRight = right - progressDetailBackgroundMargin.right;
					innerBottom = bottom + progressDetailBackgroundMargin.top;
					innerTop = top - progressDetailBackgroundMargin.bottom;

					FUI.drawColor(Color.black, (innerLeft + innerRight) * 0.5f, (innerBottom + innerTop) * 0.5f, innerRight - innerLeft, innerTop - innerBottom);
					FUI.drawColor(progressDetailBackground, (innerLeft + innerRight) * 0.5f, (innerBottom + innerTop) * 0.5f, innerRight - innerLeft - 4f, innerTop - innerBottom - 4f);

					innerLeft += progressDetailMargin.left;
					innerRight -= progressDetailMargin.right;
					innerBottom += progressDetailMargin.top;
					innerTop -= progressDetailMargin.bottom;

					FUI.drawString(progressDetailFont, ScriptLocalization.Get("ProgressUpgradeDetail/" + element.getFirstUpgrade().internalName), "progress upgrade detail", (innerLeft + innerRight) * 0.5f, (innerBottom + innerTop) * 0.5f, innerRight - innerLeft, innerTop - innerBottom);

					element.draw((left + right) * 0.5f, (bottom + top) * 0.5f + progressDrop);

					drawnDetails = true;
				}
			}
			else
			{
				element.hideOverlays();
			}
		}

		FUI.clearClipRect();

		// Only English gets the large title with the sliding locate overlay. Squaring the alpha
		// makes the overlay accelerate into place. Other languages use a smaller fixed-size title,
		// which in locate mode is the locate button's lower label.
		if(LocalizationManager.CurrentLanguage.Contains("English"))
		{
			FUI.drawString(state == State.LOCATE ? workbenchTitleLocateFont : workbenchTitleFont, ScriptLocalization.Get("Workbench/WorkbenchScreenTitle"), "workbench title " + (state == State.LOCATE ? "Loc" : "Reg"), middleX, FUI.height * 0.5f - titleDrop, FUI.width, FUI.height);

			if(locateTitleOverlayAlpha > 0f)
			{
				float alpha = locateTitleOverlayAlpha * locateTitleOverlayAlpha;
				FUI.drawTexture(locateTitleOverlay, middleX, Mathf.Lerp(titleOverlayOffscreenDrop, locateTitleOverlayDrop, alpha));
			}
		}
		else if(state == State.LOCATE)
		{
			FUI.drawString(workbenchTitleLocateFont, ScriptLocalization.Get("Workbench/ActivateLocateButtonBottom"), "Workbench/ActivateLocateButtonBottom", middleX, 44f, 615f, 60f);
		}
		else
		{
			FUI.drawString(workbenchTitleFont, ScriptLocalization.Get("Workbench/WorkbenchScreenTitle"), "Workbench/WorkbenchScreenTitle", middleX, FUI.height * 0.5f - titleDrop, FUI.width, FUI.height);
		}
		FUI.drawTexture(openPartsIllustration,
						FUI.width - FUI.gutter * 3f - openPartsIllustration.width * 0.5f,
						FUI.gutter * 0.5f + openPartsIllustration.height * 0.5f);

		if(FUI.drawButton("Workbench/OpenPartLockerButtonTop", "Workbench/OpenPartLockerButtonBottom",
						  FUI.width - FUI.gutter * 3f + openPartsButtonOffset.x,
						  FUI.gutter * 0.5f + openPartsIllustration.height + openPartsButtonOffset.y,
						  1f, 1f,
						  null, true, null, null, null, null, "Right Menu toggle"))
		{
			setState(State.PARTS);
		}
		else
		{
			// Applies a locate toggle only when it differs from the current mode, so no sound
			// plays when nothing changed.
			if(locateActive != (state == State.LOCATE))
			{
				setState(locateActive ? State.LOCATE : State.WORKBENCH);
			}
		}
	}

	/// <summary>
	/// Build hints are all drawn before any overlay, so every overlay sits above every hint. Both
	/// follow the sorted order of allUpgradeElements.
	/// </summary>
	public void drawWorkbenchOverlay()
	{
		foreach(UpgradeElementV2 upgradeElement in allUpgradeElements)
		{
			upgradeElement.drawBuildHint();
		}

		foreach(UpgradeElementV2 upgradeElement in allUpgradeElements)
		{
			upgradeElement.drawOverlay(lowerUpgradeOverlayZone);
		}
	}

	/// <summary>
	/// Modal panel for a pending build. The left edge starts past the profile display, so the
	/// darkening leaves the profile uncovered. The panel is centred on screen. Both confirm cases
	/// cancel back to WORKBENCH, or return to WORKBENCH and then build upgradeToConfirm through the
	/// stored element.
	/// </summary>
	public void drawUpgradeConfirm()
	{
		float left = pageManager.getProfileDisplay().width + FUI.gutter * 4f;
		float right = FUI.width;
		float bottom = 0f;
		float top = FUI.height;
		float centerX, centerY;

		FUI.darken((left + right) * 0.5f, (bottom + top) * 0.5f, right - left, top - bottom, 0.75f);

		left = FUI.width * 0.5f - confirmationPanelSize.x * 0.5f;
		right = FUI.width * 0.5f + confirmationPanelSize.x * 0.5f;
		bottom = FUI.height * 0.5f - confirmationPanelSize.y * 0.5f;
		top = FUI.height * 0.5f + confirmationPanelSize.y * 0.5f;
		centerX = (right + left) * 0.5f;
		centerY = (bottom + top) * 0.5f;

		FUI.drawGutter(centerX, centerY, confirmationPanelSize.x + FUI.gutter * 2f, confirmationPanelSize.y + FUI.gutter * 2f);
		FUI.drawColor(confirmationPanel, centerX, centerY, confirmationPanelSize.x, confirmationPanelSize.y);

		switch(confirmState)
		{
			case ConfirmState.RETURN_TO_ARK:
			{
				FUI.drawString(confirmationFont, ScriptLocalization.Get("Workbench/CompleteRun"),
				               "upgrade-confirmation", centerX, centerY, confirmationPanelSize.x - FUI.gutter * 2f, confirmationPanelSize.y - FUI.gutter * 2f);

				if(FUI.drawButton("Campaign Flow/Cancel", null,
								  left + confirmationCancelButtonOffset.x,
								  top + confirmationCancelButtonOffset.y,
								  0f, 1f,
								  null, true, null, null, null, null, "Cancel"))
				{
					setState(State.WORKBENCH);
				}
				if(FUI.drawButton("Campaign Flow/Return", "Campaign Flow/To Void Ark",
								  right + confirmationConfirmButtonOffset.x,
								  top + confirmationConfirmButtonOffset.y,
								  1f, 1f,
								  null, true, null, null, upgradeElementToConfirm.buildClick, null, "Accept1"))
				{
					setState(State.WORKBENCH);
					upgradeElementToConfirm.build(upgradeToConfirm);
				}
				break;
			}
			// The question names the first upgrade from getBuildableProgressUpgrades, so that list
			// must not be empty while this panel is open.
			case ConfirmState.USE_PROGRESS_PART:
			{
				//Use <part> (required for <upgradename>)?
				FUI.drawString(confirmationFont, ScriptLocalization.Get("Workbench/UseProgressPart") + " " + partToConfimUseOf.singularName + " (" + ScriptLocalization.Get("Workbench/RequiredFor") + " " + Campaign.instance.getPlayer().GetComponent<Upgrades>().getBuildableProgressUpgrades()[0].name + ")?",
				               "upgrade-confirmation", centerX, centerY, confirmationPanelSize.x - FUI.gutter * 2f, confirmationPanelSize.y - FUI.gutter * 2f);

				if(FUI.drawButton("Campaign Flow/Cancel", null,
								  left + confirmationCancelButtonOffset.x,
								  top + confirmationCancelButtonOffset.y,
								  0f, 1f,
								  null, true, null, null, null, null, "Cancel"))
				{
					setState(State.WORKBENCH);
				}
				if(FUI.drawButton("Campaign Flow/Use", "Campaign Flow/ProgressPart",
								  right + confirmationConfirmButtonOffset.x,
								  top + confirmationConfirmButtonOffset.y,
								  1f, 1f,
								  null, true, null, null, upgradeElementToConfirm.buildClick, null, "Accept1"))
				{
					setState(State.WORKBENCH);
					upgradeElementToConfirm.build(upgradeToConfirm);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Draws the parts locker in browse or recycle mode: background, toggle, group buttons, the
	/// part grid, callouts, title and the return button.
	/// </summary>
	public void drawPartsLocker()
	{
		float left = pageManager.getProfileDisplay().width + FUI.gutter * 4f;
		float right = FUI.width - FUI.gutter * 3f;
		float bottom = FUI.gutter * 0.5f;
		float top = FUI.height - FUI.gutter * 0.5f;

		FUI.setClipRect((left + right) * 0.5f, (bottom + top) * 0.5f, right - left, top - bottom);

		FUI.drawColor(state == State.PARTS ? partsLockerBackground : partsLockerRecycleBackground, (left + right) * 0.5f, (bottom + top) * 0.5f, right - left, top - bottom);

		drawSilhouette(partsLockerSilhouette, left, right, bottom, top);

		if(state == State.PARTS)
		{
			FUI.beginColorize(activateRecycleHighlight, activateRecycleShadow);
			FUI.drawTexture(recycleToggleBackground, left + recycleToggleBackground.width * 0.5f, bottom + recycleToggleBackground.height * 0.5f);
			FUI.endColorize();

			if(FUI.drawButton("Workbench/ActivateRecyclingButtonTop", "Workbench/ActivateRecyclingButtonBottom",
							  left + recycleToggleOffset.x,
							  bottom + recycleToggleOffset.y,
							  0f, 0f,
							  null, true, null, null, null, null, "Left Menu toggle"))
			{
				setState(State.RECYCLING);
			}
		}
		else
		{
			FUI.beginColorize(deactivateRecycleHighlight, deactivateRecycleShadow);
			FUI.drawTexture(recycleToggleBackground, left + recycleToggleBackground.width * 0.5f, bottom + recycleToggleBackground.height * 0.5f);
			FUI.endColorize();

			if(FUI.drawButton("Workbench/ExitRecyclingButtonTop", "Workbench/ExitRecyclingButtonBottom",
							  left + recycleToggleOffset.x,
							  bottom + recycleToggleOffset.y,
							  0f, 0f,
							  null, true, null, null, null, null, "Left Menu toggle"))
			{
				setState(State.PARTS);
			}
		}

		FUI.clearClipRect();

		// Gated on extra upgrades, the same test the upgrade groups use. Swapping the list
		// requires refreshPartsState so the newly shown elements get current state and placement.
		if(extraUpgradeCount > 0)
		{
			switch(partsGroupIndex)
			{
				case 0:
				{
					if(FUI.drawButton("Workbench/NextPartsGroupButton", "Workbench/NextPartsGroupButton",
									  right + nextPartsGroupOffset.x,
									  top + nextPartsGroupOffset.y,
									  1f, 1f,
									  null, true, null, null, null, null, "Cancel"))
					{
						partsGroupIndex = 1;
						partElements = extraPartElements;
						refreshPartsState();
					}
					break;
				}
				case 1:
				{
					if(FUI.drawButton("Workbench/PreviousPartsGroupButton", "Workbench/PreviousPartsGroupButton",
									  left + previousGroupOffset.x,
									  top + previousGroupOffset.y,
									  0f, 1f,
									  null, true, null, null, null, null, "Cancel"))
					{
						partsGroupIndex = 0;
						partElements = mainPartElements;
						refreshPartsState();
					}
					break;
				}
			}
		}

		left += partsMargin.left;
		right -= partsMargin.right;
		bottom += partsMargin.top;
		top -= partsMargin.bottom;

		// Each part's draw returns true when something changed. The refresh runs once, after every
		// element has been drawn this frame, rather than mid-loop. Positions use the same even
		// spacing as the upgrade grid, divided by the widest row and the row count.
		bool updatePartsState = false;

		foreach(PartElementV2 element in partElements)
		{
			updatePartsState |= element.draw(left + (right - left) * element.getColumn() / (maxPartRowWidth - 1),
											 bottom + (top - bottom) * element.getRow() / (maxPartColumnHeight - 1));
		}

		if(updatePartsState)
		{
			refreshPartsState();
		}

		foreach(PartElementV2 element in partElements)
		{
			element.drawCallouts();
		}

		if(LocalizationManager.CurrentLanguage.Contains("English"))
		{
			FUI.drawString(state == State.PARTS ? partsLockerTitleFont : partsLockerRecycleTitleFont, ScriptLocalization.Get("Workbench/PartsLockerTitle"), "parts locker title " + (state == State.PARTS ? "P" : "R"), (left + right) * 0.5f, FUI.height * 0.5f - titleDrop, FUI.width, FUI.height);

			if(recycleTitleOverlayAlpha > 0f)
			{
				float alpha = recycleTitleOverlayAlpha * recycleTitleOverlayAlpha;
				// 1 − |2a − 1| is a triangle that peaks at a = 0.5, so the shake is strongest
				// halfway through the slide and 0 at rest. It is then scaled by sin(time) × 0.5.
				float shake = (1f - Mathf.Abs(alpha * 2f - 1f)) * Mathf.Sin(Time.time) * 0.5f;
				FUI.drawTexture(recycleTitleOverlay, (left + right) * 0.5f, Mathf.Lerp(titleOverlayOffscreenDrop, recycleTitleOverlayDrop, alpha), Color.white, shake);
			}
		}
		else if(state == State.RECYCLING)
		{
			FUI.drawString(partsLockerRecycleTitleFont, ScriptLocalization.Get("Workbench/Recycle"), "Workbench/RecycleTitle", (left + right) * 0.5f, 44f, 615f, 60f);
		}
		else
		{
			FUI.drawString(partsLockerTitleFont, ScriptLocalization.Get("Workbench/PartsLockerTitle"), "Workbench/PartsLockerTitle", (left + right) * 0.5f, FUI.height * 0.5f - titleDrop, FUI.width, FUI.height);
		}

		FUI.drawGutter(FUI.width - FUI.gutter * 3f - backToWorkbenchIllustration.width * 0.5f,
					   FUI.gutter * 0.5f + backToWorkbenchIllustration.height * 0.5f,
					   backToWorkbenchIllustration.width + FUI.gutter * 2f, backToWorkbenchIllustration.height + FUI.gutter * 2f);

		FUI.drawTexture(backToWorkbenchIllustration,
						FUI.width - FUI.gutter * 3f - backToWorkbenchIllustration.width * 0.5f,
						FUI.gutter * 0.5f + backToWorkbenchIllustration.height * 0.5f);


		// Returns to WORKBENCH from either locker mode. Crossing halves this way restarts the
		// border animation through setState.
		if(FUI.drawButton("Workbench/ReturnToWorkbenchButtonTop", "Workbench/ReturnToWorkbenchButtonBottom",
						  FUI.width - FUI.gutter * 3f - backToWorkbenchIllustration.width + backToWorkbenchButtonOffset.x,
						  FUI.gutter * 0.5f + backToWorkbenchIllustration.height + backToWorkbenchButtonOffset.y,
						  0f, 1f,
						  null, true, null, null, null, null, "Right Menu toggle"))
		{
			setState(State.WORKBENCH);
		}
	}

	/// <summary>
	/// Part overlays use the same lower zone as the upgrade overlays.
	/// </summary>
	public void drawPartsLockerOverlay()
	{
		foreach(PartElementV2 element in partElements)
		{
			element.drawOverlay(lowerUpgradeOverlayZone);
		}
	}

	/// <summary>
	/// Draws the four black corner pieces, each shifted by borderTopDisc, which falls to zero as
	/// stateTime reaches borderAnimTime. A missing bottom corner is drawn with the diagonally
	/// opposite top texture at negative width and height, which mirrors it.
	/// </summary>
	void drawSilhouette(BackgroundCorneredSilhouette silhouette, float left, float right, float top, float bottom)
	{
		float stateProgress = Mathf.Min(stateTime / borderAnimTime, 1f);
		stateProgress = Mathf.Pow(1f - stateProgress, 3f);
		float borderTopDisc = stateProgress * borderAnimDistance;

		FUI.drawTexture(silhouette.topLeft, left + silhouette.topLeft.width * 0.5f - borderTopDisc + silhouette.topLeftOffset.x, top + silhouette.topLeft.height * 0.5f - borderTopDisc + silhouette.topLeftOffset.y, Color.black);

		FUI.drawTexture(silhouette.topRight, right - silhouette.topRight.width * 0.5f + borderTopDisc + silhouette.topRightOffset.x, top + silhouette.topRight.height * 0.5f - borderTopDisc + silhouette.topRightOffset.y, Color.black);

		if(silhouette.bottomLeft != null)
		{
			FUI.drawTexture(silhouette.bottomLeft, left + silhouette.bottomLeft.width * 0.5f - borderTopDisc + silhouette.bottomLeftOffset.x, bottom - silhouette.bottomLeft.height * 0.5f + borderTopDisc + silhouette.bottomLeftOffset.y, Color.black);
		}
		else
		{
			FUI.drawTexture(silhouette.topRight, left + silhouette.topRight.width * 0.5f - borderTopDisc + silhouette.bottomLeftOffset.x, bottom - silhouette.topRight.height * 0.5f + borderTopDisc + silhouette.bottomLeftOffset.y, Color.black, -silhouette.topRight.width, -silhouette.topRight.height);
		}

		if(silhouette.bottomRight != null)
		{
			FUI.drawTexture(silhouette.bottomRight, right - silhouette.bottomRight.width * 0.5f + borderTopDisc + silhouette.bottomRightOffset.x, bottom - silhouette.bottomRight.height * 0.5f + borderTopDisc + silhouette.bottomRightOffset.y, Color.black);
		}
		else
		{
			FUI.drawTexture(silhouette.topLeft, right - silhouette.topLeft.width * 0.5f + borderTopDisc + silhouette.bottomRightOffset.x, bottom - silhouette.topLeft.height * 0.5f + borderTopDisc + silhouette.bottomRightOffset.y, Color.black, -silhouette.topLeft.width, -silhouette.topLeft.height);
		}
	}

	/// <summary>
	/// Tiles each edge texture along one side, stepping by the texture width from the edge offset
	/// until just past the far end. Each side is drawn with its own angle, and the whole strip is
	/// shifted by the same eased borderTopDisc.
	/// </summary>
	void drawSilhouette(BackgroundStripSilhouette silhouette, float left, float right, float top, float bottom)
	{
		float stateProgress = Mathf.Min(stateTime / borderAnimTime, 1f);
		stateProgress = Mathf.Pow(1f - stateProgress, 3f);
		float borderTopDisc = stateProgress * borderAnimDistance;

		float offset;

		offset = silhouette.topOffset.x + left;
		for(; offset < right + silhouette.top.width * 0.5f; offset += silhouette.top.width)
		{
			FUI.drawTexture(silhouette.top, offset, silhouette.topOffset.y + top - borderTopDisc, Color.black, 0f);
		}

		offset = silhouette.rightOffset.x + top;
		while(offset < bottom + silhouette.bottom.width * 0.5f)
		{
			FUI.drawTexture(silhouette.right, right - silhouette.rightOffset.y + borderTopDisc, offset, Color.black, Mathf.PI * 1.5f);
			offset += silhouette.right.width;
		}

		offset = -silhouette.bottomOffset.x + right;
		for(; offset > left - silhouette.bottom.width * 0.5f; offset -= silhouette.bottom.width)
		{
			FUI.drawTexture(silhouette.bottom, offset, bottom - silhouette.bottomOffset.y + borderTopDisc, Color.black, Mathf.PI);
		}

		offset = -silhouette.leftOffset.x + bottom;
		while(offset > top - silhouette.left.width * 0.5f)
		{
			FUI.drawTexture(silhouette.left, left + silhouette.leftOffset.y - borderTopDisc, offset, Color.black, Mathf.PI * 0.5f);
			offset -= silhouette.bottom.width;
		}
	}

	/// <summary>
	/// Draws the background at full size. The foreground pulses on a cycle that lasts 1 /
	/// buildHintAnimSpeed seconds.
	/// </summary>
	public void drawBuildHint(float x, float y, Color foreground, Color background)
	{
		FUI.drawTexture(buildHintBackground, x + buildHintBackgroundOffset.x, y + buildHintBackgroundOffset.y, background);

		// For each cycle, the first two thirds sweep the angle from 0 to 2π. The last third clamps
		// at 2π, where the scale is 0, which gives a pause between pulses.
		float rotation = Mathf.Min(buildHintAnimSpeed * Time.timeSinceLevelLoad % 1f * 1.5f, 1f) * Mathf.PI * 2f;

		// (0.5 − 0.5cos r) × sin r is 0 at both ends of the sweep. For example, at r = π/2 it is
		// 0.5 × 1 = 0.5, times buildHintAnimScale.
		float scale = (Mathf.Cos(rotation) * -0.5f + 0.5f) * Mathf.Sin(rotation) * buildHintAnimScale;

		FUI.drawTexture(buildHintForeground, x + buildHintForegroundOffset.x, y + buildHintForegroundOffset.y, foreground, scale);
	}

	/// <summary>
	/// Upgrade states are refreshed before parts, because refreshPartsState reads each upgrade's
	/// phase.
	/// </summary>
	public void onNavigateTo()
	{
		WiseGlobal.instance.GetComponent<WiseMusic>().CheckMusic();
		WiseGlobal.instance.GetComponent<WiseMusic>().SetPageState(WiseMusic.PAGE_STATE.WORKBENCH);

		Campaign.instance.getPlayer().GetComponent<Upgrades>().refreshStates();
		refreshPartsState();
	}

	public void onArriveAt()
	{
		// Re-enters the current mode, so it replays that mode's audio only where setState does not
		// check the old mode. PARTS replays its sound and parts-locker notice, and RECYCLING
		// restarts the recycle sound stopped by onLeave. stateTime is not reset, since the half of
		// the page does not change.
		setState(state);
		pendingArrivalNotification = true;
	}

	/// <summary>
	/// The mode is kept, so returning to the page comes back in recycling. Only its sound is
	/// stopped here.
	/// </summary>
	public void onLeave()
	{
		if(state == State.RECYCLING)
		{
			AkSoundEngine.PostEvent(recycleModeEnd, gameObject);
		}
		resetHovers();
	}

	/// <summary>
	/// Entry sounds for workbench, confirm and locate play only when coming from a different mode.
	/// PARTS and RECYCLING post theirs on every call. Leaving RECYCLING for anything posts the end
	/// sound.
	/// </summary>
	public void setState(State newState)
	{
		State oldState = state;
		state = newState;

		switch(state)
		{
			case State.WORKBENCH:
			case State.WORKBENCH_CONFIRM:
			{
				if(oldState != State.WORKBENCH && oldState != State.WORKBENCH_CONFIRM)
				{
					AkSoundEngine.PostEvent(showWorkbenchAudio, gameObject);
				}
				break;
			}
			case State.LOCATE:
			{
				if(oldState != State.LOCATE)
				{
					AkSoundEngine.PostEvent(showLocateAudio, gameObject);
				}
				break;
			}
			case State.PARTS:
			{
				AkSoundEngine.PostEvent(showPartsLockerAudio, gameObject);
				CampaignDialog.instance.onArriveAtPartsLocker();
				break;
			}
			case State.RECYCLING:
			{
				AkSoundEngine.PostEvent(recycleModeStart, gameObject);
				break;
			}
		}

		if(oldState == State.RECYCLING && state != State.RECYCLING)
		{
			AkSoundEngine.PostEvent(recycleModeEnd, gameObject);
		}

		// Workbench, confirm and locate count as one half of the page. Moving between them, for
		// example toggling locate, does not restart the border animation.
		bool showWorkbench = newState == State.WORKBENCH || newState == State.WORKBENCH_CONFIRM || newState == State.LOCATE;
		bool wasWorkbench = oldState == State.WORKBENCH || oldState == State.WORKBENCH_CONFIRM || oldState == State.LOCATE;

		//Reset state time if they're trying to execute a transition.
		if(showWorkbench != wasWorkbench)
		{
			stateTime = 0f;

			resetHovers();
		}
	}

	/// <summary>
	/// Clears hover on every element of the current groups only. With a gamepad, the cursor is also
	/// moved back to the origin.
	/// </summary>
	public void resetHovers()
	{
		foreach(UpgradeElementV2 element in allUpgradeElements)
		{
			if(element != null)
			{
				element.clearHover();
			}
		}

		foreach(PartElementV2 element in partElements)
		{
			if(element != null)
			{
				element.clearHover();
			}
		}

		if(FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD)
		{
			FUI.currentCursorState.pos = Vector2.zero;
		}
	}

	/// <summary>
	/// Stores the pending element and upgrade, then opens the return-to-ark confirmation. Both
	/// fields are read by drawUpgradeConfirm on the next frame, so their order relative to setState
	/// does not matter.
	/// </summary>
	public void confirmUpgradeBuild(UpgradeElementV2 upgradeElementToConfirm, Upgrade upgradeToConfirm)
	{
		this.upgradeElementToConfirm = upgradeElementToConfirm;
		this.upgradeToConfirm = upgradeToConfirm;

		setState(State.WORKBENCH_CONFIRM);
		confirmState = ConfirmState.RETURN_TO_ARK;

		AkSoundEngine.PostEvent(upgradeElementToConfirm.cantBuildClick, gameObject);
	}

	/// <summary>
	/// Same as confirmUpgradeBuild, but also records the part named in the use-progress-part
	/// question.
	/// </summary>
	public void confirmUseOfUpgradePart(UpgradeElementV2 upgradeElementToConfirm, Upgrade upgradeToConfirm, PartItem partToUse)
	{
		this.upgradeElementToConfirm = upgradeElementToConfirm;
		this.upgradeToConfirm = upgradeToConfirm;
		partToConfimUseOf = partToUse;

		setState(State.WORKBENCH_CONFIRM);
		confirmState = ConfirmState.USE_PROGRESS_PART;

		AkSoundEngine.PostEvent(upgradeElementToConfirm.cantBuildClick, gameObject);
	}

	/// <summary>
	/// A part counts as known when a discovered, visible, enabled upgrade with enabled DLC uses it,
	/// or when it is in the inventory. Parts of DISCOVERED_BUT_UNBUILT upgrades are also tracked
	/// separately. Each shown element receives these facts plus its unit count, and then the
	/// elements are re-placed in sorted order.
	/// </summary>
	public void refreshPartsState()
	{
		HashSet<PartItem> partsUsedByUnlockedUpgrades = new HashSet<PartItem>();
		HashSet<PartItem> partsUsedByUndiscoveredButUnlockedUprades = new HashSet<PartItem>();

		PlayerPersistence player = Campaign.instance.getPlayer();
		Upgrades upgrades = player.GetComponent<Upgrades>();
		foreach(Upgrade upgrade in upgrades.upgrades)
		{
			// UNDISCOVERED upgrades contribute nothing, so their parts stay unknown unless they
			// are held in the inventory.
			if(upgrade.state.phase != Upgrade.State.Phase.UNDISCOVERED
			   && !upgrade.hidden
			   && !upgrade.isDisabled()
			   && Campaign.isDLCEnabled(upgrade.dlc))
			{
				foreach(PartItem part in upgrade.parts)
				{
					partsUsedByUnlockedUpgrades.Add(part);
				}

				if(upgrade.state.phase == Upgrade.State.Phase.DISCOVERED_BUT_UNBUILT)
				{
					foreach(PartItem part in upgrade.parts)
					{
						partsUsedByUndiscoveredButUnlockedUprades.Add(part);
					}
				}
			}
		}

		FL_PlayerInventory inventory = player.GetComponent<FL_PlayerInventory>();
		List<PartItem> inventoryParts = inventory.getAllParts();

		foreach(PartItem a in inventoryParts)
		{
			partsUsedByUnlockedUpgrades.Add(a);
		}

		// Slots with no part keep whatever state they had.
		foreach(PartElementV2 element in partElements)
		{
			PartItem elementPart = element.getPart();
			if(elementPart != null)
			{
				element.setState(partsUsedByUnlockedUpgrades.Contains(elementPart), inventory.getUnitCount(elementPart), elementPart.canBuildFromProgress(inventory), partsUsedByUndiscoveredButUnlockedUprades.Contains(elementPart));
			}
		}

		// A sorted copy is placed row by row, so the grid order changes without reordering
		// partElements. The copy always has exactly one element per slot, because both groups were
		// built from the same partRowWidths.
		List<PartElementV2> movedPartElements = new List<PartElementV2>(partElements);
		movedPartElements.Sort(new PartElementV2.KnownThenNameComparer());

		int i = 0;
		for(int row = 0; row < maxPartColumnHeight; row++)
		{
			for(int column = 0; column < partRowWidths[row]; column++)
			{
				movedPartElements[i].setLocation(column, row);
				i++;
			}
		}

	}

	/// <summary>
	/// Lockout time adds up. For example, calling this with 0.5 twice gives 1 second, which
	/// LateUpdate then counts down.
	/// </summary>
	public void addAnimLockout(float time)
	{
		animLockout += time;
	}

	public float getAnimLockout()
	{
		return animLockout;
	}

	/// <summary>
	/// Reflects the last completed update pass, not the current frame.
	/// </summary>
	public bool isAnimating()
	{
		return animating;
	}

	/// <summary>
	/// Checks the grid currently shown plus the progress column. Elements of the hidden group are
	/// not checked.
	/// </summary>
	public bool hasNewBuildableUpgrade()
	{
		foreach(UpgradeElementV2 element in currentUpgradeElements)
		{
			if(element != null && element.isAnimatingBuildable())
			{
				return true;
			}
		}

		foreach(UpgradeElementV2 element in progressUpgradeElements)
		{
			if(element != null && element.isAnimatingBuildable())
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Checks only the part group currently shown.
	/// </summary>
	public bool hasUselessPart()
	{
		foreach(PartElementV2 part in partElements)
		{
			if(part.haveAndIsUseless())
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Inspector data for the four corner pieces. Either bottom texture can be left null to reuse a
	/// mirrored top corner.
	/// </summary>
	[Serializable]
	public class BackgroundCorneredSilhouette
	{
		public Texture topLeft;
		public Vector2 topLeftOffset;
		public Texture topRight;
		public Vector2 topRightOffset;
		public Texture bottomLeft;
		public Vector2 bottomLeftOffset;
		public Texture bottomRight;
		public Vector2 bottomRightOffset;
	}

	/// <summary>
	/// Inspector data for the four tiled edge strips, each with an offset applied along and across
	/// its edge.
	/// </summary>
	[Serializable]
	public class BackgroundStripSilhouette
	{
		public Texture top;
		public Vector2 topOffset;
		public Texture right;
		public Vector2 rightOffset;
		public Texture bottom;
		public Vector2 bottomOffset;
		public Texture left;
		public Vector2 leftOffset;
	}

	/// <summary>
	/// WORKBENCH, WORKBENCH_CONFIRM and LOCATE form the workbench half of the page. PARTS and
	/// RECYCLING form the parts-locker half.
	/// </summary>
	public enum State
	{
		WORKBENCH = 0,
		WORKBENCH_CONFIRM = 1,
		LOCATE = 2,
		PARTS = 3,
		RECYCLING = 4
	}

	/// <summary>
	/// Chooses the question and the button labels of the confirm panel.
	/// </summary>
	public enum ConfirmState
	{
		RETURN_TO_ARK = 0,
		USE_PROGRESS_PART = 1
	}
}
