// Stand-in for the FPS framework's weapon: the wielded object, with the model that shows it.
using UnityEngine;

public class vp_Weapon : vp_Component
{
    public GameObject WeaponModel;
}
