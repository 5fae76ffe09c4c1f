/*
 * Turns player input into activity requests on the FPPlayer event handler each frame. Update first
 * refreshes cursor lock and pause. It then stops if the console is open, astral projection is on,
 * or gameplay is paused, dead or blocked by the base flag or the mission. Otherwise it calls the
 * action handlers in a fixed order: interact, move, run, jump, crouch, attack, reload, weapon,
 * camera. Pause is the OR of the HUD, pause menu and demo dialog requests, and it also turns off
 * gameplay input and interaction. GetMouseLook averages mouse deltas over recent frames, and ramps
 * and shapes gamepad stick input.
 */
using UnityEngine;
using System;

public class FL_Input : vp_FPInput
{
	/// <summary>
	/// When true, move and look return zero, and Update runs astralProjectionUpdate instead of the
	/// action handlers.
	/// </summary>
	public static bool astralProjecting = false;
	/// <summary>
	/// Selects the symmetric ramp branch in processGamepadAxis instead of the one that drops
	/// instantly.
	/// </summary>
	public static bool oversmoothedLook = false;
	/// <summary>
	/// Multiplies the move vector returned by OnValue_InputMoveVector; for example, 0.5 halves walk
	/// input.
	/// </summary>
	public static float moveInputScale = 1f;
    /// <summary>
    /// Only the length is read here: it caps how many of the four SetWeapon buttons are polled.
    /// </summary>
    public KeyCode[] slotSelectKeys;
    protected EquipmentSlots slots = null;
    protected FL_PlayerInventory inventory = null;
    protected OxygenSupply oxygenSupply = null;
    protected FL_NewHUD hud = null;
    protected FL_FPPlayerEventHandler playerEvent = null;

    /// <summary>
    /// Per-axis gamepad look speed kept between frames so processGamepadAxis can ramp toward the
    /// stick target.
    /// </summary>
    protected Vector2 lastGamepadLook = Vector2.zero;

    /// <summary>
    /// Components come from the same GameObject; each use checks for null first.
    /// </summary>
    protected override void Start() {
		base.Start();
		
		slots = GetComponent<EquipmentSlots>();
		inventory = GetComponent<FL_PlayerInventory>();
		oxygenSupply = GetComponent<OxygenSupply>();
		hud = GetComponent<FL_NewHUD>();
		playerEvent = GetComponent<FL_FPPlayerEventHandler>();
	}

	/// <summary>
	/// While running, attack is suppressed, and with toggle run, holding Attack ends the run. When
	/// not running and the cursor is unlocked, for example behind a menu, the attack state is left
	/// unchanged.
	/// </summary>
	protected override void InputAttack()
	{
		if (FPPlayer.Run.Active)
		{
			FPPlayer.Attack.TryStop();
			if(Options.instance != null && Options.instance.toggleRun && vp_Input.GetButton("Attack")) {
				FPPlayer.Run.TryStop();
			}
		}
		else
		{
			if(!vp_Utility.LockCursor)
				return;
			if (vp_Input.GetButton("Attack"))
				FPPlayer.Attack.TryStart();
			else
				FPPlayer.Attack.TryStop();
		}
	}

	/// <summary>
	/// Each press flips crouch, so the button does not need to be held.
	/// </summary>
	protected override void InputCrouch()
	{
		if (vp_Input.GetButtonDown("Crouch"))
		{
			if (FPPlayer.Crouch.Active)
				FPPlayer.Crouch.TryStop();
			else
				FPPlayer.Crouch.TryStart();
		}
	}

	protected override void InputSetWeapon()
	{
		if (vp_Input.GetButtonDown("SetPrevWeapon"))
			FPPlayer.SetPrevWeapon.Try();
		if (vp_Input.GetButtonDown("SetNextWeapon"))
			FPPlayer.SetNextWeapon.Try();

        if (inventory != null && slots != null)
        {
            for (int i = 0; i < slotSelectKeys.Length; i++)
            {
                bool triggered = false;

                // Index i reads button SetWeapon(i+1) and selects loadout index i; indices of 4
                // and above never trigger.
                switch (i)
                {
                    case 0: triggered = vp_Input.GetButtonDown("SetWeapon1"); break;
                    case 1: triggered = vp_Input.GetButtonDown("SetWeapon2"); break;
                    case 2: triggered = vp_Input.GetButtonDown("SetWeapon3"); break;
                    case 3: triggered = vp_Input.GetButtonDown("SetWeapon4"); break;
                }

                if(triggered) {
                    (FPPlayer as FL_FPPlayerEventHandler).SetWeaponByType.Try(slots.getSlotItemByLoadoutIndex(i));
                }
            }
        }
	}

