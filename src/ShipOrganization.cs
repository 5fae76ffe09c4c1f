/// <summary>
/// The organisation a ship belongs to; it picks the ship's names, materials and music.
/// </summary>
public enum ShipOrganization
{
	NONE,
	CNT,
	KRE,
	LUX,
	OTO,
	PAC,
	STR,
	TYDY,
	WCG,
	XON
}
