/*
 * Runs a cutscene page. On first arrival it posts the start audio event and plays the child
 * CutsceneAnimation. Each LateUpdate it draws the page and its next and previous buttons. Input is
 * locked while the animation plays or the page scrolls, and the lock is released at the end of the
 * frame. The pause and audio calls are forwarded to the animation.
 */
using UnityEngine;

public class CutsceneScreen : MonoBehaviour, IPageNavigateListener {
	public Vector2 prevPageButtonOffset;
	public Vector2 nextPageButtonOffset;
	protected PageManager pageManager;
	protected CutsceneAnimation cutsceneAnim;
	public string startAudioEvent;

	private void Start() {
		// Components are cached here. LateUpdate needs pageManager, while cutsceneAnim may be
		// absent.
		this.pageManager = GetComponent<PageManager>();
		this.cutsceneAnim = GetComponentInChildren<CutsceneAnimation>();
	}

	public virtual void onNavigateTo() {
		WiseGlobal.instance.GetComponent<WiseMusic>().SetPageState(WiseMusic.PAGE_STATE.TITLES);
	}

	public void onArriveAt() {
		// hasPlayed keeps the animation and start sound from replaying on later visits.
		if (this.cutsceneAnim != null && !this.cutsceneAnim.hasPlayed) {
			if (startAudioEvent != null && startAudioEvent != string.Empty) {
				AkSoundEngine.PostEvent(startAudioEvent, this.gameObject);
			}
			this.cutsceneAnim.play();
		}
	}

	public void onLeave() {
		
	}

	private void Update () {
	
	}

	private void LateUpdate() {
    	// Drawing is skipped until every scene is loaded and no load is running, and while the
    	// page is scrolled two or more pages away, for example at scroll 2.3.
    	if (!PageManager.master.allScenesLoaded || (LoadScreen.hasInstance && LoadScreen.instance.isLoading) || (this.pageManager != null && Mathf.Abs(this.pageManager.scroll) >= 2) ) {
			return;
		}

		this.pageManager.draw(true);
		bool isPlaying = (this.cutsceneAnim != null)?this.cutsceneAnim.isPlaying():false;
		// The lock covers the buttons drawn below, so they ignore clicks during playback or
		// scrolling.
		FUI.setInputLock(isPlaying || this.pageManager.scroll != 0);

		PageManager next = this.pageManager.getNext();
		if (next != null) {
			if (FUI.drawButton(
				next.getNextLabel(), next.getNextSubLabel(),
				FUI.width - FUI.gutter * 3 + this.nextPageButtonOffset.x, FUI.height - FUI.gutter * 0.5f + this.nextPageButtonOffset.y,
				1, 1,
				null, true, null, null, null, null, "Next Page")) {
				this.pageManager.onNextButton();
			}
		}

		PageManager prev = this.pageManager.getPrevious();
		if (prev != null) {
			if (FUI.drawButton(
				prev.getPrevLabel(), prev.getPrevSubLabel(),
				FUI.gutter * 3 + this.prevPageButtonOffset.x, FUI.gutter * 0.5f + this.prevPageButtonOffset.y,
				0, 0,
				null, true, null, null, null, null, "Previous Page")) {
				this.pageManager.onPrevButton();
			}
		}
		// The lock is released after the buttons, so it does not carry over to other UI.
		FUI.setInputLock(false);
    }

	public void pause() {
		this.cutsceneAnim.pause();
	}

	public void postSpeechAudioEvent(string audioEvent) {
		this.cutsceneAnim.postSpeechAudioEvent(audioEvent);
	}

	public void postAudioEvent(string audioEvent) {
		this.cutsceneAnim.postAudioEvent(audioEvent);
	}

	public void postManualAudioEvent(string audioEvent) {
		this.cutsceneAnim.postManualAudioEvent(audioEvent);
	}
}
