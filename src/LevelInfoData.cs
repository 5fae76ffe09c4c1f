using System;
using UnityEngine;

/// <summary>
/// What a ship level is like, read by campaign generation, the destination panel and the mission:
/// its look on the star map, its organisation and size, how often it occurs at each depth, the
/// counts of its defences and enemies, and what it is known for. LevelInfo holds it under the name
/// LevelInfo.Data, and each level summary keeps a copy.
/// </summary>
[Serializable]
public class LevelInfoData
{
	public enum LevelSize
	{
		SMALL,
		MED,
		LARGE
	}

	[Header("Identity")]
	public string shipClass;
	public string defaultShipName;
	public bool noName;
	public ShipOrganization shipOrganization;
	public LevelSize size = LevelSize.MED;

	[Header("Star Map")]
	public Sprite locationSprite;
	public Sprite inaccessibleLocationSprite;
	public Sprite explodingSprite;
	/// <summary>
	/// A star-map entity placed beside this ship whenever it is generated.
	/// </summary>
	public StarMapEntity fixedEntity;

	[Header("Selection")]
	public int selectionWeight = 1;
	/// <summary>
	/// How likely the ship is at each depth (index 0 is the first depth): a factor on its selection
	/// weight, 0 where it never occurs. Depths past the end of the array take the last entry.
	/// </summary>
	public float[] occurrenceByDepth = { 1f };

	[Header("Population")]
	public int minEnemyGroups;
	public int maxEnemyGroups;
	public int minSpawners;
	public int maxSpawners;
	public int minTurrets;
	public int maxTurrets;
	public int minCameras;
	public int maxCameras;
	public int minSecurityBots;
	public int maxSecurityBots;
	public int minRadiation;
	public int maxRadiation;

	[Header("Features")]
	public ShipTrait.Tag[] fixedTraits = new ShipTrait.Tag[0];
	public FL_UnitType[] featuredLoot = new FL_UnitType[0];
	/// <summary>
	/// Parallel to featuredLoot: true where the ship holds lots of that item.
	/// </summary>
	public bool[] lotsOfLoot = new bool[0];
	public ComponentItem[] featuredComponents = new ComponentItem[0];
	public bool lotsOfComponent;
	public GameObject featuredTerminal;
	/// <summary>
	/// The ship asks for no fuel to be found before leaving.
	/// </summary>
	public bool noFuelObjective;
}
