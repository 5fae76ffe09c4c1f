using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Finds objects of the loaded scene whether they are active or not: the engine's own finds see
/// active objects only, so those are tried first and the scene's hierarchy is searched after.
/// </summary>
public class GameObjectFinder
{
	public static GameObject find(string name)
	{
		GameObject found = GameObject.Find(name);
		if (found != null)
		{
			return found;
		}
		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
			{
				if (t.name == name)
				{
					return t.gameObject;
				}
			}
		}
		return null;
	}

	public static T find<T>() where T : Component
	{
		T found = Object.FindObjectOfType<T>();
		if (found != null)
		{
			return found;
		}
		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
		{
			T[] inactive = root.GetComponentsInChildren<T>(true);
			if (inactive.Length > 0)
			{
				return inactive[0];
			}
		}
		return null;
	}
}
