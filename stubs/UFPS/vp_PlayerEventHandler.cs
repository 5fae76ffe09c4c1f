// Stand-in for the FPS framework's player event handler: the player events that the framework's
// own components (input, damage, shooters) use; the game's handler adds its own as fields.
using UnityEngine;

public class vp_PlayerEventHandler : vp_EventHandler
{
    public vp_Activity Dead, Run, Crouch, Jump, Attack, Reload, Interact, Zoom, Climb;
    public vp_Attempt Fire, DepleteAmmo, SetPrevWeapon, SetNextWeapon;
    public vp_Value<float> Health, MaxHealth;
    public vp_Value<bool> Pause, IsFirstPerson, InputAllowGameplay;
    public vp_Value<string> CurrentWeaponName;
    public vp_Value<int> CurrentWeaponAmmoCount, CurrentWeaponClipCount;
    public vp_Value<Vector2> InputMoveVector;
}
