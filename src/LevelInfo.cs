using System;
using UnityEngine;

/// <summary>
/// Sits in each ship level's scene and describes it (its Data); while a level is loaded it is the
/// instance that the HUD, the mission and the ship dressing read. The static helpers weigh a
/// level's data for campaign generation.
/// </summary>
public class LevelInfo : MonoBehaviour
{
	/// <summary>
	/// LevelInfoData under the name the level and its summaries use.
	/// </summary>
	[Serializable]
	public class Data : LevelInfoData
	{
	}

	public static LevelInfo instance;

	public Data data = new Data();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// The factor for the depth from the data's occurrence table; 0 means never at that depth.
	/// </summary>
	public static float occursAtDepth(Data data, int depth)
	{
		float[] table = data.occurrenceByDepth;
		if (table == null || table.Length == 0 || depth < 0)
		{
			return 0f;
		}
		return table[Mathf.Min(depth, table.Length - 1)];
	}

	/// <summary>
	/// The level's weight in a weighted pick at this depth.
	/// </summary>
	public static float selectionWeight(Data data, int depth)
	{
		return data.selectionWeight * occursAtDepth(data, depth);
	}
}
