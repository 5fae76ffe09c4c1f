/*
 * Recolors the ship by overwriting shared materials. ApplyShipColor, run at Start, maps the
 * level's ship organization to a letter. SetColor expands that letter to a phonetic word and finds
 * each ships entry with that name. For each swap in that entry, it copies the source material's
 * properties onto the dest material.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipMaterialSelector : MonoBehaviour
{
	[System.Serializable]
	public class MaterialSwap
	{
		public Material source;
		public Material dest;
	}

	[System.Serializable]
	public class ShipMaterial
	{
		public string name;
		public List<MaterialSwap> materialSwaps;
	}

	public List<ShipMaterial> ships;
	// Use this for initialization
	void Start ()
    {
        ApplyShipColor();
    }

    public void ApplyShipColor()
    {
        // Without a LevelInfo nothing is recolored; only a log line is written.
        if (LevelInfo.instance == null)
        {
            Debug.Log("Failed to find the level info object");
            return;
        }

        // Organizations not listed fall back to "A", the same as KRE.
        switch (LevelInfo.instance.data.shipOrganization)
        {
            case ShipOrganization.CNT:
                SetColor("C");
                break;
            case ShipOrganization.KRE:
                SetColor("A");
                break;
            case ShipOrganization.OTO:
                SetColor("D");
                break;
            case ShipOrganization.LUX:
                SetColor("G");
                break;
            case ShipOrganization.PAC:
                SetColor("B");
                break;
            case ShipOrganization.WCG:
                SetColor("F");
                break;
            case ShipOrganization.XON:
                SetColor("E");
                break;
            case ShipOrganization.STR:
                SetColor("H");
                break;
            case ShipOrganization.TYDY:
                SetColor("I");
                break;
            default:
                SetColor("A");
                break;
        }
    }


	public void SetColor(string color)
	{
		if (color == "A" || color == "a")
			color = "Alpha";
		if (color == "B" || color == "b")
			color = "Bravo";
		if (color == "C" || color == "c")
			color = "Charlie";
		if (color == "D" || color == "d")
			color = "Delta";
		if (color == "E" || color == "e")
			color = "Echo";
		if (color == "F" || color == "f")
			color = "Foxtrot";
		if (color == "G" || color == "g")
			color = "Golf";
		if (color == "H" || color == "h")
			color = "Hotel";
		if (color == "I" || color == "i")
			color = "India";
		foreach (ShipMaterial ship in ships)
		{
			// Every entry with a matching name is applied, not only the first.
			if(ship.name == color)
			{
				foreach(MaterialSwap swap in ship.materialSwaps)
				{
					Material source = swap.source;
					Material dest = swap.dest;
					// Swaps whose source and dest are the same material are skipped.
					if(dest != source)
					{
						dest.CopyPropertiesFromMaterial(source);
					}
				}
			}
		}
	}
}
