using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The developer console's frame-rate survey of a level: the main camera is put at every spawn
/// point in turn, left there for sampleSeconds, and the average frame rate seen from each is
/// logged, then the worst one. The camera goes back where it was at the end.
/// </summary>
public class FramerateTest : MonoBehaviour
{
	public float settleSeconds = 0.5f;
	public float sampleSeconds = 2f;
	public float eyeHeight = 1.6f;

	private bool testing;

	public void StartTesting()
	{
		if (!testing)
		{
			StartCoroutine(test());
		}
	}

	private IEnumerator test()
	{
		Camera camera = Camera.main;
		SpawnPoint[] spawns = FindObjectsOfType<SpawnPoint>();
		if (camera == null || spawns.Length == 0)
		{
			Debug.Log("Framerate test: no camera or no spawn points");
			yield break;
		}
		testing = true;
		Transform view = camera.transform;
		Vector3 startPosition = view.position;
		Quaternion startRotation = view.rotation;
		List<string> results = new List<string>();
		float worstFps = float.MaxValue;
		string worstSpawn = null;
		foreach (SpawnPoint spawn in spawns)
		{
			view.position = spawn.transform.position + Vector3.up * eyeHeight;
			view.rotation = spawn.transform.rotation;
			yield return new WaitForSecondsRealtime(settleSeconds);
			int frames = 0;
			float start = Time.unscaledTime;
			while (Time.unscaledTime - start < sampleSeconds)
			{
				yield return null;
				frames++;
			}
			float fps = frames / (Time.unscaledTime - start);
			results.Add(spawn.name + ": " + fps.ToString("0.0") + " fps");
			if (fps < worstFps)
			{
				worstFps = fps;
				worstSpawn = spawn.name;
			}
		}
		view.position = startPosition;
		view.rotation = startRotation;
		Debug.Log("Framerate test\n" + string.Join("\n", results) + "\nWorst: " + worstSpawn + " " + worstFps.ToString("0.0") + " fps");
		testing = false;
	}
}
