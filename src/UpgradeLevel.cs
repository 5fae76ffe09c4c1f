/*
 * Holds an integer upgrade level on a game object, starting at 1.
 */
using UnityEngine;

public class UpgradeLevel : MonoBehaviour
{
	public int level = 1;

}
