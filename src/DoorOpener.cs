using UnityEngine;

/// <summary>
/// Lets its bearer (the player or an NPC) work doors: doors open as it comes near when opensDoors is
/// set, locked ones unlock for it when unlocksDoors is set, and they close behind it when it closes
/// doors.
/// </summary>
public class DoorOpener : MonoBehaviour
{
    public bool opensDoors = true;
    public bool unlocksDoors;
    public bool closesBehind = true;

    public bool closesDoors()
    {
        return opensDoors && closesBehind;
    }
}
