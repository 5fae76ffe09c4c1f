/*
 * Finds its particle system if unassigned, then sends its object to vp_Utility.Destroy once that
 * system is no longer alive.
 */
using UnityEngine;

public class AutoDestroyParticle : MonoBehaviour {
    public ParticleSystem ps;

    public void Start() {
        if (ps == null) {
            ps = GetComponent<ParticleSystem>();
        }
    }

    public void Update() {
        if (ps != null && !ps.IsAlive()) {
            vp_Utility.Destroy(gameObject);
        }
    }
}
