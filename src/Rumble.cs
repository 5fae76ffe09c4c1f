/*
 * Drives gamepad rumble on the last active joystick of Rewired player 0 for damage, weapon, shield
 * and interact events. Every request goes through setVibration, which does nothing when the rumble
 * option is off, Rewired isn't ready, or the cursor input type isn't gamepad. Charge rumble keeps
 * state: onWeaponCharge records the ramp, Update raises the vibration each frame, and onWeaponFire
 * or onWeaponAbandonCharge ends it. Switching away from the gamepad stops both motors.
 */
using UnityEngine;
using Rewired;
using Rewired.Platforms.XboxOne;

public class Rumble : MonoBehaviour
{
	[Header("Damage")]
	public float damageDuration = 1;
	public float explosionDamageDuration = 1;
	public float minDamageVibration = 0.5f;
	public float maxDamagePercent = 0.1f;
	public float radiationDamageVibration = 0.25f;

	[Header("Interact")]
	public float interactVibration = 1;
	public float interactDuration = 0.05f;

	/// <summary>
	/// A negative value means no charge is in progress; OnEnable, onWeaponFire and
	/// onWeaponAbandonCharge set it to -1.
	/// </summary>
	float chargeStartTime;
	float startChargeVibration;
	float endChargeVibration;
	float chargeDuration;

	protected bool usingController;
	
	void OnEnable()
	{
		chargeStartTime = -1;
		usingController = FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD;
	}

	public void clearVibration()
	{
		Player player = ReInput.players.GetPlayer(0);
		Joystick lastActive = player.controllers.GetLastActiveController(ControllerType.Joystick) as Joystick;
		if (lastActive != null)
		{
			XboxOneGamepadExtension xboxOneGamepadExtension = lastActive.GetExtension<XboxOneGamepadExtension>();
			if (xboxOneGamepadExtension != null)
			{
				xboxOneGamepadExtension.SetVibration(XboxOneGamepadMotorType.LeftMotor, 0);
				xboxOneGamepadExtension.SetVibration(XboxOneGamepadMotorType.RightMotor, 0);
			}
			else
			{
				lastActive.SetVibration(0, 0);
				lastActive.SetVibration(1, 0);
			}
		}
	}

	enum RumbleType
	{
		Damage,
		Weapon,
		Interact
	}

	/// <summary>
	/// A negative duration calls the overload without a duration, so the motor keeps that strength
	/// until another call changes it; shields and charge ramps rely on this.
	/// </summary>
	void setVibration(RumbleType type, float vibration, float duration = -1)
	{
		// Some people opt out of vibration.
		if (Options.instance != null && !Options.instance.rumble)
		{
			return;
		}

		// Not ready to check.
		if (!ReInput.isReady)
		{
			return;
		}

		// Not using a controller.
		if (!usingController)
		{
			return;
		}

		Player player = ReInput.players.GetPlayer(0);
		Joystick lastActive = player.controllers.GetLastActiveController(ControllerType.Joystick) as Joystick;
		if (lastActive != null)
		{
			XboxOneGamepadExtension xboxOneGamepadExtension = lastActive.GetExtension<XboxOneGamepadExtension>();
			if (xboxOneGamepadExtension != null)
			{
				// Damage uses the left motor, or motor 0 on other joysticks. Weapon and interact
				// share the right motor, or motor 1, so either can overwrite the other.
				switch (type)
				{
				case RumbleType.Damage:
					if (duration >= 0)
					{
						xboxOneGamepadExtension.SetVibration(XboxOneGamepadMotorType.LeftMotor, vibration, duration);
					}
					else
					{
						xboxOneGamepadExtension.SetVibration(XboxOneGamepadMotorType.LeftMotor, vibration);
					}
					break;

				case RumbleType.Weapon:
					if (duration >= 0)
					{
						xboxOneGamepadExtension.SetVibration(XboxOneGamepadMotorType.RightMotor, vibration, duration);
					}
					else
					{
						xboxOneGamepadExtension.SetVibration(XboxOneGamepadMotorType.RightMotor, vibration);
					}
					break;

				case RumbleType.Interact:
					if (duration >= 0)
					{
						xboxOneGamepadExtension.SetVibration(XboxOneGamepadMotorType.RightMotor, vibration, duration);
					}
					else
					{
						xboxOneGamepadExtension.SetVibration(XboxOneGamepadMotorType.RightMotor, vibration);
					}
					break;
				}
			}
			else
			{
				switch (type)
				{
				case RumbleType.Damage:
					if (duration >= 0)
					{
						lastActive.SetVibration(0, vibration, duration);
					}
					else
					{
						lastActive.SetVibration(0, vibration);
					}
					break;
					
				case RumbleType.Weapon:
					if (duration >= 0)
					{
						lastActive.SetVibration(1, vibration, duration);
					}
					else
					{
						lastActive.SetVibration(1, vibration);
					}
					break;

				case RumbleType.Interact:
					if (duration >= 0)
					{
						lastActive.SetVibration(1, vibration, duration);
					}
					else
					{
						lastActive.SetVibration(1, vibration);
					}
					break;
				}
			}
		}
	}

