using UnityEngine;

/// <summary>
/// Moves the player's body through its CharacterController: the motor follows the move input
/// (faster running, slower crouching, in the view's direction when flying free), easing towards it
/// (hardly gripping while oily); gravity (PhysicsGravityModifier times 9.81) pulls the body down
/// to the floor below it (the last height it stood at when no floor is found); jumps leave the
/// floor; external forces (AddForce, per 1/60 s) push it and die away by PhysicsForceDamping.
/// Oil: being in oil (IsInOil) starts slipping and keeps the player oily until SlipEndTime.
/// The mission hears when the player starts running or crouching.
/// </summary>
public class FL_FPController : vp_Component
{
	public float MotorSpeed = 4f;
	public float MotorRunMultiplier = 2f;
	public float MotorCrouchMultiplier = 0.5f;
	/// <summary>How quickly (per second) the motor reaches the wanted velocity, and the same while oily.</summary>
	public float MotorAcceleration = 10f;
	public float MotorSlipAcceleration = 1f;
	public float MotorJumpSpeed = 5f;
	public bool MotorFreeFly;
	public float PhysicsGravityModifier = 1f;
	public float PhysicsForceDamping = 0.1f;
	public float GroundSnapDistance = 0.05f;

	const float Gravity = 9.81f;

	Vector3 m_MotorThrottle;
	Vector3 m_ExternalForce;
	float m_FallSpeed;
	bool m_Grounded = true;
	float m_GroundHeight;
	Vector3 m_LastPosition;
	bool m_InOil;
	float m_SlipEndTime = -1f;
	CharacterController m_Controller;

	FL_FPPlayerEventHandler Player { get { return EventHandler as FL_FPPlayerEventHandler; } }

	public CharacterController CharacterController
	{
		get
		{
			if (m_Controller == null)
			{
				m_Controller = GetComponent<CharacterController>();
				if (m_Controller == null)
					m_Controller = gameObject.AddComponent<CharacterController>();
			}
			return m_Controller;
		}
	}

	public bool Grounded { get { return m_Grounded; } }

	/// <summary>The motor's velocity (world space, units a second).</summary>
	public Vector3 OnValue_MotorThrottle
	{
		get { return m_MotorThrottle; }
		set { m_MotorThrottle = value; }
	}

	protected override void Awake()
	{
		base.Awake();
		m_GroundHeight = transform.position.y;
		m_LastPosition = transform.position;
	}

	public void AddForce(Vector3 force)
	{
		m_ExternalForce += force;
	}

	protected virtual void Update()
	{
		float dt = Time.deltaTime;
		if (dt <= 0f || Player == null)
			return;
		// Moved by someone else (spawned, teleported): that is where it stands now.
		if (transform.position != m_LastPosition)
			m_GroundHeight = transform.position.y;

		Vector2 input = Player.Dead.Active ? Vector2.zero : Player.InputMoveVector.Get();
		float speed = MotorSpeed * (Player.Run.Active ? MotorRunMultiplier : Player.Crouch.Active ? MotorCrouchMultiplier : 1f);
		Transform heading = transform;
		if (MotorFreeFly)
		{
			FL_FPCamera fpCamera = GetComponentInChildren<FL_FPCamera>();
			if (fpCamera != null)
				heading = fpCamera.transform;
		}
		Vector3 wanted = (heading.forward * input.y + heading.right * input.x) * speed;
		if (!MotorFreeFly)
			wanted.y = 0f;
		m_MotorThrottle = Vector3.Lerp(m_MotorThrottle, wanted, (OnValue_IsOily ? MotorSlipAcceleration : MotorAcceleration) * dt);

		if (MotorFreeFly)
			m_FallSpeed = 0f;
		else
		{
			findFloor();
			if (!m_Grounded || m_FallSpeed > 0f)
				m_FallSpeed -= Gravity * PhysicsGravityModifier * dt;
		}

		Vector3 move = (m_MotorThrottle + Vector3.up * m_FallSpeed) * dt + m_ExternalForce * (dt * 60f);
		m_ExternalForce *= Mathf.Pow(1f - PhysicsForceDamping, dt * 60f);
		CharacterController.Move(move);

		Vector3 position = transform.position;
		if (MotorFreeFly)
		{
			m_GroundHeight = position.y;
			m_Grounded = false;
		}
		else if (position.y <= m_GroundHeight && m_FallSpeed <= 0f)
		{
			position.y = m_GroundHeight;
			transform.position = position;
			m_FallSpeed = 0f;
			m_Grounded = true;
		}
		else
			m_Grounded = position.y <= m_GroundHeight + GroundSnapDistance && m_FallSpeed <= 0f;
		m_LastPosition = transform.position;
	}

	/// <summary>The height the body stands at on the floor below its feet, when there is one.</summary>
	void findFloor()
	{
		CharacterController body = CharacterController;
		float feetOffset = body.height * 0.5f - body.center.y;
		Vector3 feet = transform.position - Vector3.up * feetOffset;
		RaycastHit hit;
		if (Physics.Raycast(feet + Vector3.up * 0.5f, Vector3.down, out hit, Mathf.Infinity, FL_Layer.Mask.PlayerStandOn, QueryTriggerInteraction.Ignore))
			m_GroundHeight = hit.point.y + feetOffset;
	}

	protected virtual bool CanStart_Jump()
	{
		return m_Grounded && !MotorFreeFly && !Player.Dead.Active;
	}

	protected virtual void OnStart_Jump()
	{
		m_FallSpeed = MotorJumpSpeed;
		m_Grounded = false;
	}

	protected virtual void OnStart_Run()
	{
		if (Mission.instance != null)
			Mission.instance.onStartRun();
	}

	protected virtual void OnStart_Crouch()
	{
		if (Mission.instance != null)
			Mission.instance.onStartCrouch();
	}

	protected virtual bool OnValue_IsInOil
	{
		get { return m_InOil; }
		set
		{
			if (value && !m_InOil)
				Player.StartSlipping.Send();
			m_InOil = value;
			if (value)
				m_SlipEndTime = Time.time + OilZone.getDuration();
		}
	}

	protected virtual bool OnValue_IsOily
	{
		get { return m_InOil || Time.time < m_SlipEndTime; }
	}

	protected virtual float OnValue_SlipEndTime
	{
		get { return m_SlipEndTime; }
		set { m_SlipEndTime = value; }
	}
}
