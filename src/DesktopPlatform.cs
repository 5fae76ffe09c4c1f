using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The Platform of a desktop build with no store: the player is the machine's own user, signed in
/// from the start; each data buffer ("VB" the campaign save, "VB_Persist" the persistent progress)
/// is a file under Application.persistentDataPath. Achievements, stats and presence have nowhere to
/// go, and DLC ownership stays with the base (only the base game owned, nothing purchasable).
/// </summary>
public class DesktopPlatform : Platform
{
	/// <summary>
	/// The buffer that holds the campaign save, which SaveExists looks for.
	/// </summary>
	public const string SaveBuffer = "VB";

	public const string FileExtension = ".sav";

	public override void Initalise()
	{
		SetUser();
	}

	public override void SetUser()
	{
		if (UserChanged != null)
			UserChanged(true);
	}

	public override string getDataPath(string a_bufferName)
	{
		return Path.Combine(Application.persistentDataPath, a_bufferName + FileExtension);
	}

	/// <summary>
	/// Answers at once: the buffer's bytes, or null when it was never saved.
	/// </summary>
	public override void LoadData(string a_bufferName, Action<byte[]> a_dataLoadedCallback)
	{
		string path = getDataPath(a_bufferName);
		a_dataLoadedCallback(File.Exists(path) ? File.ReadAllBytes(path) : null);
	}

	/// <summary>
	/// Writes beside the old file first and then swaps it in, so a failed write leaves the previous
	/// save whole.
	/// </summary>
	public override void SaveData(string a_bufferName, byte[] a_data)
	{
		string path = getDataPath(a_bufferName);
		string temp = path + ".tmp";
		File.WriteAllBytes(temp, a_data);
		File.Move(temp, path, true);
	}

	public override bool SaveExists()
	{
		return File.Exists(getDataPath(SaveBuffer));
	}

	public override void DeleteData(string a_bufferName)
	{
		string path = getDataPath(a_bufferName);
		if (File.Exists(path))
			File.Delete(path);
	}
}
