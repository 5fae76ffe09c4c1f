using UnityEngine;

[System.Serializable]
public class ScavengeLevel
{
	//The percent chance that a container in this level will contain a set of items to scavenge.
	public float chance;
	//The items that can spawn.
	public ScavengeItem[] items;

	[System.Serializable]
	public class ScavengeItem
	{
		public FL_UnitType unitType; //the item to scavenge
		public int minCount = 1; //the minimum number of items to scavenge
		/// <summary>
		/// minCount should not exceed maxCount.
		/// </summary>
		public int maxCount = 1; //the maximum number of items to scavenge
	}
}

public class ScavengeData : MonoBehaviour
{
	public ScavengeLevel[] scavengeDataByLevel;
}