	public void onDamage(float damageAmount, vp_DamageInfo.DamageType damageType)
	{
		if (damageAmount <= 0)
		{
			return;
		}

		// The strength grows from minDamageVibration to 1 as the hit nears maxDamagePercent of max
		// health, then stays at 1. With the defaults 0.5 and 0.1 and a max health of 10, a hit of
		// 0.5 gives 0.5/10/0.1 = 0.5, and 0.5 + 0.5*0.5 = 0.75; any hit of 1 or more gives 1.
		float adjustedVibration = minDamageVibration + Mathf.Min(damageAmount / PlayerPersistence.instance.damageHandler.MaxHealth / maxDamagePercent, 1) * (1 - minDamageVibration);

		switch (damageType)
		{
		case vp_DamageInfo.DamageType.Explosion:
			setVibration(RumbleType.Damage, adjustedVibration, explosionDamageDuration);
			break;

		case vp_DamageInfo.DamageType.Radiation:
			setVibration(RumbleType.Damage, radiationDamageVibration, damageDuration);
			break;

		default:
			setVibration(RumbleType.Damage, adjustedVibration, damageDuration);
			break;
		}
	}

	public void onWeaponFire(float vibration, float duration)
	{
		setVibration(RumbleType.Weapon, vibration, duration);

		if (chargeStartTime >= 0)
		{
			chargeStartTime = -1;
		}
	}

	public void onWeaponReload(float vibration, float duration)
	{
		setVibration(RumbleType.Weapon, vibration, duration);
	}

	public void onWeaponCharge(float startVibration, float endVibration, float chargeDuration)
	{
		chargeStartTime = Time.time;
		startChargeVibration = startVibration;
		endChargeVibration = endVibration;
		this.chargeDuration = chargeDuration;
	}

	public void onWeaponAbandonCharge()
	{
		setVibration(RumbleType.Weapon, 0);
		chargeStartTime = -1;
	}

	public void onShieldStart(float vibration)
	{
		setVibration(RumbleType.Weapon, vibration);
	}

	public void onShieldStop()
	{
		setVibration(RumbleType.Weapon, 0);
	}

	public void onInteract(FL_Interactable interactable)
	{
		setVibration(RumbleType.Interact, interactVibration, interactDuration);
	}

	void Update()
	{
		bool previousState = usingController;
		usingController = FUI.getCursorInputType() == FUI.CursorInputType.GAMEPAD;

		// Clears the motors only at the moment input leaves the gamepad, because setVibration
		// ignores calls once usingController is false.
		if (previousState && !usingController)
		{
			clearVibration();
		}

		if (chargeStartTime >= 0)
		{
			// Mathf.Lerp clamps its factor to 0..1, so after chargeDuration the vibration stays at
			// endChargeVibration until the charge is fired or abandoned.
			float amount = (Time.time - chargeStartTime) / chargeDuration;
			float vibration = Mathf.Lerp(startChargeVibration, endChargeVibration, amount);
			setVibration(RumbleType.Weapon, vibration);
		}
	}
}
