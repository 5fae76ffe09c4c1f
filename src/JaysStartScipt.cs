/*
 * On start, makes the persistent player invulnerable, disables its OxygenSupply component, sets
 * its weapon handler to ignore slots and gives 900 units of every ammo type listed in its
 * inventory.
 */
using UnityEngine;

public class JaysStartScipt : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Each component is fetched without a null check, so a missing one throws here.
        FL_PlayerDamageHandler playerHealth = PlayerPersistence.instance.GetComponent<FL_PlayerDamageHandler>();
        playerHealth.invulnerable = true;

        OxygenSupply oxyGen = PlayerPersistence.instance.GetComponent<OxygenSupply>();
        oxyGen.enabled = false;

        FL_WeaponHandler weapons = PlayerPersistence.instance.GetComponent<FL_WeaponHandler>();
        weapons.ignoreSlots = true;

        FL_PlayerInventory inventory = PlayerPersistence.instance.GetComponent<FL_PlayerInventory>();
        foreach(AmmoItem ammo in inventory.ammoTypes)
        {
            inventory.TryGiveUnits(ammo, 900);
        }
        
    }

} 
