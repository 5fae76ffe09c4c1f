/*
 * Initialises the load screen and adds one Scene per configured name before the base OnEnable
 * runs. It then marks the scenes as not yet loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class CutsceneTestPageManager : PageManager {
	[Header("Cutscene Test")]
	public List<string> sceneNames;
	public LoadScreen loadScreen;

	protected override void OnEnable(){
		this.loadScreen.init();
		foreach (var sceneName in this.sceneNames) {
			this.scenes.Add(new PageManager.Scene(sceneName));
		}

		base.OnEnable();
		this.allScenesLoaded = false;
	}
}
