// Stand-in for the FPS framework's first-person input: its input steps read the named buttons and
// axes (vp_Input) and turn them into the player's events (Attack, Run, Jump, InputMoveVector, ...);
// mouse look is read as the InputSmoothLook value. The game's input runs the steps each frame.
using System.Collections.Generic;
using UnityEngine;

public class vp_FPInput : vp_Component
{
    public Vector2 MouseLookSensitivity = new Vector2(5f, 5f);
    public int MouseLookSmoothSteps = 10;
    public float MouseLookSmoothWeight = 0.5f;
    public bool MouseLookAcceleration;
    public float MouseLookAccelerationThreshold = 0.4f;
    public bool MouseLookInvert;
    public bool MouseCursorBlocksMouseLook = true;

    protected Vector2 m_MoveVector, m_MouseLookSmoothMove, m_CurrentMouseLook;
    protected List<Vector2> m_MouseLookSmoothBuffer = new List<Vector2>();
    protected int m_LastMouseLookFrame = -1;
    protected bool m_AllowGameplayInput = true;
    [System.NonSerialized] vp_FPPlayerEventHandler player;

    protected vp_FPPlayerEventHandler FPPlayer
    {
        get { if (player == null) player = GetComponentInParent<vp_FPPlayerEventHandler>(); return player; }
    }

    /// This frame's time as a share of a 60 fps frame.
    protected float Delta => Time.deltaTime * 60f;

    // The game's input (FL_Input) does its own frame, cursor lock and pause.
    protected virtual void Update() { }
    protected virtual void UpdateCursorLock() { }
    protected virtual void UpdatePause() { }

    protected virtual void InputMove() =>
        FPPlayer.InputMoveVector.Set(new Vector2(vp_Input.GetAxisRaw("Horizontal"), vp_Input.GetAxisRaw("Vertical")));

    static void Hold(vp_Activity activity, bool held) { if (held) activity.TryStart(); else activity.TryStop(); }

    protected virtual void InputInteract()
    {
        if (vp_Input.GetButtonDown("Interact")) FPPlayer.Interact.TryStart();
        else FPPlayer.Interact.TryStop();
    }

    protected virtual void InputRun() => Hold(FPPlayer.Run, vp_Input.GetButton("Run"));
    protected virtual void InputCrouch() => Hold(FPPlayer.Crouch, vp_Input.GetButton("Crouch"));
    protected virtual void InputAttack() => Hold(FPPlayer.Attack, vp_Input.GetButton("Attack"));
    protected virtual void InputCamera() => Hold(FPPlayer.Zoom, vp_Input.GetButton("Zoom"));

    protected virtual void InputJump()
    {
        if (vp_Input.GetButton("Jump")) FPPlayer.Jump.TryStart();
        else FPPlayer.Jump.Stop();
    }

    protected virtual void InputReload()
    {
        if (vp_Input.GetButtonDown("Reload")) FPPlayer.Reload.TryStart();
    }

    protected virtual void InputSetWeapon()
    {
        if (vp_Input.GetButtonDown("SetPrevWeapon")) FPPlayer.SetPrevWeapon.Try();
        if (vp_Input.GetButtonDown("SetNextWeapon")) FPPlayer.SetNextWeapon.Try();
    }

    /// The mouse movement of this frame (read once a frame), scaled by the sensitivity; up moves
    /// the view up unless inverted. Blocked while the cursor is free, if so set.
    protected virtual Vector2 GetMouseLook()
    {
        if (MouseCursorBlocksMouseLook && !vp_Utility.LockCursor) return Vector2.zero;
        if (m_LastMouseLookFrame == Time.frameCount) return m_CurrentMouseLook;
        m_LastMouseLookFrame = Time.frameCount;
        var look = new Vector2(vp_Input.GetAxisRaw("Mouse X") * MouseLookSensitivity.x, vp_Input.GetAxisRaw("Mouse Y") * MouseLookSensitivity.y);
        if (!MouseLookInvert) look.y = -look.y;
        return m_CurrentMouseLook = vp_MathUtility.NaNSafeVector2(look * Time.timeScale);
    }

    protected virtual Vector2 OnValue_InputSmoothLook => GetMouseLook();

    protected virtual Vector2 OnValue_InputMoveVector
    {
        get => m_MoveVector;
        set => m_MoveVector = value;
    }

    protected virtual bool OnValue_InputAllowGameplay
    {
        get => m_AllowGameplayInput;
        set => m_AllowGameplayInput = value;
    }

    protected virtual bool OnValue_Pause
    {
        get => vp_Gameplay.IsPaused;
        set => vp_Gameplay.IsPaused = value;
    }
}
