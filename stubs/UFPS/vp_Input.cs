// Stand-in for the FPS framework's input manager: named buttons read from the engine's input by
// the input name bound to them (by default the button's own name), and named axes read as they are.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class vp_Input : MonoBehaviour
{
    static vp_Input instance;

    static readonly string[] GameButtons =
    {
        "Attack", "Zoom", "Reload", "Run", "Jump", "Crouch", "Interact", "SetPrevWeapon", "SetNextWeapon",
        "SetWeapon1", "SetWeapon2", "SetWeapon3", "SetWeapon4", "Pause", "Menu", "Cancel", "Accept1", "Map"
    };

    /// Button name to the input name it is read from.
    public Dictionary<string, string> Buttons = GameButtons.ToDictionary(b => b);

    public static vp_Input Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("vp_Input");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<vp_Input>();
            }
            return instance;
        }
    }

    static string Bound(string button) => Instance.Buttons.TryGetValue(button, out string input) ? input : button;

    public static bool GetButton(string button) => Input.IsHeld(Bound(button));
    public static bool GetButtonDown(string button) => Input.WentDown(Bound(button));
    public static bool GetButtonUp(string button) => Input.WentUp(Bound(button));
    public static float GetAxisRaw(string axis) => Input.Axis(axis);
}
