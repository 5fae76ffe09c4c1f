using UnityEngine;

/// <summary>
/// Empty placeholder component; holds no respawn logic.
/// </summary>
public class RespawnManager : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