	/// <summary>
	/// Any single pause request is enough to pause, because the requests are combined with OR.
	/// </summary>
	protected override void UpdatePause()
	{
        bool wantPause = false;

        if(hud != null)
            wantPause |= hud.wantPause();
       
        if(PauseMenu.hasInstance)
            wantPause |= PauseMenu.instance.wantsPause();

        if(DemoRestartDialog.hasInstance)
        	wantPause |= DemoRestartDialog.instance.wantsPause();

        if (playerEvent != null)
        {
            playerEvent.InputAllowGameplay.Set(!wantPause);
            playerEvent.InteractionEnabled.Set(!wantPause);

            // Clearing the move vector keeps the player from walking on with the last input while
            // paused.
            if(wantPause)
                playerEvent.InputMoveVector.Set(Vector2.zero);
        }
        
        vp_Gameplay.IsPaused = wantPause;
	}

	/// <summary>
	/// The getter scales the stored vector by moveInputScale, or returns zero while projecting. The
	/// setter normalizes only vectors longer than 1, so diagonal keys (1,1) become about
	/// (0.707,0.707), while analog stick input inside the unit circle is kept.
	/// </summary>
	protected override Vector2 OnValue_InputMoveVector
	{
		get
		{
			Vector2 output = astralProjecting ? Vector2.zero : (m_MoveVector * moveInputScale);

            return output;
		}
		set
		{
			m_MoveVector = (value.sqrMagnitude > 1) ? value.normalized : value;
		}
	}
	/// <summary>
	/// Pressing Run always cancels crouch. With toggle run, a press flips running only while a move
	/// vector is held, and standing still ends the run; otherwise running lasts as long as Run is
	/// held.
	/// </summary>
	protected override void InputRun()
	{
		if (vp_Input.GetButtonDown("Run")) {
			FPPlayer.Crouch.TryStop();
		}

		if(Options.instance != null && Options.instance.toggleRun) {
			if(FPPlayer.InputMoveVector.Get() != Vector2.zero) {
				if (vp_Input.GetButtonDown("Run")) {
					if(FPPlayer.Run.Active) {
						FPPlayer.Run.TryStop();
					} else {
						FPPlayer.Run.TryStart();
					}
				}
			} else {
				if (FPPlayer.Run.Active) {
					FPPlayer.Run.TryStop();
				}
			}
		} else {
			if (vp_Input.GetButton("Run")) {
                FPPlayer.Run.TryStart();
			} else {
				FPPlayer.Run.TryStop();
			}
		}
	}

	/// <summary>
	/// Left empty so the base camera input does nothing.
	/// </summary>
	protected override void InputCamera()
	{
		
	}

	protected override void Update()
	{
        // While the console is open, even cursor lock and pause stay as they were.
        if(DevConsole.Console.isOpen)
            return;

        // These run before the gating checks so menus keep lock and pause correct while player
        // input is blocked.
        UpdateCursorLock();
		UpdatePause();

        if (astralProjecting) {
            astralProjectionUpdate();
        } else {
            if(FPPlayer.Pause.Get())
                return;
            if(!m_AllowGameplayInput)
            	return;
            if (FPPlayer.Dead.Active)
                return;

            if (Mission.instance != null) {
                if(!Mission.instance.allowGameplayInput())
                    return;
            }

			InputInteract();
			InputMove();
			InputRun();
			InputJump();
			InputCrouch();
			InputAttack();
			InputReload();
			InputSetWeapon();
			InputCamera();
		}

	}

	/// <summary>
	/// Only a fresh press starts interacting; every other frame requests a stop. When the start
	/// succeeds under the extra-interact-distance modifier, the campaign effect spawns at the
	/// interact manager's last collider position, facing the main camera.
	/// </summary>
	protected override void InputInteract()
	{
        if (vp_Input.GetButtonDown("Interact"))
        {
            if (FPPlayer.Interact.TryStart() && CampaignMode.hasModifier(CampaignMode.Modifier.Key.ADDITIONAL_INTERACT_DISTANCE) && Campaign.instance != null && Campaign.instance.superInterractEffect) {
                vp_Utility.Instantiate(Campaign.instance.superInterractEffect, GetComponent<FL_FPInteractManager>().lastColliderPos, PlayerPersistence.instance.getMainCameraTransform().rotation);
            }
        }
		else
			FPPlayer.Interact.TryStop();
	}

	protected override void InputReload()
	{
		if (vp_Input.GetButtonDown("Reload"))
			FPPlayer.Reload.TryStart();
	}

    /// <summary>
    /// Rereads movement outside Update, except while the console is open.
    /// </summary>
    public void refreshInputMove()
    {
        if(DevConsole.Console.isOpen)
            return;

        InputMove();
    }

