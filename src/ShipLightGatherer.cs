/*
 * On Awake, adds the InstantiateRandomPrefab component of every object tagged Hall Light to the
 * LinkedMeshes list of this object's AmbientLightVolume.
 */
using UnityEngine;


public class ShipLightGatherer : MonoBehaviour
{

    private void Awake()
    {
        GameObject[] halllights = GameObject.FindGameObjectsWithTag("Hall Light");

        var ambientvolume = GetComponent<AmbientLightVolume>();

        foreach (GameObject lights in halllights)
        {

            InstantiateRandomPrefab randomprefab = lights.GetComponent<InstantiateRandomPrefab>();
            // A hall light lacking that component adds null.
            ambientvolume.LinkedMeshes.Add(randomprefab);
        }
    }

    // Use this for initialization
    void Start()
    {
             
    }

    // Update is called once per frame
    void Update()
    {

    }
}
