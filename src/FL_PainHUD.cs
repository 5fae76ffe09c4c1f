/*
 * Draws full-screen pain, death and resurrection overlays plus directional hit arrows with Unity's
 * immediate-mode GUI, so OnGUIManual has to be invoked during an OnGUI pass. Damage and
 * oxygen-loss messages from the player event handler set the pain flash alpha, cycle how the pain
 * texture is mirrored and queue Inflictor entries. Each later GUI pass fades these out and drops
 * expired arrows. Death, pre-resurrection and resurrection are tracked as start timestamps where
 * -1 means inactive, and a ResPhase state machine advances the beep frames and heart-start flash
 * as time passes.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections.Generic;
using I2.Loc;

public class FL_PainHUD : MonoBehaviour
{

	public float deathRampUpTime = 1f;
	public float resRampDownTime = 1f;

	/// <summary>
	/// Fraction of screen height used as the top edge of the heart starter label.
	/// </summary>
	public float heartStarterTextVertical = 0.66f;

	/// <summary>
	/// Advances START, ONE, TWO, THREE and back to START on each damaging hit, choosing how
	/// PainTexture is mirrored so repeated hits look different.
	/// </summary>
	private PainPhase painPhase = PainPhase.START;

	public Texture PainTexture;
	public Texture DeathTexture;
	public Texture ArrowTexture;

	/// <summary>
	/// Active hit arrows; entries are removed once their fade reaches zero.
	/// </summary>
	protected List<Inflictor> m_Inflictors = new List<Inflictor>();

	private ResPhase resPhase = ResPhase.PRE_RES;

	public float beepDelay = 2f;
	public float beepDuration = 0.3f;
	public float heartStartDuration = 0.4f;

	public Texture PreResurrectTexture;
	public Texture beep1Texture;
	public Texture beep2Texture;
	public Texture beep3Texture;
	public Texture beep4Texture;
	public Texture beep5Texture;
	public Texture HeartStartTexture;
	public Texture PostResurrectTexture;

	public GUIStyle heartStarterTextStyle;
	public Font HeartStarterDefaultFont;
	public Font HeartStarterCJKFont;
	public Font HeartStarterRussianFont;
	public Texture textBackground;

	public float PainIntensity = 0.2f;
	public float painDuration = 0.4f;
	[Range(0.01f, 0.5f)]
	public float ArrowScale = 0.083f;
	public float ArrowAngleOffset = -135f;
	public float ArrowVisibleDuration = 1.5f;
	public float ArrowShakeDuration = 0.125f;

	/// <summary>
	/// Time of the most recent hit from another object; it drives the shake of every arrow, not
	/// just the newest.
	/// </summary>
	protected float m_LastInflictorTime = 0f;
	protected vp_DamageInfo.DamageType m_LatestIncomingDamageType = vp_DamageInfo.DamageType.Impact;

	/// <summary>
	/// The alpha is the flash strength; zero means no flash and no blur.
	/// </summary>
	protected Color m_PainColor = new Color(0.8f, 0f, 0f, 0f);
	public Color m_ArrowColor = new Color(0.8f, 0f, 0f, 0f);
	public Color m_OxygenArrowColor = new Color(0f, 0.8f, 0.86f, 0f);
	/// <summary>
	/// Same red with zero alpha, the target the pain flash fades toward.
	/// </summary>
	protected Color m_FlashInvisibleColor = new Color(1f, 0f, 0f, 0f);
	protected Color m_SplatColor = new Color(1f, 1f, 1f, 0f);
	protected Rect m_SplatRect = new Rect();

	public float ArrowOffset = 0.0f;

	private vp_FPPlayerEventHandler m_Player = null;
	/// <summary>
	/// These timestamps use -1 for inactive; the death and resurrection checks test for values of
	/// zero or above.
	/// </summary>
	private float deathStartTime = -1f;
	private float resStartTime = -1f;
	private float resPhaseTime = -1f;
	private float preResStartTime = -1f;

	protected MotionBlur m_PainBlur = null;

	private FL_NewHUD m_HUD;

	/// <summary>
	/// Looked up lazily from the same GameObject on first use.
	/// </summary>
	private FL_NewHUD HUD
	{
		get
		{
			if (m_HUD == null)
			{
				m_HUD = GetComponent<FL_NewHUD>();
			}
			return m_HUD;
		}
	}


	protected virtual void Awake()
	{
		m_Player = transform.GetComponent<vp_FPPlayerEventHandler>();
		// Requires Camera.main to exist; the blur starts disabled at zero so it only shows during
		// a pain flash.
		m_PainBlur = (MotionBlur)Camera.main.GetComponentInChildren(typeof(MotionBlur));
		if (m_PainBlur != null)
		{
			m_PainBlur.enabled = false;
			m_PainBlur.extraBlur = true;
			m_PainBlur.blurAmount = 0.0f;
		}

	}

	protected virtual void OnEnable()
	{
		if (m_Player != null)
			m_Player.Register(this);
		// Cleared on re-enable so a stale death or resurrection sequence does not resume drawing.
		deathStartTime = -1f;
		resStartTime = -1f;
		preResStartTime = -1f;
	}

	protected virtual void OnDisable()
	{
		if (m_Player != null)
			m_Player.Unregister(this);
	}

	public virtual void OnGUIManual()
	{
		if (LoadScreen.hasInstance && LoadScreen.instance.showLoadScreen)
			return;
		if (PauseMenu.hasInstance && PauseMenu.instance.isShowing())
			return;

		// Draw order sets layering: death and resurrection overlays are drawn last, on top of the
		// flash and arrows.
		UpdatePainFlash();
		UpdateInflictorArrows();
		UpdateDeathTexture();
		UpdateResurrectTexture();

	}

	/// <summary>
	/// Checks whether or not the player is currently experiencing
	/// the deth or resurrection sequence.
	/// <returns>The drawing death or res.</returns>
	/// </summary>
	public bool isDrawingDeathOrRes()
	{
		// Mirrors the conditions under which UpdateDeathTexture and UpdateResurrectTexture draw,
		// so callers can tell when a full-screen sequence covers the view.
		if (m_Player.Dead.Active && deathStartTime >= 0f)
			return true;
		if (resStartTime >= 0f && Time.time <= (resStartTime + resRampDownTime))
			return true;
		if (preResStartTime >= 0f)
		{
			// Pre-resurrection counts as drawing unless a resurrection started after it;
			// resStartTime of -1 also passes the first test.
			if (resStartTime <= 0f || resStartTime < preResStartTime)
				return true;
		}
		return false;
	}

	protected virtual void UpdatePainFlash()
	{
		// Below 0.01 the flash snaps to zero and the blur is switched off, ending the otherwise
		// endless fade.
		if (m_PainColor.a < 0.01f)
		{
			m_PainColor.a = 0f;

			if (m_PainBlur != null)
			{
				m_PainBlur.enabled = false;
			}

			return;
		}

		// Moves a deltaTime/painDuration share of the way to transparent each frame. At 60 fps
		// with painDuration 0.4, alpha 0.2 drops to about 0.192 in one frame and falls under 0.01
		// after roughly 1.2 seconds.
		m_PainColor = Color.Lerp(m_PainColor, m_FlashInvisibleColor, (Time.deltaTime / painDuration));
		GUI.color = m_PainColor;


		if (PainTexture != null)
		{
			switch (painPhase)
			{
				case PainPhase.START:
					GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), PainTexture);
					break;
				case PainPhase.ONE:
					// A negative width in the texture coordinates flips the image horizontally;
					// TWO flips it vertically and THREE flips both.
					GUI.DrawTextureWithTexCoords(new Rect(0, 0, Screen.width, Screen.height), PainTexture, new Rect(1f, 0f, -1f, 1f));
					break;
				case PainPhase.TWO:
					GUI.DrawTextureWithTexCoords(new Rect(0, 0, Screen.width, Screen.height), PainTexture, new Rect(0f, 1f, 1f, -1f));
					break;
				case PainPhase.THREE:
					GUI.DrawTextureWithTexCoords(new Rect(0, 0, Screen.width, Screen.height), PainTexture, new Rect(1f, 1f, -1f, -1f));
					break;
			}

		}

		// Reset so later GUI draws are not tinted red.
		GUI.color = Color.white;

		if (m_PainBlur != null)
			m_PainBlur.blurAmount = m_PainColor.a;
	}

	protected virtual void UpdateInflictorArrows()
	{
		if (HUD.getMode() != FL_NewHUD.MODE.MODE_NORMAL)
			return;
		if (PauseMenu.hasInstance && PauseMenu.instance.isShowing())
			return;
		if (DemoRestartDialog.hasInstance && DemoRestartDialog.instance.isShowing)
			return;

		if (ArrowTexture == null)
			return;

		// Iterates backwards so removing an expired entry does not skip the next one.
		for (int i = m_Inflictors.Count - 1; i > -1; i--)
		{
			Color tempColor = (m_Inflictors[i].type == Inflictor.InflictorType.DAMAGE) ? m_ArrowColor : m_OxygenArrowColor;
			// Fades linearly from 1 at the hit to 0 after ArrowVisibleDuration; with 1.5 seconds,
			// an arrow 0.75 seconds old has alpha 0.5.
			tempColor.a = (ArrowVisibleDuration - (Time.time - m_Inflictors[i].DamageTime)) / ArrowVisibleDuration;
			if (tempColor.a <= 0f)
			{
				m_Inflictors.Remove(m_Inflictors[i]);
				continue;
			}

			Vector2 center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			// Source angle made relative to the player's current yaw, so the arrow turns as the
			// player turns.
			float angle = m_Inflictors[i].angle + ArrowAngleOffset - transform.rotation.eulerAngles.y;

			float size = Screen.width * ArrowScale;

			// Positive only within ArrowShakeDuration of the latest hit; the Lerp clamps it to
			// 0..1. At 1920 pixels wide the arrow is about 159 pixels plus up to 19 extra at the
			// moment of a hit.
			float shakeScale = (ArrowShakeDuration - (Time.time - m_LastInflictorTime)) / ArrowShakeDuration;
			shakeScale = Mathf.Lerp(0f, 1f, shakeScale);
			size += (Screen.width / 100) * shakeScale;

			Matrix4x4 matrix = GUI.matrix;
			// Rotation is applied through GUI.matrix, which is restored after each arrow so
			// rotations do not accumulate.
			GUIUtility.RotateAroundPivot(angle, center);

			GUI.color = tempColor;
			// The rect's corner sits at screen center plus ArrowOffset, so the arrow swings around
			// the center.
			GUI.DrawTexture(new Rect(center.x + ArrowOffset, center.y + ArrowOffset, size, size), ArrowTexture);

			GUI.matrix = matrix;
		}



	}

	protected virtual void UpdateDeathTexture()
	{
		if (DeathTexture == null)
			return;

		if (!m_Player.Dead.Active)
			return;

		if (deathStartTime < 0)
			return;

		// Alpha ramps from 0 at death to 1 after deathRampUpTime.
		GUI.color = new Color(1f, 1f, 1f, (Time.time - deathStartTime) / deathRampUpTime);
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), DeathTexture);
	}


	protected virtual void OnMessage_HUDDamageFlash(vp_DamageInfo damageInfo)
	{
		// A null or zero-damage message clears the flash and adds no arrow.
		if (damageInfo == null || damageInfo.Damage == 0f)
		{
			m_PainColor.a = 0f;
			m_SplatColor.a = 0f;

			return;
		}

		this.m_LatestIncomingDamageType = damageInfo.Type;
		m_PainColor.a = PainIntensity;
		painPhase = (int)painPhase == 3 ? 0 : painPhase + 1;

		// Damage from an object under the same root still flashes but adds no arrow.
		if (damageInfo.Source != null && damageInfo.Source.transform.root != transform.root)
		{
			m_LastInflictorTime = Time.time;

			float tempAngle = vp_3DUtility.LookAtAngleHorizontal(transform.position, Vector3.forward, damageInfo.Source.position);
			m_Inflictors.Add(new Inflictor(tempAngle, Time.time));
		}

		// Enabled here; UpdatePainFlash then drives the blur amount from the flash alpha and
		// disables it once faded.
		if (m_PainBlur != null)
			m_PainBlur.enabled = true;
	}

	protected virtual void OnMessage_OxygenLossFlash(Transform source)
	{
		// Oxygen loss adds a cyan arrow only, without a pain flash or blur.
		if (source == null || source.transform.root == transform.root)
			return;

		m_LastInflictorTime = Time.time;

		float tempAngle = vp_3DUtility.LookAtAngleHorizontal(transform.position, Vector3.forward, source.position);
		m_Inflictors.Add(new Inflictor(tempAngle, Time.time, Inflictor.InflictorType.OXYGEN));

	}

	protected virtual void OnStart_Dead()
	{
		deathStartTime = Time.time;
	}

	protected virtual void OnStop_Dead()
	{
		deathStartTime = -1f;
	}

	public void OnResurrect()
	{
		// A resurrection later than preResStartTime also ends the pre-resurrection overlay.
		resStartTime = Time.time;
		resPhase = ResPhase.HEART_START;
		resPhaseTime = Time.time;

	}

	public void OnPreResurrect()
	{
		preResStartTime = Time.time;
		resPhase = ResPhase.PRE_RES;
		resPhaseTime = Time.time;
	}

	protected virtual void UpdateResurrectTexture()
	{

		// The res sequence only draws while Time.time is within resRampDownTime of resStartTime:
		// HEART_START for heartStartDuration, then POST_RES for the rest of it.
		if (resStartTime >= 0f && Time.time <= (resStartTime + resRampDownTime))
		{
			switch (resPhase)
			{
				case ResPhase.HEART_START:
					GUI.color = Color.white;
					GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), HeartStartTexture);
					if (Time.time >= (resPhaseTime + heartStartDuration))
					{
						resPhase = ResPhase.POST_RES;
						resPhaseTime = Time.time;
					}
					return;
				case ResPhase.POST_RES:
					// Fades over the whole ramp measured from resStartTime, so with
					// heartStartDuration 0.4 and resRampDownTime 1 this starts at alpha 0.6 and
					// reaches 0 at one second.
					GUI.color = new Color(1f, 1f, 1f, 1f - ((Time.time - resStartTime) / resRampDownTime));
					GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), PostResurrectTexture);
					return;
			}
		}

		if (preResStartTime >= 0f)
		{
			if (resStartTime <= 0f || resStartTime < preResStartTime)
			{
				// Beep size is scaled from a 1920x1080 reference; a 400 pixel wide beep on a 1280
				// wide screen becomes 267.
				float w = Mathf.RoundToInt((float)beep1Texture.width / 1920f * Screen.width);
				float h = Mathf.RoundToInt((float)beep1Texture.height / 1080f * Screen.height);
				// Waits beepDelay in PRE_RES, then shows five beep frames for beepDuration each
				// and loops back to PRE_RES until a resurrection starts.
				switch (resPhase)
				{
					case ResPhase.PRE_RES:
						GUI.color = Color.white;
						GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), PreResurrectTexture);
						if (Time.time >= (resPhaseTime + beepDelay))
						{
							resPhase = ResPhase.BEEP1;
							resPhaseTime = Time.time;
						}
						break;
					case ResPhase.BEEP1:
						GUI.color = Color.white;
						GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), PreResurrectTexture);
						// Centered horizontally with its bottom edge at the middle of the screen.
						GUI.DrawTexture(new Rect(Screen.width / 2 - (w / 2), Screen.height / 2 - h, w, h), beep1Texture);
						if (Time.time >= (resPhaseTime + beepDuration))
						{
							resPhase = ResPhase.BEEP2;
							resPhaseTime = Time.time;
						}
						break;
					case ResPhase.BEEP2:
						GUI.color = Color.white;
						GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), PreResurrectTexture);
						GUI.DrawTexture(new Rect(Screen.width / 2 - (w / 2), Screen.height / 2 - h, w, h), beep2Texture);
						if (Time.time >= (resPhaseTime + beepDuration))
						{
							resPhase = ResPhase.BEEP3;
							resPhaseTime = Time.time;
						}
						break;
					case ResPhase.BEEP3:
						GUI.color = Color.white;
						GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), PreResurrectTexture);
						GUI.DrawTexture(new Rect(Screen.width / 2 - (w / 2), Screen.height / 2 - h, w, h), beep3Texture);
						if (Time.time >= (resPhaseTime + beepDuration))
						{
							resPhase = ResPhase.BEEP4;
							resPhaseTime = Time.time;
						}
						break;
					case ResPhase.BEEP4:
						GUI.color = Color.white;
						GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), PreResurrectTexture);
						GUI.DrawTexture(new Rect(Screen.width / 2 - (w / 2), Screen.height / 2 - h, w, h), beep4Texture);
						if (Time.time >= (resPhaseTime + beepDuration))
						{
							resPhase = ResPhase.BEEP5;
							resPhaseTime = Time.time;
						}
						break;
					case ResPhase.BEEP5:
						GUI.color = Color.white;
						GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), PreResurrectTexture);
						GUI.DrawTexture(new Rect(Screen.width / 2 - (w / 2), Screen.height / 2 - h, w, h), beep5Texture);
						if (Time.time >= (resPhaseTime + beepDuration))
						{
							resPhase = ResPhase.PRE_RES;
							resPhaseTime = Time.time;
						}
						break;
				}


				// Russian is checked after CJK, so it wins if both report true.
				heartStarterTextStyle.font = HeartStarterDefaultFont;
				if (LocTools.CJK())
				{
					heartStarterTextStyle.font = HeartStarterCJKFont;
				}
				if (LocTools.Russian())
				{
					heartStarterTextStyle.font = HeartStarterRussianFont;
				}
				string heartStarterText = ScriptLocalization.Get("HUD/ApplyingHeartStarter");
				var content = new GUIContent(heartStarterText);
				var textSize = heartStarterTextStyle.CalcSize(content);
				var textRect = new Rect(Screen.width / 2 - (textSize.x / 2), (Screen.height * heartStarterTextVertical), textSize.x, textSize.y);
				float extraHeight = 0f;
				if (LocTools.CJK() || LocTools.Russian())
				{
					extraHeight = 16f;
				}
				// The background is 32 pixels wider than the text and centered on it vertically;
				// the extra 16 pixels for CJK or Russian only extend its bottom edge.
				var backgroundRect = new Rect(Screen.width / 2 - ((textSize.x + 32) / 2), textRect.y + (textRect.height / 2) - (textBackground.height / 2), textSize.x + 32, textBackground.height + extraHeight);
				GUI.DrawTexture(backgroundRect, textBackground);
				GUI.Label(textRect, heartStarterText, heartStarterTextStyle);
			}
		}
	}

	/// <summary>
	/// One hit direction: world angle to the source, the time of the hit and whether it was damage
	/// or oxygen loss.
	/// </summary>
	protected class Inflictor
	{
		public enum InflictorType
		{
			DAMAGE,
			OXYGEN,
		}

		public InflictorType type;
		public float angle;
		public float DamageTime;

		public Inflictor(float angle, float damageTime, InflictorType type = InflictorType.DAMAGE)
		{
			this.type = type;
			this.angle = angle;
			this.DamageTime = damageTime;
		}
	}

	private enum PainPhase
	{
		START,
		ONE,
		TWO,
		THREE
	}

	/// <summary>
	/// HEART_START and POST_RES are reached only through OnResurrect; the other phases form the
	/// looping pre-resurrection cycle.
	/// </summary>
	private enum ResPhase
	{
		PRE_RES,
		BEEP1,
		BEEP2,
		BEEP3,
		BEEP4,
		BEEP5,
		HEART_START,
		POST_RES
	}
}
