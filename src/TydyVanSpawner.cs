/*
 * Spawns the van prefab as a child of this object, placed in local space. It does so only when the
 * current campaign location is a level whose instance has at least one cleaning bot.
 */
using UnityEngine;
using I2.Loc;

public class TydyVanSpawner : MonoBehaviour
{ 
    public GameObject tydyVanPrefab;

    void Start()
    {
        if (Campaign.instance != null && Campaign.instance.currentLocation != null &&
            Campaign.instance.currentLocation is LevelCampaignLocation &&
            (Campaign.instance.currentLocation as LevelCampaignLocation).levelInstance.cleaningBotCount > 0)
        {
            Instantiate<GameObject>(tydyVanPrefab, gameObject.transform, false);
        }
    }
}
