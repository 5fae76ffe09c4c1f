using System.Collections.Generic;

/// <summary>
/// Shuffles for lists, in place (Fisher-Yates).
/// </summary>
public static class ListExtensions
{
	/// <summary>
	/// Uses the game's random numbers, so a seeded run shuffles the same way.
	/// </summary>
	public static void Shuffle<T>(this List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			swap(list, i, UnityEngine.Random.Range(0, i + 1));
		}
	}

	/// <summary>
	/// The same seed gives the same order for lists of the same length, and the game's own random
	/// sequence is left untouched.
	/// </summary>
	public static void ShuffleSeeded<T>(this List<T> list, int seed)
	{
		System.Random random = new System.Random(seed);
		for (int i = list.Count - 1; i > 0; i--)
		{
			swap(list, i, random.Next(i + 1));
		}
	}

	static void swap<T>(List<T> list, int a, int b)
	{
		T item = list[a];
		list[a] = list[b];
		list[b] = item;
	}
}
