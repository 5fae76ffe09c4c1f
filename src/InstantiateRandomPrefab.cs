using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places one of several prefabs, picked by weight, as a child where it stands (an option without a
/// prefab places nothing); in a campaign the campaign may re-weight options (hack panels by depth).
/// </summary>
public class InstantiateRandomPrefab : MonoBehaviour
{
    [Serializable]
    public class PrefabOption
    {
        public GameObject prefab;
        public float weight = 1f;
    }

    public List<PrefabOption> prefabs = new List<PrefabOption>();

    public GameObject instance { get; private set; }

    void Awake()
    {
        PrefabOption option = pick();
        if (option != null && option.prefab != null)
        {
            instance = (GameObject)Instantiate(option.prefab, transform);
        }
    }

    PrefabOption pick()
    {
        float[] weights = new float[prefabs.Count];
        float total = 0f;
        for (int i = 0; i < prefabs.Count; i++)
        {
            PrefabOption option = prefabs[i];
            if (option == null) continue;
            weights[i] = Mathf.Max(0f, Campaign.instance != null ? Campaign.instance.modifyInstantiateRandomWeight(option) : option.weight);
            total += weights[i];
        }
        if (total <= 0f) return null;
        float draw = UnityEngine.Random.Range(0f, total);
        PrefabOption last = null;
        for (int i = 0; i < prefabs.Count; i++)
        {
            if (weights[i] <= 0f) continue;
            last = prefabs[i];
            draw -= weights[i];
            if (draw <= 0f) break;
        }
        return last;
    }
}