    public void UpdateFromPageManager() {
        UpdateCursorLock();
        UpdatePause();
    }

 	/// <summary>
 	/// The lock starts true and each condition is ANDed in, so any one of them can unlock the
 	/// cursor. A load screen that wants the lock skips every check and keeps the cursor locked.
 	/// </summary>
 	protected override void UpdateCursorLock()
	{
        bool _cursorLockMode = true;

        if(!LoadScreen.hasInstance || !LoadScreen.instance.wantLockCursor()) {

            _cursorLockMode &= ((PageManager.master == null) || DialogManager.instance.isBusy());

            if (PauseMenu.hasInstance) {
                _cursorLockMode &= !PauseMenu.instance.isShowing();
            }

            if (DemoRestartDialog.hasInstance) {
                _cursorLockMode &= !DemoRestartDialog.instance.isShowing;
            }

            if(hud != null)
                _cursorLockMode &= hud.wantLockCursor();
        }

		vp_Utility.LockCursor = _cursorLockMode;
	}

	/// <summary>
	/// A press cancels crouch. Holding Jump requests a jump each frame, and releasing it stops the
	/// jump with zero delay.
	/// </summary>
	protected override void InputJump()
	{
		if (vp_Input.GetButtonDown("Jump")) {
			FPPlayer.Crouch.TryStop();
		}

        if (vp_Input.GetButton("Jump"))
            FPPlayer.Jump.TryStart(true);
        else
            FPPlayer.Jump.Stop(0.0f);
	}

