using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's door to the platform it runs on. It picks, from its bindings, the Platform made for
/// the kind of machine it runs on, makes it and hands every call to it: the user, saves and
/// persistent data, stats, presence, and what the platform says about DLC ownership and its store.
/// One instance lives across scene loads; a later copy removes itself.
/// </summary>
public class PlatformManager : MonoBehaviour
{
	public enum DLC
	{
		BASE,
		TYDY,
	}

	/// <summary>
	/// The kinds of machine a build can run on; a binding names the Platform prefab for each.
	/// </summary>
	public enum PlatformType
	{
		DESKTOP,
		CONSOLE,
	}

	public static PlatformManager Instance { get; private set; }

	public List<PlatformBinding> platforms = new List<PlatformBinding>();

	/// <summary>
	/// Raised when the platform's user signs in (true), fails to or signs out (false).
	/// </summary>
	public Action<bool> UserChanged;

	/// <summary>
	/// Toggled by the developer console's tydy command. Ownership is asked of the platform only,
	/// so the toggle grants nothing.
	/// </summary>
	public bool tydyPurchasedDebug;

	protected Platform platform;

	public bool IsUserLoggedIn { get; private set; }

	public static PlatformType CurrentPlatformType
	{
		get { return Application.isConsolePlatform ? PlatformType.CONSOLE : PlatformType.DESKTOP; }
	}

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(this);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);

		PlatformBinding binding = platforms.Find(b => b != null && b.platform == CurrentPlatformType && b.platformPrefab != null);
		if (binding != null)
		{
			platform = Instantiate(binding.platformPrefab, transform);
		}
		else
		{
			// Without a binding the base Platform answers: no user, no saves, nothing but the base
			// game owned.
			Debug.LogError("[Platform] No platform is bound for " + CurrentPlatformType);
			platform = gameObject.AddComponent<Platform>();
		}
		platform.UserChanged += onPlatformUserChanged;
		platform.Initalise();
		platform.InitialiseInput();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			if (platform != null)
			{
				platform.UserChanged -= onPlatformUserChanged;
				platform.CleanUp();
			}
			Instance = null;
		}
	}

	private void onPlatformUserChanged(bool success)
	{
		IsUserLoggedIn = success;
		if (UserChanged != null)
			UserChanged(success);
	}

	public void SetUser()
	{
		platform.SetUser();
	}

	public void LoadData(string bufferName, Action<byte[]> dataLoadedCallback)
	{
		platform.LoadData(bufferName, dataLoadedCallback);
	}

	public void SaveData(string bufferName, byte[] data)
	{
		platform.SaveData(bufferName, data);
	}

	public bool SaveExists()
	{
		return platform.SaveExists();
	}

	public void DeleteData(string bufferName)
	{
		platform.DeleteData(bufferName);
	}

	public void UpdateStat(SocialStat stat, int value)
	{
		platform.UpdateStat(stat, value);
	}

	public void SetPresence(string presenceLocation)
	{
		platform.SetPresence(presenceLocation);
	}

	public void UnlockAchievement(string achievementId)
	{
		platform.UnlockAchievement(achievementId);
	}

	public void ClearAchievements()
	{
		platform.ClearAchievements();
	}

	public bool ownsDLC(DLC dlc)
	{
		return platform.ownsDLC(dlc);
	}

	public bool isDLCPurchasable(DLC dlc)
	{
		return platform.isDLCPurchasable(dlc);
	}

	public bool showStoreButtonForDLC(DLC dlc)
	{
		return platform.showStoreButtonForDLC(dlc);
	}

	/// <summary>
	/// Platform has no store page to open, so this only reports the request; the button that
	/// calls it shows only where showStoreButtonForDLC says a store exists.
	/// </summary>
	public void ShowStoreForDLC(DLC dlc)
	{
		Debug.LogWarning("[Platform] No store to show " + dlc + " on " + CurrentPlatformType);
	}
}
