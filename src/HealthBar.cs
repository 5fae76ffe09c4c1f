using TMPro;
using UnityEngine;

/// <summary>
/// An NPC's health bar: the fill shows the share of health left; the label names the NPC (a boss by
/// its own name) in the colour of its side to the player. Hidden while disabled.
/// </summary>
public class HealthBar : MonoBehaviour
{
    public bool isBoss;
    public Transform fill;
    public TMP_Text nameText;
    public Color hostileColor = Color.red;
    public Color friendlyColor = Color.green;

    NPCController npc;
    vp_DamageHandler health;

    void Awake()
    {
        findOwner();
    }

    void findOwner()
    {
        if (npc == null) npc = GetComponentInParent<NPCController>();
        if (health == null) health = GetComponentInParent<vp_DamageHandler>();
    }

    public float healthShare
    {
        get { return health != null && health.MaxHealth > 0f ? Mathf.Clamp01(health.CurrentHealth / health.MaxHealth) : 1f; }
    }

    public void refreshName()
    {
        findOwner();
        if (nameText == null || npc == null) return;
        nameText.text = isBoss ? npc.lastName : npc.displayName;
        nameText.color = NPCController.isHostileTo(npc.team, NPCController.Team.PLAYER) ? hostileColor : friendlyColor;
    }

    void LateUpdate()
    {
        if (fill != null) fill.localScale = new Vector3(healthShare, fill.localScale.y, fill.localScale.z);
    }

    void OnEnable()
    {
        show(true);
    }

    void OnDisable()
    {
        show(false);
    }

    void show(bool visible)
    {
        if (fill != null) fill.gameObject.SetActive(visible);
        if (nameText != null) nameText.gameObject.SetActive(visible);
    }
}
