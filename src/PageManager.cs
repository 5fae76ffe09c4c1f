/*
 * Arranges several comic pages, each loaded as an additive scene with its own PageManager, into
 * one vertically scrolling strip. The first instance to enable becomes the static master, loads
 * the scenes in its list one after another through LoadScreen, and adds every later instance to
 * its slaves list in registration order. Only the master runs the eased scroll animation,
 * resolution handling and focus switching. applyScroll then places each slave's RectTransform and
 * FUI anchors from the shared scroll value. Slaves forward navigation to the master, and when a
 * scroll settles, the page under it receives onScrolledTo.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class PageManager : MonoBehaviour
{
	/// <summary>
	/// One scene for the master to load; loaded is set by sceneLoadedCallback and decides which
	/// scene loadAdditionalPages requests next.
	/// </summary>
	public class Scene
	{
		public string name;

		public bool temp;

		public bool loaded;

		public Scene(string name)
		{
			this.name = name;
		}
	}

	/// <summary>
	/// Static, so every PageManager sees the same master; it is claimed by the first instance to
	/// enable.
	/// </summary>
	public static PageManager master = null;

	public string pageName;

	public bool drawsSelf;

	public List<PageManager.Scene> scenes = new List<PageManager.Scene>();

	public float scale = 0.95f;

	public bool drawsGutter = true;

	/// <summary>
	/// Pages in strip order, page i sitting at scroll position i; filled only on the master, which
	/// includes itself only when it has no scenes to load.
	/// </summary>
	protected List<PageManager> slaves = new List<PageManager>();

	protected ComicFocusRoot[] focusRoots;

	protected ComicFocusRoot currentFocus;

	protected ComicFocusRoot desiredFocus;

	protected IPageNavigateListener[] pageNavigateListeners;

	protected IPauseMenuDenier[] pauseMenuDeniers;

	/// <summary>
	/// A fractional page index on the master; on each slave it is the master's value minus the
	/// slave's index, so it reads exactly 0 when that page is centred.
	/// </summary>
	public float scroll;

	protected float scrollOrigin;

	protected float scrollTarget;

	/// <summary>
	/// Runs from 1 down to 0 while a scroll animates; any value above 0 also locks focus.
	/// </summary>
	protected float scrollCooldown;

	public float scrollSpeed = 1.5f;

	protected RectTransform rectTransform;

	protected bool focusExternallyLocked;

	protected Vector2 FUIAnchorMin;

	protected Vector2 FUIAnchorMax;

	protected float xScale;

	protected float yScale;

	protected int lastScreenWidth;

	protected int lastScreenHeight;

	private static Vector2 tempVec2;

	private static Vector3 tempVec3;

	protected AudioSource audioSource;

	[Header("Audio")]
	public string nextAudioEvent = string.Empty;

	protected FL_Input playerInput;

	public bool allScenesLoaded;

	[Header("Scene Hooks")]
	public Camera sceneCamera;

	protected ComicGutters comicGutters;

	public Canvas sceneCanvas;

	protected CanvasScaler canvasScaler;

	public LoadScreen standaloneLoadScreen;

	[Header("Input")]
	public FUI.GamepadCursorMode gamepadMode = FUI.GamepadCursorMode.GRID;

	[Header("Profile")]
	public ProfileDisplay profilePrefab;

	public ProfileDisplay.Tab defaultProfileTab;

	protected ProfileDisplay profileDisplay;

	[Header("Cutscene")]
	public bool isCutscene;

	[Header("Navigation")]
	public AudioClip nextPageSound;

	public AudioClip prevPageSound;

	public bool spoofLoad;

	protected virtual void OnEnable()
	{
		if (!LoadScreen.hasInstance && standaloneLoadScreen != null)
		{
			standaloneLoadScreen.init();
		}
		allScenesLoaded = true;
		rectTransform = GetComponent<RectTransform>();
		if (sceneCamera != null)
		{
			comicGutters = sceneCamera.GetComponent<ComicGutters>();
		}
		audioSource = GetComponent<AudioSource>();
		focusRoots = base.gameObject.GetComponentsInChildren<ComicFocusRoot>();
		pageNavigateListeners = base.gameObject.GetComponentsInChildren<IPageNavigateListener>();
		pauseMenuDeniers = base.gameObject.GetComponentsInChildren<IPauseMenuDenier>();
		// Later instances register as slaves and render their canvas through the master's camera
		// instead of their own.
		if (master == null || master == this)
		{
			master = this;
			loadAdditionalPages();
			scrollCooldown = 0f;
			if (scenes.Count == 0)
			{
				slaves.Add(this);
			}
		}
		else
		{
			master.slaves.Add(this);
			if (sceneCamera != null)
			{
				sceneCamera.gameObject.SetActive(false);
			}
			if (sceneCanvas != null)
			{
				sceneCanvas.worldCamera = master.sceneCamera;
			}
		}
		if (sceneCanvas != null)
		{
			canvasScaler = sceneCanvas.GetComponent<CanvasScaler>();
		}
		// Reports this page's scene to the master as loaded, as if the loader had finished it.
		if (spoofLoad)
		{
			master.sceneLoadedCallback(pageName);
		}
	}

	private void ensureProfileExists()
	{
		if (profileDisplay == null && profilePrefab != null)
		{
			profileDisplay = UnityEngine.Object.Instantiate<ProfileDisplay>(profilePrefab, base.transform);
			profileDisplay.drawsSelf = false;
			profileDisplay.currentTab = defaultProfileTab;
		}
	}

	private void Start()
	{
		ensureProfileExists();
		if (!allScenesLoaded)
		{
			return;
		}
		// Begins at the first page: notifies it, lays out the strip and focuses its first focus
		// root unless focus is locked externally.
		if (isMaster())
		{
			if (slaves.Count > 0)
			{
				slaves[0].onScrollToStart();
			}
			applyScroll();
			if (!focusExternallyLocked && slaves.Count > 0 && slaves[0].focusRoots.Length > 0)
			{
				setFocus(slaves[0].focusRoots[0]);
				desiredFocus = currentFocus;
			}
		}
	}

	private void Update()
	{
		if (!allScenesLoaded)
		{
			return;
		}
		bool reapplyScroll = false;
		bool notifyArrival = false;
		if (isMaster())
		{
			if (scrollCooldown > 0f)
			{
				float previousCooldown = scrollCooldown;
				// At the default scrollSpeed of 1.5 the cooldown drains in about 0.67 s.
				scrollCooldown = Mathf.Max(scrollCooldown - scrollSpeed * Time.deltaTime, 0f);
				// Squaring the cooldown and then applying smoothstep eases the motion. At cooldown
				// 0.5, progress is 0.75 and then 0.84375, so a scroll from 0 to 1 sits at 0.84375.
				float progress = 1f - scrollCooldown * scrollCooldown;
				progress = 3f * progress * progress - 2f * progress * progress * progress;
				scroll = progress * scrollTarget + (1f - progress) * scrollOrigin;
				reapplyScroll = true;
				notifyArrival = true;
				// Focus hands over once, on the frame the cooldown crosses 0.75 (about 41% of the
				// way). Forward scrolls take the target page's first focus root and backward
				// scrolls its last; desiredFocus follows only if it had no pending claim of its
				// own.
				if (previousCooldown > 0.75f && scrollCooldown <= 0.75f)
				{
					int targetIndex = Mathf.RoundToInt(scrollTarget);
					if (targetIndex >= 0 && targetIndex < slaves.Count)
					{
						PageManager targetPage = slaves[targetIndex];
						if (targetPage.focusRoots.Length > 0)
						{
							ComicFocusRoot arrivalFocus = ((!(scrollTarget >= scrollOrigin)) ? targetPage.focusRoots[targetPage.focusRoots.Length - 1] : targetPage.focusRoots[0]);
							if (desiredFocus == currentFocus)
							{
								desiredFocus = arrivalFocus;
							}
							setFocus(arrivalFocus);
						}
					}
				}
			}
			// Applies a focus claimed during the lock once the scroll has ended and no external
			// lock is held.
			if (currentFocus != desiredFocus && !isFocusLocked())
			{
				setFocus(desiredFocus);
			}
			// A resolution change re-runs the layout even when no scroll is animating.
			if (Screen.width != lastScreenWidth || Screen.height != lastScreenHeight)
			{
				reapplyScroll = true;
				lastScreenWidth = Screen.width;
				lastScreenHeight = Screen.height;
			}
			// The player input is looked up lazily because the campaign player may not exist yet;
			// it is then driven once per master frame.
			if (playerInput == null)
			{
				if (Campaign.instance != null)
				{
					PlayerPersistence player = Campaign.instance.getPlayer();
					if (player != null)
					{
						playerInput = player.GetComponent<FL_Input>();
					}
				}
			}
			if (playerInput != null)
			{
				playerInput.UpdateFromPageManager();
			}
		}
		if (reapplyScroll)
		{
			applyScroll(notifyArrival);
		}
	}

	/// <summary>
	/// Any denier on this page vetoes the pause menu; on the master, a veto from any slave page
	/// counts too.
	/// </summary>
	public virtual bool allowPauseMenu()
	{
		foreach (IPauseMenuDenier pauseMenuDenier in pauseMenuDeniers)
		{
			if (pauseMenuDenier.deniesPauseMenu())
			{
				return false;
			}
		}
		if (master == this)
		{
			foreach (PageManager slave in slaves)
			{
				if (!(slave == this) && !slave.allowPauseMenu())
				{
					return false;
				}
			}
		}
		return true;
	}

	protected void LateUpdate()
	{
		if (!allScenesLoaded)
		{
			return;
		}
		if (drawsSelf)
		{
			draw();
		}
		if (!(canvasScaler != null))
		{
			return;
		}
		float matchWidthOrHeight = canvasScaler.matchWidthOrHeight;
		// Below 16:9 the scaler matches width (0), otherwise height (1), so the 1920x1080 layout
		// fits inside the screen. At scale 0.95 the reference resolution becomes 1824x1026.
		float targetMatch = ((!(Screen.width / 1920f < Screen.height / 1080f)) ? 1f : 0f);
		if (matchWidthOrHeight != targetMatch)
		{
			canvasScaler.matchWidthOrHeight = targetMatch;
		}
		tempVec2.x = 1920f * scale;
		tempVec2.y = 1080f * scale;
		if (canvasScaler.referenceResolution != tempVec2)
		{
			canvasScaler.referenceResolution = tempVec2;
		}
	}

	public void draw(bool allowInput = true)
	{
		setFUIProjection(false);
		// Input is locked unless the caller allows it, this page is centred (scroll exactly 0) and
		// no dialog is displayed.
		FUI.setInputLock(!allowInput || scroll != 0f || DialogManager.instance.isDisplaying());
		if (drawsGutter)
		{
			FUI.drawGutter(FUI.width * 0.5f, FUI.height * 0.5f, FUI.width, FUI.height);
		}
		if (profileDisplay != null)
		{
			profileDisplay.draw();
		}
	}

	public ProfileDisplay getProfileDisplay()
	{
		ensureProfileExists();
		return profileDisplay;
	}

	/// <summary>
	/// Pages stack downward: X never changes and page i sits at Y = -i.
	/// </summary>
	protected float intIndexToScrollX(int index)
	{
		return 0f;
	}

	protected float intIndexToScrollY(int index)
	{
		return 0f - index;
	}

	protected float indexToScrollX(float index)
	{
		return Mathf.Lerp(intIndexToScrollX(Mathf.FloorToInt(index)), intIndexToScrollX(Mathf.CeilToInt(index)), index % 1f);
	}

	/// <summary>
	/// Blends the neighbouring whole pages by the fraction. Index 1.25 mixes -1 and -2 by 0.25,
	/// giving Y = -1.25.
	/// </summary>
	protected float indexToScrollY(float index)
	{
		return Mathf.Lerp(intIndexToScrollY(Mathf.FloorToInt(index)), intIndexToScrollY(Mathf.CeilToInt(index)), index % 1f);
	}

	/// <summary>
	/// Letterboxes to 16:9. On a 2560x1080 screen, widthRatio = 1.333 and heightRatio = 1, so
	/// xScale = 0.75 and pages fill three quarters of the width.
	/// </summary>
	protected void applyScroll(bool notifyArrival = true)
	{
		xScale = 1f;
		yScale = 1f;
		float widthRatio = Screen.width / 1920f;
		float heightRatio = Screen.height / 1080f;
		if (widthRatio > heightRatio)
		{
			xScale *= heightRatio / widthRatio;
		}
		else
		{
			yScale *= widthRatio / heightRatio;
		}
		// Anchors are viewport fractions. With scale 0.95, yScale 1 and scroll 0, page 0 spans
		// 0.025 to 0.975 and page 1 spans -0.925 to 0.025, just below the screen.
		for (int i = 0; i < slaves.Count; i++)
		{
			PageManager page = slaves[i];
			if (page != this)
			{
				page.scroll = scroll - i;
			}
			tempVec2.x = (indexToScrollX(i) - indexToScrollX(scroll) - 0.5f) * xScale * scale + 0.5f;
			tempVec2.y = (indexToScrollY(i) - indexToScrollY(scroll) - 0.5f) * yScale * scale + 0.5f;
			page.FUIAnchorMin = tempVec2;
			tempVec2.x += xScale * scale;
			tempVec2.y += yScale * scale;
			page.FUIAnchorMax = tempVec2;
			// Pixel offsets use the smaller screen ratio, matching the letterboxing above.
			float pageScale = Mathf.Min(heightRatio, widthRatio) * scale;
			tempVec3.x = (indexToScrollX(i) - indexToScrollX(scroll)) * 1920f * pageScale;
			tempVec3.y = (indexToScrollY(i) - indexToScrollY(scroll)) * 1080f * pageScale;
			tempVec3.z = 0f;
			page.rectTransform.localPosition = tempVec3;
			tempVec3.x = (tempVec3.y = pageScale);
			tempVec3.z = 1f;
			page.rectTransform.localScale = tempVec3;
		}
		if (comicGutters != null)
		{
			comicGutters.setOffset((0f - indexToScrollX(scroll) - 0.5f) * xScale + 0.5f, (0f - indexToScrollY(scroll) - 0.5f) * yScale + 0.5f);
		}
		// Arrival is reported only once the animation has fully finished, and only to the page
		// nearest the settled scroll.
		if (notifyArrival && scrollCooldown == 0f)
		{
			slaves[Mathf.RoundToInt(scroll)].onScrolledTo();
		}
	}

	public bool isMaster()
	{
		return master == this;
	}

	public bool isSlave()
	{
		return master != this;
	}

	/// <summary>
	/// Scenes load one at a time: each callback marks its scene and requests the next unloaded one,
	/// and unknown names are ignored. Once none remain, the master and then every slave run Start
	/// before the allPagesStarted hook.
	/// </summary>
	public void sceneLoadedCallback(string sceneName)
	{
		Scene scene = scenes.Find((Scene s) => s.name == sceneName);
		if (scene == null)
		{
			return;
		}
		scene.loaded = true;
		foreach (Scene entry in scenes)
		{
			if (!entry.loaded)
			{
				loadAdditionalPages();
				return;
			}
		}
		allScenesLoaded = true;
		Start();
		foreach (PageManager slave in slaves)
		{
			slave.Start();
		}
		allPagesStarted();
	}

	public virtual void allPagesStarted()
	{
	}

	public virtual void loadAdditionalPages()
	{
		int sceneIndex = 0;
		// sceneIndex is the position of this scene in the list, passed along with the total count
		// for progress display.
		foreach (Scene scene in scenes)
		{
			if (!scene.loaded)
			{
				LoadScreen.instance.loadScene(scene.name, LoadScreen.POST_LOAD_BEHAVIOUR.NONE, LoadSceneMode.Additive, sceneLoadedCallback, false, null, sceneIndex, scenes.Count, false);
				break;
			}
			sceneIndex++;
		}
	}

	public void MoveToEndOfCutscene(string sceneName)
	{
		// Moves a page further down the strip. Scroll drops by one, and the page is reinserted at
		// the resulting current index or past any run of cutscene pages that follows it.
		PageManager page = slaves.Find((PageManager x) => x.gameObject.scene.name == sceneName);
		slaves.Remove(page);
		scroll -= 1f;
		int insertIndex = Mathf.CeilToInt(scroll);
		while (insertIndex < slaves.Count && slaves[insertIndex].isCutscene)
		{
			insertIndex++;
		}
		slaves.Insert(insertIndex, page);
	}

	public void onNextButton()
	{
		scrollBy(1f);
		if (nextAudioEvent != string.Empty)
		{
			AkSoundEngine.PostEvent(nextAudioEvent, base.gameObject);
		}
	}

	public void onPrevButton()
	{
		scrollBy(-1f);
	}

	public void RemoveLastCutscene()
	{
		// Removes the unbroken run of cutscene pages just before the current one, lowering scroll
		// for each removal. With scroll 3 and cutscenes at 1 and 2, both go and scroll ends at 1.
		for (int pageIndex = Mathf.CeilToInt(scroll) - 1; pageIndex >= 0 && slaves[pageIndex].isCutscene; pageIndex--)
		{
			slaves.RemoveAt(pageIndex);
			scroll -= 1f;
		}
	}

	public virtual void onScrolledTo()
	{
		foreach (IPageNavigateListener pageNavigateListener in pageNavigateListeners)
		{
			pageNavigateListener.onArriveAt();
		}
		if (FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD)
		{
			FUI.currentCursorState.pos = Vector2.zero;
		}
	}

	public virtual void onScrollToStart()
	{
		if (profileDisplay != null)
		{
			profileDisplay.currentTab = defaultProfileTab;
		}
		foreach (IPageNavigateListener pageNavigateListener in pageNavigateListeners)
		{
			pageNavigateListener.onNavigateTo();
		}
	}

	public void scrollBy(float target)
	{
		foreach (IPageNavigateListener pageNavigateListener in pageNavigateListeners)
		{
			pageNavigateListener.onLeave();
		}
		// The leaving page's listeners are told first; slaves then hand the scroll to the master,
		// which owns the animation.
		if (isSlave())
		{
			master.scrollBy(target);
			return;
		}
		if (target > 0f && audioSource != null && nextPageSound != null)
		{
			audioSource.panStereo = 0.75f;
			audioSource.PlayOneShot(nextPageSound);
		}
		if (target < 0f && audioSource != null && prevPageSound != null)
		{
			audioSource.panStereo = -0.75f;
			audioSource.PlayOneShot(prevPageSound);
		}
		scrollOrigin = scroll;
		// Rounding snaps a scroll that starts mid-animation to a whole page. From 0.6, a next
		// press targets round(1.6) = 2.
		scrollTarget = Mathf.Round(scroll + target);
		scrollCooldown = 1f;
		// The target page hears about the scroll before the animation starts; onScrolledTo follows
		// later from applyScroll.
		slaves[Mathf.RoundToInt(scrollTarget)].onScrollToStart();
	}

	public void claimFocus(ComicFocusRoot focusRoot)
	{
		// Remembered even while locked; Update applies it when the lock clears.
		desiredFocus = focusRoot;
		if (desiredFocus != currentFocus && !isFocusLocked())
		{
			setFocus(desiredFocus);
		}
	}

	public void lockFocus()
	{
		focusExternallyLocked = true;
	}

	public void unlockFocus()
	{
		focusExternallyLocked = false;
	}

	public bool isFocusLocked()
	{
		return focusExternallyLocked || scrollCooldown > 0f;
	}

	/// <summary>
	/// Each page lights only the focus root that matches. The master passes the call on to every
	/// slave but skips its own entry so it does not recurse.
	/// </summary>
	public void setFocus(ComicFocusRoot newFocus)
	{
		currentFocus = newFocus;
		foreach (ComicFocusRoot comicFocusRoot in focusRoots)
		{
			comicFocusRoot.setFocus(comicFocusRoot == currentFocus);
		}
		foreach (PageManager slave in slaves)
		{
			if (!(slave == this))
			{
				slave.setFocus(newFocus);
			}
		}
	}

	public void setFUIProjection(bool inputOnly)
	{
		Vector2 anchorMin = FUIAnchorMin;
		Vector2 anchorMax = FUIAnchorMax;
		// Projects FUI into this page's anchored rectangle using the master's scale; the offset is
		// the anchor centre's distance from screen centre. For the page below the current one
		// (anchors -0.925 to 0.025 at scale 0.95), the Y offset is -1 REFERENCE_HEIGHT.
		FUI.setProjection(master.xScale * master.scale, master.yScale * master.scale, (0f - ((anchorMin.x + anchorMax.x - 1f) / (master.xScale * master.scale) * 0.5f)) * FUI.REFERENCE_WIDTH, (anchorMin.y + anchorMax.y - 1f) / (master.yScale * master.scale) * 0.5f * FUI.REFERENCE_HEIGHT, inputOnly, true);
	}

	public PageManager getPrevious()
	{
		if (isMaster())
		{
			return null;
		}
		int index = master.slaves.IndexOf(this);
		if (index >= 0 && --index >= 0)
		{
			return master.slaves[index];
		}
		return null;
	}

	public PageManager getNext()
	{
		if (isMaster())
		{
			return null;
		}
		int index = master.slaves.IndexOf(this);
		if (index >= 0 && ++index < master.slaves.Count)
		{
			return master.slaves[index];
		}
		return null;
	}

	public string getNextLabel()
	{
		return "UI/" + pageName + "_NextPageButtonLabel";
	}

	public string getNextSubLabel()
	{
		return string.Empty;
	}

	public string getPrevLabel()
	{
		return "UI/" + pageName + "_PreviousPageButtonLabel";
	}

	public string getPrevSubLabel()
	{
		return string.Empty;
	}

	/// <summary>
	/// Uses the mode of the page resting in view (scroll exactly 0); mid-scroll no page matches, so
	/// NONE is returned.
	/// </summary>
	public FUI.GamepadCursorMode getGamepadCursorMode()
	{
		if (slaves == null || slaves.Count == 0)
		{
			return gamepadMode;
		}
		for (int i = 0; i < slaves.Count; i++)
		{
			PageManager page = slaves[i];
			if (page != null && page.scroll == 0f)
			{
				return page.gamepadMode;
			}
		}
		return FUI.GamepadCursorMode.NONE;
	}
}
