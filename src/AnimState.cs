/// <summary>
/// The animation states an NPC, container or terminal can be in; FL_Animator plays the animation
/// made for each.
/// </summary>
public enum AnimState
{
    None,
    Idling,
    Walking,
    Running,
    Aiming,
    Stunned,
    Dying,
    Dead,
    Exploding,
    Open,
    Use,
    Inactive,
    Closed,
}
