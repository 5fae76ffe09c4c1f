using UnityEngine;

/// <summary>
/// Breaks an NPC into pieces when it dies: count pieces picked from the gib prefabs, scattered around
/// the NPC and thrown outwards and upwards.
/// </summary>
public class GibGenerator : MonoBehaviour
{
    public GameObject[] gibPrefabs = new GameObject[0];
    public int count = 4;
    public Vector3 offset;
    public float scatterRadius = 0.5f;
    public float minSpeed = 2f;
    public float maxSpeed = 5f;

    public void GenerateGibs()
    {
        if (gibPrefabs == null || gibPrefabs.Length == 0) return;
        for (int i = 0; i < count; i++)
        {
            GameObject prefab = gibPrefabs[Random.Range(0, gibPrefabs.Length)];
            if (prefab == null) continue;
            Vector3 direction = new Vector3(Random.Range(-1f, 1f), Random.Range(0f, 1f), Random.Range(-1f, 1f)).normalized;
            GameObject gib = (GameObject)Instantiate(prefab, transform.position + offset + direction * scatterRadius, Random.rotation);
            Rigidbody body = gib.GetComponent<Rigidbody>();
            if (body != null) body.velocity = (direction + Vector3.up).normalized * Random.Range(minSpeed, maxSpeed);
        }
    }
}
