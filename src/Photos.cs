/*
 * Holds the male and female portrait textures for one character trait and hands out their names
 * one at a time in a seeded shuffled order. Shuffle must run before getNextMale or getNextFemale,
 * and the current positions are stored in and restored from save data under keys built from the
 * trait's name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Photos
{
	public CharacterTrait.Tag trait;
	public float priority;
	public List<Texture> male;
	public List<Texture> female;

	[HideInInspector]
	public List<Texture> orderedMale;
	[HideInInspector]
	public List<Texture> orderedFemale;

	[HideInInspector]
	public int currentMaleIndex;
	[HideInInspector]
	public int currentFemaleIndex;

	public void Shuffle(int seed)
	{
		orderedMale = new List<Texture> (male);
		orderedMale.ShuffleSeeded (seed);
		orderedFemale = new List<Texture> (female);
		orderedFemale.ShuffleSeeded (seed);
	}

	public void ReadKeys(SaveData saveData)
	{
		currentMaleIndex = saveData.GetValue ("campaign.photos.male." + trait.ToString(), 0);
		currentFemaleIndex = saveData.GetValue ("campaign.photos.female." + trait.ToString(), 0);
	}

	public void AddKeys(SaveData saveData)
	{
		saveData ["campaign.photos.male." + trait.ToString ()] = currentMaleIndex;
		saveData ["campaign.photos.female." + trait.ToString ()] = currentFemaleIndex;
	}

	/// <summary>
	/// Returns the texture name at the current position, then wraps to 0 after the last one; for
	/// example, with 3 textures the indices run 0, 1, 2, 0. Shuffle must have run first, and the
	/// list needs at least one texture.
	/// </summary>
	public string getNextMale()
	{
		string nextMale = orderedMale[currentMaleIndex++].name;
		if (currentMaleIndex >= orderedMale.Count)
		{
			currentMaleIndex = 0;
		}
		return nextMale;
	}

	public string getNextFemale()
	{
		string nextFemale = orderedFemale[currentFemaleIndex++].name;
		if (currentFemaleIndex >= orderedFemale.Count)
		{
			currentFemaleIndex = 0;
		}
		return nextFemale;
	}

	/// <summary>
	/// Comparison for List.Sort that puts higher priority first, returning -1 when the first
	/// argument's priority is greater.
	/// </summary>
	public static int highestPriorityFirst(Photos photoOne, Photos photoTwo)
	{
		if (photoOne.priority > photoTwo.priority)
			return -1;
		else if (photoOne.priority < photoTwo.priority)
			return 1;
		else
			return 0;
	}
}