	protected override Vector2 GetMouseLook()
	{
		if (astralProjecting) {
			return Vector2.zero;
		}

		if (MouseCursorBlocksMouseLook && !vp_Utility.LockCursor)
			return Vector2.zero;

		// NOTE: sometimes UI.vp_InputUtility likes to call this twice but
		// we don't want the smoothing (especially) to run twice per frame
		if (m_LastMouseLookFrame == Time.frameCount)
			return m_CurrentMouseLook;

		if (MouseCursorBlocksMouseLook && !vp_Utility.LockCursor)
			return Vector2.zero;

		// NOTE: sometimes UI.vp_InputUtility likes to call this twice but
		// we don't want the smoothing (especially) to run twice per frame
		if (m_LastMouseLookFrame == Time.frameCount)
			return m_CurrentMouseLook;

		// Stamps the frame so a second call in the same frame returns the cached value.
		m_LastMouseLookFrame = Time.frameCount;

		Options options = Options.instance;

		// Multiplying by timeScale slows look in slow motion and zeroes it when time is stopped.
		m_MouseLookSmoothMove.x = vp_Input.GetAxisRaw("Mouse X") * Time.timeScale;
		m_MouseLookSmoothMove.y = vp_Input.GetAxisRaw("Mouse Y") * Time.timeScale;
		float a = 0;

		// have to know about cursor visibility to know which settings to use
		FUI.CursorInputType currCursorInputType = FUI.getCursorInputType();

		if (currCursorInputType == FUI.CursorInputType.MOUSE) {
			// >>> begin mouse look smoothing code >>>
			MouseLookSmoothSteps = Mathf.Clamp(MouseLookSmoothSteps, 1, 20);
			MouseLookSmoothWeight = Mathf.Clamp01(MouseLookSmoothWeight);
			while (m_MouseLookSmoothBuffer.Count > MouseLookSmoothSteps)
				m_MouseLookSmoothBuffer.RemoveAt(0);
			m_MouseLookSmoothBuffer.Add(m_MouseLookSmoothMove);
			float weight = 1;
			Vector2 allMovements = Vector2.zero;
			float frames = 0;
			float smoothingWeight = options != null ? options.mouseSmoothingScaled : MouseLookSmoothWeight;
			// Walks from the newest sample backward, multiplying each older sample's weight by
			// smoothingWeight / Delta. With a factor of 0.5, samples 10 (newest) and 4 give (10 +
			// 0.5·4) / 1.5 = 8.
			for (int v = m_MouseLookSmoothBuffer.Count - 1; v > 0; --v) {
				allMovements += m_MouseLookSmoothBuffer[v] * weight;
				frames += 1 * weight;
				weight *= smoothingWeight / Delta;
			}
			// With one buffered sample the loop adds nothing, so frames is raised to 1 and the
			// result is zero rather than NaN.
			frames = Mathf.Max(1, frames);
			m_CurrentMouseLook = vp_MathUtility.NaNSafeVector2(allMovements / frames);

			float currentMouseLookXAbs = Mathf.Abs(m_CurrentMouseLook.x);
			float currentMouseLookYAbs = Mathf.Abs(m_CurrentMouseLook.y);
			
			if (MouseLookAcceleration) {
				a = Mathf.Sqrt(currentMouseLookXAbs * currentMouseLookXAbs + currentMouseLookYAbs * currentMouseLookYAbs) / Delta;
				// Speed at or below the threshold adds nothing; above it, the speed is added to
				// the sensitivity multipliers below.
				a = a <= MouseLookAccelerationThreshold ? 0 : a;
			}
			// <<< end mouse look smoothing code <<<
		} else {
			float inputX = vp_Input.GetAxisRaw("Mouse X");
			float inputY = vp_Input.GetAxisRaw("Mouse Y");
			// Doubling gives full response at half deflection, and the 1.5 power flattens small
			// inputs: a stick value of 0.1 gives a multiplier of 0.2^1.5 ≈ 0.089, which leaves
			// about 0.009.
			float inputMag = Mathf.Clamp01(Mathf.Sqrt(inputX * inputX + inputY * inputY) * 2.0f);
			float magMultiplier = Mathf.Pow(inputMag, 1.5f); // make the min deadzone flatter, to fight against the offset from perfect (0, 0) case

			inputX *= magMultiplier;
			inputY *= magMultiplier;

			float pitchShaping = 0.5f;
			if (options != null) {
				pitchShaping = options.gamepadPitchShapingScaled;
			}

			// Blends linear pitch with a signed curve 2y². For y = 0.25 the curve is 0.125, so the
			// default shaping of 0.5 gives 0.1875.
			inputY = Mathf.Lerp(inputY, Mathf.Pow(inputY * 2.0f, 2.0f) * 0.5f * (inputY < 0 ? -1 : 1), pitchShaping);

			lastGamepadLook.x = processGamepadAxis(lastGamepadLook.x, inputX);
			lastGamepadLook.y = processGamepadAxis(lastGamepadLook.y, inputY);

			// Scaling by deltaTime·60 keeps the turn rate per second constant, matching one step
			// per frame at 60 fps.
			m_CurrentMouseLook = lastGamepadLook * Time.timeScale * Time.deltaTime * 60f;
		}

		// Sensitivity depends on the input type and adds a. The y axis is negated unless invert is
		// set.
		if (options != null) {
			float scale = currCursorInputType == FUI.CursorInputType.MOUSE ? options.mouseSensitivityScaled : options.gamepadSensitivityScaled;
			m_CurrentMouseLook.x *= MouseLookSensitivity.x * scale + a;
			m_CurrentMouseLook.y *= MouseLookSensitivity.y * scale + a;

			bool invert = currCursorInputType == FUI.CursorInputType.MOUSE ? options.mouseInvert : options.gamepadInvert;
			m_CurrentMouseLook.y = invert ? m_CurrentMouseLook.y : -m_CurrentMouseLook.y;
		} else {
			m_CurrentMouseLook.x *= MouseLookSensitivity.x + a;
			m_CurrentMouseLook.y *= MouseLookSensitivity.y + a;
			m_CurrentMouseLook.y = MouseLookInvert ? m_CurrentMouseLook.y : -m_CurrentMouseLook.y;
		}

		return m_CurrentMouseLook;
	}

	/// <summary>
	/// In the default branch, the axis is mirrored to positive and speeds up by acc per second
	/// toward the target. It drops at once when the target is lower or changes sign, because
	/// previous is clamped to 0: with acc 2.5 and dt 0.02, 0.3 toward 1 gives 0.35. The
	/// oversmoothed branch ramps both up and down, and an acc of 0 snaps straight to the target.
	/// </summary>
	private float processGamepadAxis(float previous, float target) { // used by gamepad
        Options options = Options.instance;
        float acc = 2.5f;
        
        if (options != null) {
            acc = options.gamepadAccelerationScaled;
        }

        if (!oversmoothedLook) {
		int mul;
		
            if(target >= 0.0f)
                mul = 1;
            else
                mul = -1;
                
            previous *= mul;
            target *= mul;

            float current = 0.0f;

            previous = Mathf.Max(previous, 0.0f);

            if(previous > target || acc == 0.0f) {
                current = target;
            } else if(previous < target) {
                current = Mathf.Min(previous + (acc * Time.deltaTime), target);
            } else {
                current = target;
            }

            return current * mul;
        } else {
            if(acc == 0)
                return target;

            if(target > previous) {
                return Mathf.Min(previous + (acc * Time.deltaTime), target);
            } else if(target < previous) {
                return Mathf.Max(previous - (acc * Time.deltaTime), target);
            }
            
            return target;
        }
    }
    
    public void astralProjectionUpdate() {
    	float dt = Time.unscaledDeltaTime;
    }
}
