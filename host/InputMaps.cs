// The game's default input maps, as its input configuration binds them for player 0: the
// keyboard's keys and the mouse's buttons (bound at boot) and a plain pad's buttons and stick
// directions (bound when a pad is plugged in), each button to its gameplay and its page action. A
// stick direction drives an axis action; its "-" action is the axis's negative side. The map's
// button is bound under both names the game reads it by ("Map", "map").
using System;
using System.Linq;
using Rewired;

static class InputMaps
{
    static readonly (string action, string key)[] Keyboard =
    {
        ("Jump", "Space"), ("Crouch", "LeftControl"), ("Run", "LeftShift"), ("Reload", "R"), ("Map", "Tab"), ("map", "Tab"),
        ("Menu", "Escape"), ("Cancel", "Escape"), ("Accept1", "Return"),
        ("SetWeapon1", "Alpha1"), ("SetWeapon2", "Alpha2"), ("SetWeapon3", "Alpha3"), ("SetWeapon4", "Alpha4"),
        ("Vertical", "W"), ("-Vertical", "S"), ("-Horizontal", "A"), ("Horizontal", "D"),
    };

    static readonly (string action, string button)[] Mouse = { ("Attack", "Mouse0"), ("Interact", "Mouse1") };

    static readonly (string action, string element)[] Pad =
    {
        ("Accept1", "A"), ("Jump", "A"), ("Cancel", "B"), ("Crouch", "B"),
        ("Interact", "X"), ("Left Menu toggle", "X"), ("Reload", "Y"), ("Right Menu toggle", "Y"),
        ("Menu", "Start"), ("Map", "Back"), ("map", "Back"), ("Run", "Left Stick Click"),
        ("Attack", "RT"), ("Next Page", "RT"), ("Zoom", "LT"), ("Previous Page", "LT"),
        ("SetPrevWeapon", "LB"), ("Scroll Left", "LB"), ("SetNextWeapon", "RB"), ("Scroll Right", "RB"),
        ("Scroll Up", "Right Stick Up"), ("Scroll Down", "Right Stick Down"),
        ("Horizontal", "Left Stick Right"), ("Horizontal Menu", "Left Stick Right"),
        ("-Horizontal", "Left Stick Left"), ("-Horizontal Menu", "Left Stick Left"),
        ("Vertical", "Left Stick Up"), ("Vertical Menu", "Left Stick Up"),
        ("-Vertical", "Left Stick Down"), ("-Vertical Menu", "Left Stick Down"),
    };

    static Player.MapHelper Maps => ReInput.players.GetPlayer(0).controllers.maps;

    public static void BindKeyboardAndMouse()
    {
        foreach (var (action, key) in Keyboard) Maps.Bind(ReInput.controllers.Keyboard, action, key);
        foreach (var (action, button) in Mouse) Maps.Bind(ReInput.controllers.mouse, action, button);
    }

    /// Plugs in a pad (its elements held as "Pad/A", "Pad/Left Stick Right"...) and binds it.
    public static Joystick PlugPad()
    {
        Joystick pad = ReInput.controllers.Connect("Pad", Guid.NewGuid(), false, Pad.Select(p => p.element).Distinct().ToArray());
        foreach (var (action, element) in Pad) Maps.Bind(pad, action, element);
        return pad;
    }
}
