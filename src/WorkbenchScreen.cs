/*
 * Runs a screen with two panels, an upgrade workbench and a parts locker, and keeps their elements
 * in step with the player's upgrades and inventory. OnEnable collects the child elements,
 * initialises each one with this screen and gathers their distinct overlays. onNavigateTo restores
 * each upgrade element's last shown state, then onArriveAt animates forward any upgrade whose
 * state has progressed, locking the cursor and focus. Update polls until every element animation
 * ends, then unlocks, saves and may queue the "one" cutscene and turn the page. The parts locker
 * switches between build and recycle modes, and partsRecycling tracks which one is showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorkbenchScreen : MonoBehaviour, IPageNavigateListener
{
	public ComicFocusRoot		upgradeFocusRoot;

	public GameObject			workbench;
	public GameObject			partsLocker;
	public GameObject			partsBuildMode;
	public GameObject			partsRecycleMode;

	public ConfirmProgress      confirmOverlay;

	public float				updateAnimDelay = 0.2f;

	/// <summary>
	/// Set by animateUpgrades and cleared only by Update once no element is still animating; the
	/// cursor and focus stay locked for that whole span.
	/// </summary>
	private bool				isAnimating = false;
	/// <summary>
	/// Once set, it stays true through the rest of an animateUpgrades pass; only Update clears it,
	/// after the animations finish.
	/// </summary>
	private bool				isAnimatingProgressBuild = false;
	List<UpgradeOverlay>		upgradeOverlays;
	List<PartOverlay>			partOverlays;
	/// <summary>
	/// True while the recycle panel is showing; showWorkbench switches back to build mode when it
	/// is set.
	/// </summary>
	private bool				partsRecycling = false;

	[Header("Audio")]
	public string				showWorkbenchAudio;
	public string				showPartsLockerAudio;
	public string				recycleModeStart;
	public string				recycleModeEnd;
	
	List<UnityEngine.UI.UpgradeElement> upgradeElements;
	List<UnityEngine.UI.PartElement> partElements;


	void OnEnable()
	{
		upgradeElements = new List<UnityEngine.UI.UpgradeElement>();
		// Passing true includes inactive children, so elements under a hidden panel are found too.
		workbench.GetComponentsInChildren(true, upgradeElements);

		partElements = new List<UnityEngine.UI.PartElement>();
		partsLocker.GetComponentsInChildren(true, partElements);

		upgradeOverlays = new List<UpgradeOverlay>();
		foreach (UnityEngine.UI.UpgradeElement element in upgradeElements)
		{
			element.init(this);
			// Several elements may share one overlay; the Contains check keeps each overlay only
			// once, and null overlays are skipped.
			if (!upgradeOverlays.Contains(element.overlay) && element.overlay != null)
			{
				upgradeOverlays.Add(element.overlay);
			}
		}
		hideUpgradeOverlays();
		// animateUpgrades walks this list in order, so the sort decides the order of the staggered
		// animation delays.
		upgradeElements.Sort();

		partOverlays = new List<PartOverlay>();
		foreach (UnityEngine.UI.PartElement element in partElements)
		{			
			element.init(this);
			if (!partOverlays.Contains(element.overlay) && element.overlay != null)
			{
				partOverlays.Add(element.overlay);
			}
		}
		hidePartOverlays();
	}


	void Update()
	{
		// Rescans every frame; the flag stays true while any element reports it is still
		// animating.
		if (isAnimating)
		{
			isAnimating = false;
			foreach (UnityEngine.UI.UpgradeElement element in upgradeElements)
			{
				if (element.isAnimating())
				{
					isAnimating = true;
					break;
				}
			}
			if (!isAnimating)
			{
				vp_Utility.LockCursor = false;
				PageManager.master.unlockFocus();

				// The save runs only once, after the last animation has finished.
				Campaign.instance.Save(null);

				if (isAnimatingProgressBuild)
				{
					isAnimatingProgressBuild = false;

					// Go straight to the progress build:
					Campaign.instance.clearMap();
					Campaign.Cutscene cutscene = Campaign.instance.cutscenes.Find(x => x.name == "one");
					// Scenes are added first to last, so they end up in the page list in the
					// order of the cutscene's array. This loop throws if no cutscene named "one"
					// exists, because Find returns null.
					for (int i = 0; i < cutscene.scenes.Length; ++i)
					{
						PageManager.master.scenes.Add(new PageManager.Scene(cutscene.scenes[i]));
					}
					PageManager.master.loadAdditionalPages();
					// The queued pages load on a later frame; the page turns once they are there.
					StartCoroutine(turnOnceLoaded());
				}
			}
		}
	}

	public void onNavigateTo()
	{

		PlayerPersistence player = Campaign.instance.getPlayer();
		player.GetComponent<Upgrades>().refreshStates();

		// Switches panels without animating; the animation is left to onArriveAt.
		showWorkbench(false);

		foreach(UnityEngine.UI.UpgradeElement element in upgradeElements)
		{
			element.stopAnimating();
			element.refreshUpgrades();
			// Shows the previously displayed state rather than the current one, so onArriveAt has
			// a starting point to animate from. nextUpgrade wins; builtUpgrade is used only when
			// there is no next upgrade and it is not hidden, otherwise the display is left as it
			// is.
			if (element.nextUpgrade != null )
			{
				element.setDisplay(element.nextUpgrade.previouslyDisplayedState);
			} else if (element.builtUpgrade != null && !element.builtUpgrade.hidden)
			{
				element.setDisplay(element.builtUpgrade.previouslyDisplayedState);
			}
		}
	}

	public void onArriveAt()
	{
		animateUpgrades();
		WiseGlobal.instance.GetComponent<WiseMusic>().SetPageState(WiseMusic.PAGE_STATE.WORKBENCH);
	}

	public void onLeave()
	{
		WiseGlobal.instance.GetComponent<WiseMusic>().SetPageState(WiseMusic.PAGE_STATE.TITLES);
	}

	public void animateUpgrades()
	{
		// Each progressing element starts later than the one before: with updateAnimDelay 0.2,
		// three of them start at 0, 0.2 and 0.4 seconds.
		float delay = 0;

		foreach(UnityEngine.UI.UpgradeElement element in upgradeElements)
		{
			element.stopAnimating();

			// The upgrade to animate to is the nextUpgrade
			Upgrade upgrade = element.nextUpgrade;

			// Upgrades whose state has not changed are skipped. Because previouslyDisplayedState
			// is set below, a second call does nothing until the state changes again.
			if (upgrade != null && !upgrade.previouslyDisplayedState.Equals(upgrade.state))
			{
				if (upgrade.state.isMoreProgressedThan(upgrade.previouslyDisplayedState))
				{
					// Animate forward to the new state, staggering each element
					// by a brief pause to build suspense
					element.animateTo(upgrade.state, delay);
					delay += updateAnimDelay;

					isAnimating = true;

					// The OR keeps the flag true once any animated upgrade is both a progress
					// upgrade and crafted.
					isAnimatingProgressBuild = isAnimatingProgressBuild || (upgrade.isProgress && upgrade.crafted);
				} else
				{
					// We're devolving a state, so just immediately update
					element.setDisplay(upgrade.state);
				}

				// Update the 'previous state' so we don't try to animate back from here.
				upgrade.previouslyDisplayedState = upgrade.state;
			}
		}

		if (isAnimating)
		{
			vp_Utility.LockCursor = true;

			PageManager.master.setFocus(upgradeFocusRoot);
			PageManager.master.lockFocus();

			hideUpgradeOverlays();
		}
	}


	public void refreshParts()
	{
		// Collects the parts of every visible, non-hidden upgrade plus every part in the
		// inventory; the IndexOf checks keep each part only once.
		List<PartItem> craftedParts = new List<PartItem>();
		PlayerPersistence player = Campaign.instance.getPlayer();

		foreach(Upgrade upgrade in player.GetComponent<Upgrades>().upgrades)
		{
			if (upgrade.state.phase != UpgradeState.Phase.INVISIBLE && !upgrade.hidden)
			{
				foreach(PartItem part in upgrade.parts)
				{
					if (craftedParts.IndexOf(part) < 0)
					{
						craftedParts.Add(part);
					}
				}
			}
		}

		FL_PlayerInventory playerInventory = player.GetComponent<FL_PlayerInventory>();

		List<PartItem> availableParts = playerInventory.getAllParts();
		foreach(PartItem part in availableParts)
		{
			if (craftedParts.IndexOf(part) < 0)
			{
				craftedParts.Add(part);
			}
		}

		foreach (UnityEngine.UI.PartElement element in partElements)
		{
			if (element.part != null)
			{
				// A part counts as crafted if either source above listed it.
				bool crafted = craftedParts.IndexOf(element.part) >= 0;
				bool canBuild = element.part.canBuildFrom(playerInventory);
				int count = playerInventory.getUnitCount(element.part);

				element.setDisplayState(crafted, canBuild, count);
			}
		}
	}

	public void hideUpgradeOverlays()
	{
		foreach(UpgradeOverlay overlay in upgradeOverlays)
		{
			overlay.gameObject.SetActive(false);
		}
	}

	public void hidePartOverlays()
	{
		foreach(PartOverlay overlay in partOverlays)
		{
			overlay.gameObject.SetActive(false);
		}
	}

	public bool getIsAnimating()
	{
		return isAnimating;
	}

	public void showWorkbench(bool animate = true)
	{
		// Leaving the locker while in recycle mode switches back to build mode first, which also
		// posts the recycleModeEnd audio.
		if (partsRecycling)
			showPartsBuild();

		if (animate)
		{
			animateUpgrades();
		}
		
		partsLocker.SetActive(false);
		workbench.SetActive(true);
		hideUpgradeOverlays();

		AkSoundEngine.PostEvent(showWorkbenchAudio, gameObject);
	}

	public void returnFromPartsLocker()
	{
		showWorkbench(true);
	}

	public void showPartsLocker()
	{
		refreshParts();
		
		workbench.SetActive(false);
		partsLocker.SetActive(true);
		hidePartOverlays();

		AkSoundEngine.PostEvent(showPartsLockerAudio, gameObject);
	}

	public void showPartsBuild()
	{
		partsBuildMode.SetActive(true);
		partsRecycleMode.SetActive(false);
		partsRecycling = false;

		foreach(UnityEngine.UI.PartElement element in partElements)
			element.refreshDisplay();

		AkSoundEngine.PostEvent(recycleModeEnd, gameObject);
	}

	public void showPartsRecycle()
	{
		partsBuildMode.SetActive(false);
		partsRecycleMode.SetActive(true);
		partsRecycling = true;

		foreach(UnityEngine.UI.PartElement element in partElements)
			element.refreshDisplay();

		AkSoundEngine.PostEvent(recycleModeStart, gameObject);
	}

	public bool getPartsRecycling()
	{
		return partsRecycling;
	}

	IEnumerator turnOnceLoaded()
	{
		// Checks once per frame. TrueForAll returns true for an empty list, so an empty scene list
		// means no wait at all.
		while (!PageManager.master.scenes.TrueForAll(scene => scene.loaded))
			yield return null;
		PageManager.master.onNextButton();
	}
}
