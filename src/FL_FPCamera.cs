using UnityEngine;

/// <summary>
/// The player's first-person camera: mouse look turns the player's body (Yaw) and tilts the camera
/// (Pitch, positive looks down, held within RotationPitchLimit). On top of the view it sways while
/// ShakeSpeed is above zero (by up to ShakeAmplitude degrees per axis; nausea sets both), rolls
/// from head impacts (HeadImpact) and shakes after a nearby bomb (CameraBombShake). Yaw and Pitch
/// can be set to face the player somewhere (a spawn point). Its field of view is the one chosen in
/// the options (Options.fov).
/// </summary>
public class FL_FPCamera : vp_FPCamera
{
	public float Yaw;
	public float Pitch;
	/// <summary>x: how far down, y: how far up (negative) the camera can look, in degrees.</summary>
	public Vector2 RotationPitchLimit = new Vector2(90f, -90f);

	public Vector3 ShakeAmplitude = new Vector3(10f, 10f, 0f);
	public float ShakeSpeed;

	/// <summary>Degrees of roll per unit of head impact, and how fast (degrees a second) the roll recovers.</summary>
	public float headImpactRoll = 1000f;
	public float headImpactRecovery = 20f;

	public float bombShakeDuration = 1.5f;
	/// <summary>Degrees the view shakes at the start of a bomb shake of strength 1.</summary>
	public float bombShakeAmplitude = 3f;

	float impactRoll;
	float bombShakeEnd = -1f;
	float bombShakeStrength;
	Camera m_Camera;

	public Camera Camera
	{
		get
		{
			if (m_Camera == null)
				m_Camera = GetComponent<Camera>();
			return m_Camera;
		}
	}

	FL_FPPlayerEventHandler Player { get { return EventHandler as FL_FPPlayerEventHandler; } }

	protected override void Awake()
	{
		base.Awake();
		Transform body = Player != null ? Player.transform : transform;
		Yaw = body.eulerAngles.y;
		Pitch = transform.localEulerAngles.x;
	}

	protected virtual void LateUpdate()
	{
		if (Player != null && !Player.Dead.Active)
		{
			Vector2 look = Player.InputSmoothLook.Get();
			Yaw += look.x;
			Pitch += look.y;
		}
		Yaw = Mathf.Repeat(Yaw, 360f);
		Pitch = Mathf.Clamp(Mathf.Repeat(Pitch + 180f, 360f) - 180f, RotationPitchLimit.y, RotationPitchLimit.x);
		if (Player != null && Player.transform != transform)
			Player.transform.rotation = Quaternion.Euler(0f, Yaw, 0f);

		Vector3 shake = Vector3.zero;
		if (ShakeSpeed > 0f)
		{
			float t = Time.time * ShakeSpeed;
			shake += Vector3.Scale(ShakeAmplitude, new Vector3(Mathf.Sin(t), Mathf.Sin(t * 1.3f + 1f), Mathf.Sin(t * 0.7f + 2f)));
		}
		if (Time.time < bombShakeEnd)
		{
			float k = bombShakeStrength * bombShakeAmplitude * (bombShakeEnd - Time.time) / bombShakeDuration;
			shake += new Vector3(Mathf.Sin(Time.time * 37f), Mathf.Sin(Time.time * 41f + 1f), Mathf.Sin(Time.time * 29f + 2f)) * k;
		}
		float recovery = headImpactRecovery * Time.deltaTime;
		impactRoll = impactRoll > 0f ? Mathf.Max(0f, impactRoll - recovery) : Mathf.Min(0f, impactRoll + recovery);

		Quaternion view = Quaternion.Euler(Pitch + shake.x, shake.y, impactRoll + shake.z);
		Camera.fieldOfView = Options.instance.fov;
		transform.localRotation = Player != null && Player.transform != transform ? view : Quaternion.Euler(0f, Yaw, 0f) * view;
	}

	protected virtual void OnMessage_HeadImpact(float impact)
	{
		impactRoll += impact * headImpactRoll;
	}

	protected virtual void OnMessage_CameraBombShake(float strength)
	{
		bombShakeStrength = strength;
		bombShakeEnd = Time.time + bombShakeDuration;
	}
}
