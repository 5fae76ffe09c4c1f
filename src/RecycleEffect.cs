using UnityEngine;

/// <summary>
/// The look of recycling a part (on the workbench and in the debrief): the part's icon flies in an
/// arc from where it lay to the material it becomes, shrinking, over duration seconds, with a
/// fading trail under it. One Instance per part recycled; its progress (0 before start, 1 when it
/// has landed) is what its owner waits for.
/// </summary>
public class RecycleEffect : MonoBehaviour
{
	public float duration = 1f;
	/// <summary>How far (screen units) the part rises above the straight line on its way.</summary>
	public float arcHeight = 100f;
	public float endScale = 0.25f;
	public Texture trailTexture;
	public Color trailColor = Color.white;
	public int trailLength = 6;
	public string startAudioEvent;
	public string endAudioEvent;

	public class Instance
	{
		public readonly PartItem part;
		readonly RecycleEffect effect;
		/// <summary>Plays no sounds (the debrief recycles many parts in a row).</summary>
		readonly bool quiet;
		float originX, originY, targetX, targetY;
		float startTime = -1f;
		float progress;

		public Instance(RecycleEffect effect, PartItem part, bool quiet = false)
		{
			this.effect = effect;
			this.part = part;
			this.quiet = quiet;
		}

		public void setOrigin(float x, float y)
		{
			originX = x;
			originY = y;
		}

		public void setTarget(float x, float y)
		{
			targetX = x;
			targetY = y;
		}

		/// <summary>Starts the flight once; asked again while under way (the debrief asks each frame
		/// until the part moves), it keeps flying.</summary>
		public void start()
		{
			if (startTime >= 0f)
				return;
			startTime = Time.time;
			progress = 0f;
			playSound(effect.startAudioEvent);
		}

		public void update()
		{
			if (startTime < 0f || progress >= 1f)
				return;
			progress = effect.duration > 0f ? Mathf.Clamp01((Time.time - startTime) / effect.duration) : 1f;
			if (progress >= 1f)
				playSound(effect.endAudioEvent);
		}

		public float getProgress()
		{
			return progress;
		}

		/// <summary>Where the part is at time t (0..1) of its flight: eased along the line, lifted by the arc.</summary>
		Vector2 position(float t)
		{
			float eased = t * t * (3f - 2f * t);
			float x = originX + (targetX - originX) * eased;
			float y = originY + (targetY - originY) * eased - effect.arcHeight * 4f * t * (1f - t);
			return new Vector2(x, y);
		}

		public void drawLower()
		{
			if (effect.trailTexture == null || progress <= 0f || progress >= 1f)
				return;
			for (int i = 1; i <= effect.trailLength; i++)
			{
				float t = progress - i * 0.03f;
				if (t <= 0f)
					break;
				Vector2 p = position(t);
				Color color = effect.trailColor;
				color.a *= 1f - (float)i / (effect.trailLength + 1);
				FUI.drawTexture(effect.trailTexture, p.x, p.y, color);
			}
		}

		public void drawUpper()
		{
			if (progress <= 0f || progress >= 1f || part == null || part.logIcon == null || part.logIcon.texture == null)
				return;
			Texture icon = part.logIcon.texture;
			Vector2 p = position(progress);
			float scale = 1f + (effect.endScale - 1f) * progress;
			FUI.drawTexture(icon, p.x, p.y, Color.white, icon.width * scale, icon.height * scale, 0f);
		}

		void playSound(string audioEvent)
		{
			if (!quiet && !string.IsNullOrEmpty(audioEvent))
				AkSoundEngine.PostEvent(audioEvent, effect.gameObject);
		}
	}
}
