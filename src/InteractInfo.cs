/*
 * Holds the data for one interaction prompt: target object, text, optional follow-up text, kind,
 * crosshair mode and merit cost, all set once by the constructor and kept as public fields.
 */
using UnityEngine;
using I2.Loc;

public class InteractInfo
{
    #region Constructor: InteractInfo
    /// <summary>
    /// Only the object and text are required; the defaults give a normal interaction with the use
    /// crosshair, no follow-up and zero cost.
    /// </summary>
    public InteractInfo(GameObject interactObject, string interactText, string followupText = null, 
		INTERACT_TYPE interactType = INTERACT_TYPE.NORMAL, FL_Crosshair.MODE crosshairMode = FL_Crosshair.MODE.USE, int meritCost = 0)
    {
		this.interactObject 	= interactObject;
		this.interactText 		= interactText;
		this.followupText 		= followupText;
		this.interactType 		= interactType;
		this.crosshairMode 		= crosshairMode;
		this.meritCost = meritCost;
	}
	#endregion
	#region Public variables: InteractInfo
	public GameObject interactObject;
	public string interactText;
	public string followupText;
	public enum INTERACT_TYPE { NORMAL, HACK, NOT_POSSIBLE };
	public INTERACT_TYPE interactType;
	public FL_Crosshair.MODE crosshairMode;
	public int meritCost;
	#endregion
}
