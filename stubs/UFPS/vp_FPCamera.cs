// Stand-in for the FPS framework's first-person camera: the object the first-person view (and the
// shots of first-person weapons) come from; while it is enabled the player is in first person.
public class vp_FPCamera : vp_Component
{
    protected virtual bool OnValue_IsFirstPerson => true;
}
