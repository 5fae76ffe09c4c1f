using System;
using UnityEngine;

/// <summary>
/// Plays named sets of sprites on a SpriteRenderer (a first-person weapon's drawing): Play shows a
/// set's frames at its frame rate, once (then back to the idle set) or looping; Stop goes back to
/// idle. A variant (e.g. "empty") picks the set named name_variant where there is one.
/// </summary>
public class SpriteSetAnimator : MonoBehaviour
{
	[Serializable]
	public class SpriteSet
	{
		public string name;
		public Sprite[] frames = new Sprite[0];
		public float framesPerSecond = 12f;
	}

	public SpriteRenderer spriteRenderer;
	public SpriteSet[] sets = new SpriteSet[0];
	public string idleSet = "idle";

	SpriteSet playing;
	string playingName;
	bool looping;
	float startTime;

	protected virtual string variant { get { return null; } }

	protected virtual void Awake()
	{
		if (spriteRenderer == null)
			spriteRenderer = GetComponent<SpriteRenderer>();
		Stop();
	}

	SpriteSet find(string setName)
	{
		SpriteSet set = null;
		if (!string.IsNullOrEmpty(variant))
			set = Array.Find(sets, s => s != null && s.name == setName + "_" + variant);
		return set ?? Array.Find(sets, s => s != null && s.name == setName);
	}

	public bool HasAnimation(string setName)
	{
		return find(setName) != null;
	}

	public void Play(string setName, bool loop = false)
	{
		SpriteSet set = find(setName);
		if (set == null)
			return;
		playing = set;
		playingName = setName;
		looping = loop;
		startTime = Time.time;
		show(set, 0);
	}

	public void Stop()
	{
		playing = null;
		SpriteSet idle = find(idleSet);
		if (idle != null)
			show(idle, 0);
	}

	/// <summary>Shows the current variant: the playing set's frame again, or the idle frame.</summary>
	protected void Refresh()
	{
		if (playing == null)
		{
			Stop();
			return;
		}
		SpriteSet set = find(playingName);
		if (set != null)
			playing = set;
	}

	protected virtual void Update()
	{
		if (playing == null || playing.frames.Length == 0)
			return;
		int frame = Mathf.FloorToInt((Time.time - startTime) * playing.framesPerSecond);
		if (frame >= playing.frames.Length && !looping)
		{
			Stop();
			return;
		}
		show(playing, frame % playing.frames.Length);
	}

	void show(SpriteSet set, int frame)
	{
		if (spriteRenderer != null && set.frames.Length > 0)
			spriteRenderer.sprite = set.frames[Mathf.Clamp(frame, 0, set.frames.Length - 1)];
	}
}
