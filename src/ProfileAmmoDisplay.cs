/*
 * Holds two TextMeshPro labels, one for an ammo type and one for its count.
 */
using UnityEngine;
using Rewired;
using SWS;
using RootMotion.FinalIK;
using TMPro;
using I2.Loc;
using PigeonCoopToolkit.Effects.Trails;
public class ProfileAmmoDisplay : MonoBehaviour
{
	public TextMeshProUGUI typeText;

	public TextMeshProUGUI countText;

	public ProfileAmmoDisplay()
	{
	}
}
