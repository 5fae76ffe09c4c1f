/*
 * Plays a one-shot run of textured frames at a star map location, stepping through them by elapsed
 * time and drawing only the current frame, in the foreground pass only. update adds frame time
 * while the map is not scrolling, posts the optional audio event at the very start, and moves past
 * every frame whose duration has run out. done turns true once the index passes the last frame,
 * and after that draw does nothing. playExplosion in StarMapEntity calls setRandomAngle, setOffset
 * and prependFrame right after creating one. These entities are never saved.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using FrostLib;

public class AnimationStarMapEntity : StarMapEntity
{
	[Serializable]
	public class Frame
	{
		public Texture texture;
		public float duration;
		public bool additive;
		public float angle;
		public Color color = Color.white;
		public bool inheritAngle = true;
	}
	
	protected int currentFrame;
	protected float frameAge;
	public List<Frame> frames;

	public string audioEvent;
	
	private RenderPass renderPass = RenderPass.FOREGROUND;
	
	protected float angle;
	public void setAngle(float angle)
	{
		this.angle = angle;
	}
	public void setRandomAngle()
	{
		// Picks a random base angle between 0 and 2π, matching the radian range used for rotation
		// here.
		setAngle(UnityEngine.Random.value * 2*(float)Math.PI);
	}
	
	protected float offsetX;
	protected float offsetY;
	public void setOffset(float x, float y)
	{
		offsetX = x;
		offsetY = y;
	}

    public override bool update()
    {

        if (StarMap.getInstance().pageManager.scroll != 0f)
        {
            return false;
        }

        // Only true before any time has built up, so the sound posts on the first update that is
        // not skipped for scrolling, not on every frame.
        if (currentFrame == 0 && frameAge == 0f && audioEvent != null && audioEvent != string.Empty)
        {
            AkSoundEngine.PostEvent(audioEvent, gameObject);
        }

        //advance frame
        frameAge += Time.deltaTime;
		// A loop rather than a single step, so one long frame time can skip several short frames.
		// With durations 0.05 and 0.05 and a delta of 0.12, frameAge goes 0.12 → 0.07 (frame 1) →
		// 0.02 (frame 2). Zero-length frames are passed at once.
		while (currentFrame < frames.Count && frameAge >= frames[currentFrame].duration)
		{
			frameAge -= frames[currentFrame].duration;
			currentFrame++;
		}

		// Reports busy while frames remain, then lets the base self-destruct countdown decide.
		return !done() || base.update();
	}
	
	public override void draw(Rect drawArea, RenderPass pass, int locationIndex, int locationCount)
	{
		//not currently displayed
		if (done() || pass != renderPass)
		{
			return;
		}
		
		//get frame
		Frame frame = frames[currentFrame];
		if (frame == null || frame.texture == null)
		{
			return;
		}
		
		StarMap starMap = StarMap.getInstance();
		float x = starMap.getLocationDisplayX(location, drawArea)+offsetX;
		float y = starMap.getLocationDisplayY(location, drawArea)+offsetY;
		
		if (frame.additive)
		{
			FUI.beginAdditive();
		}
		
		FUI.drawTexture(	frame.texture,
							x,
							y,
							frame.color,
							frame.inheritAngle ? angle + frame.angle : frame.angle);
		
		if (frame.additive)
		{
			FUI.endAdditive();
		}
	}
	
	public override bool done()
	{
		return currentFrame >= frames.Count;
	}
	
	public override bool getsSaved()
	{
		return false;
	}
	
	public void prependFrame(Texture texture, float duration, Color color, bool additive, bool inheritAngle, float angle)
	{
		Frame frame = new Frame();
		frame.texture = texture;
		frame.duration = duration;
		frame.color = color;
		frame.additive = additive;
		frame.inheritAngle = inheritAngle;
		frame.angle = angle;
		// Inserting at index 0 shifts every existing frame back by one. Called before the first
		// update, the new frame plays first.
		frames.Insert(0, frame);
	}
}
