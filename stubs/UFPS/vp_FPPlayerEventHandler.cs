// Stand-in for the FPS framework's first-person player event handler: adds the events of the
// first-person view (damage flash, head impact, mouse look).
using UnityEngine;

public class vp_FPPlayerEventHandler : vp_PlayerEventHandler
{
    public vp_Message<vp_DamageInfo> HUDDamageFlash;
    public vp_Message<float> HeadImpact;
    public vp_Value<Vector2> InputSmoothLook;
}
