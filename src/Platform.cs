/*
 * Base class for per-platform services such as users, achievements, saves, presence and DLC. Every
 * method is virtual with a fallback that subclasses override. Most fallbacks do nothing, but a few
 * return fixed values and getDataPath throws.
 */
using UnityEngine;
using System;
using Rewired;

public class Platform : MonoBehaviour
{
	/// <summary>
	/// Invoked with a flag when the active user changes.
	/// </summary>
	public System.Action<bool> UserChanged; 

	public virtual void Initalise() {}

	public virtual void InitialiseInput() {}
	//do we want to override the input screen?
	public virtual bool WantsPause() {
		return false;
	}

	public virtual void CleanUp() {}

	public virtual void SetUser() {}
	public virtual void RemoveUser() {}

	public virtual void UnlockAchievement(string a_achievementId) {}	
	public virtual void ClearAchievements() {Debug.LogWarning("Clear achievements not implemented for this platform");}
	public virtual string GetCurrentUserName() {return "NO USER";}
	/// <summary>
	/// Each call allocates a new blank 256x256 texture.
	/// </summary>
	public virtual Texture2D GetCurrentUserImage() {return new Texture2D(256,256);}

	/// <summary>
	/// The default never invokes a_dataLoadedCallback.
	/// </summary>
	public virtual void LoadData(string a_bufferName, Action<byte[]> a_dataLoadedCallback) {}
	public virtual void SaveData(string a_bufferName, byte[] a_data) {}

	public virtual bool SaveExists() {return false;}

	public virtual void DeleteData(string a_bufferName) {}
	public virtual void ResetData() {}

	/// <summary>
	/// Subclasses that need file paths must override this, because the fallback always throws.
	/// </summary>
	public virtual string getDataPath(string a_bufferName) {throw new Exception ("getDataPath not implemented for this platform");}

	/// <summary>
	/// The callback runs at once with an empty string, before this method returns.
	/// </summary>
	public virtual void GetTextInput(string a_title, string a_subtitle, string a_default, Action<string> a_callback) {a_callback(string.Empty);}

	public virtual void UpdateStat(SocialStat a_stat,int a_value, bool a_flush = false) {}

	//presence is a fluid environment so it could change often
	public virtual void SetPresence(PresenceLocation a_location){}
	public virtual void SetPresence (string a_presenceLocation) {}

	/// <summary>
	/// Only the base game counts as owned by default.
	/// </summary>
	public virtual bool ownsDLC(PlatformManager.DLC dlc) {return dlc == PlatformManager.DLC.BASE;}
	public virtual bool isDLCPurchasable(PlatformManager.DLC dlc) {return false;}
	public virtual bool showStoreButtonForDLC(PlatformManager.DLC dlc){return false;}

}
