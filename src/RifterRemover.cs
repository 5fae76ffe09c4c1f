/*
 * Rifter bullet hit: after effects, sound and force, a riftable NPC is handed to the source weapon
 * and removed from the world; anything else is reported as a miss. SetWeaponSource must run before
 * any hit, because both branches call the weapon.
 */
using UnityEngine;

public class RifterRemover : FL_FXBullet
{
    protected WeaponRifter sourceWeapon = null;

    protected override void DoHit()
    {
        TrySpawnFX();
        TryPlaySound();
        TryAddForce();
        TryRemove();
        TryDestroy();
    }

	protected virtual void TryRemove()
	{
        NPCController npc = m_Hit.collider.gameObject.GetComponentInParent<NPCController>();
        if (npc != null && npc.canBeRifted())
		{
            sourceWeapon.Rift(npc);
            npc.RemoveSelf();
        }
        else
        {
            sourceWeapon.Miss();
        }
	}

    public void SetWeaponSource(WeaponRifter weaponRifter)
    {
        this.sourceWeapon = weaponRifter;
    }
}
