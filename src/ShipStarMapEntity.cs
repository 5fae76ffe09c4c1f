/*
 * Draws a ship that circles its location, glides between locations after a move, and shows a hover
 * tooltip. Subclass turns set lastLocation and a travelCooldown of 1. update counts it down and,
 * on reaching zero, calls onEntityArriveAtLocation on every entity at the new location. draw
 * blends from lastLocation to location along travelCurve and orbits the point at radius 50, with a
 * phase taken from the ship's slot among entities there. It stores the resulting offset, which the
 * getOffsetFromLocation methods return, so explosions appear where the ship was drawn.
 */
using UnityEngine;
using FrostLib;

public class ShipStarMapEntity : StarMapEntity
{
	public string entityName;
	public Texture shipTexture;
	public Texture glowTexture;
	
	protected float travelCooldown;
	public float offsetChangeDuration = 5f;
	public AnimationCurve travelCurve;
	
	protected float offsetCooldown;
	protected float lastTargetOffset;
	protected float offset;
	protected float lastStartOffset;
	
	public CampaignLocation lastLocation;
    
	public override bool update()
	{
		if (travelCooldown > 0f)
		{
			// Clamped at zero so the equality test below fires exactly once per trip.
			travelCooldown = Mathf.Max(travelCooldown - Time.deltaTime, 0f);
			if (travelCooldown==0f)
			{
				//notify other star map entities at location of arrival
				int c = Campaign.instance.currentStarMapEntities.Count;
				for (int i=0; i<c; ++i)
				{
					StarMapEntity entity = Campaign.instance.currentStarMapEntities[i];
					if (entity.getLocation()==location)
					{
						entity.onEntityArriveAtLocation(this);
					}
				}
			}
		}
		// Busy while travelling, then defers to the base self-destruct check.
		return travelCooldown > 0f || base.update();
	}
	
	protected float offsetX;
	protected float offsetY;
	public override void draw(Rect drawArea, RenderPass pass, int locationIndex, int locationCount)
	{
		// The background pass draws the glow texture and the foreground pass the ship.
		Texture shipTexture = pass==RenderPass.BACKGROUND ? glowTexture : this.shipTexture;
		
		StarMap starMap = StarMap.getInstance();
		float x = starMap.getLocationDisplayX(location, drawArea);
		float y = starMap.getLocationDisplayY(location, drawArea);
		float drawX = x;
		float drawY = y;				
		if (shipTexture!=null)
		{
			if(travelCooldown > 0f)
			{
				float fromLocationX = starMap.getLocationDisplayX(lastLocation, drawArea);
				float fromLocationY = starMap.getLocationDisplayY(lastLocation, drawArea);
				// travelCooldown runs from 1 to 0, so the curve input runs from 0 to 1. With a
				// cooldown of 0.25 and a linear curve, interp is 0.75, and the ship sits three
				// quarters of the way to its new location.
				float interp = travelCurve.Evaluate(1f - travelCooldown);
				drawX = drawX*interp + fromLocationX*(1f-interp);
				drawY = drawY*interp + fromLocationY*(1f-interp);
			}
			
			// Spreads the ships evenly round the circle. Slot 1 of 4 gives π/2.
			float newOffset = locationIndex*2*Mathf.PI/locationCount;
			if (newOffset!=lastTargetOffset)
			{
				// When the slot changes, the phase eases over offsetChangeDuration seconds from
				// wherever it currently is.
				offsetCooldown = offsetChangeDuration;
				lastTargetOffset = newOffset;
				lastStartOffset = offset;
			}
			if (offsetCooldown>0f)
			{
				offsetCooldown -= Time.deltaTime;
				// A linear blend weighted by time left. With a duration of 5 and 4 seconds left,
				// offset = (new × 1 + start × 4) / 5.
				offset = (newOffset * (offsetChangeDuration-offsetCooldown) + lastStartOffset*offsetCooldown) / offsetChangeDuration;
			}
			else
			{
				offset = newOffset;
			}		
			// The orbit advances 0.4 radians per second of game time, and the slot phase sets each
			// ship's position on it.
			float time = Time.time*.4f + offset;				
			drawX += Mathf.Sin(time+Mathf.PI) * 50f;
			drawY += Mathf.Cos(time+Mathf.PI) * 50f;
			float angle = getFacingAngle();
			FUI.drawTexture(shipTexture, drawX, drawY, Color.white, angle);
			// Saved for getOffsetFromLocationX/Y, which playExplosion uses to place the explosion.
			offsetX = drawX - x;
			offsetY = drawY - y;
		}
		
		if(pass == StarMapEntity.RenderPass.FOREGROUND)
		{
			int buttonState = (int)FUI.getButtonState(	drawX - shipTexture.width * .5f,
		                                     		drawX + shipTexture.width * .5f,
		                                     		drawY - shipTexture.height * .5f,
		                                     		drawY + shipTexture.height * .5f,
		                                     		string.Empty,
		                                     		string.Empty,
		                                     		string.Empty,
													false);
			// A tooltip is requested when the lowest bit of the returned button state is set.
			if ((buttonState & 1) > 0)
			{
				string text = "<b>" + I2.Loc.ScriptLocalization.Get("Star Map/"+entityName+"Tooltip") + "</b>";
				// GetSafe tests whether a detail string exists, and the italic second line is
				// added only then.
				if (I2.Loc.ScriptLocalization.GetSafe("Star Map/"+entityName+"TooltipDetail") != string.Empty)
				{
					text += "\n<i>" + I2.Loc.ScriptLocalization.Get("Star Map/"+entityName+"TooltipDetail") + "</i>";
				}
				StarMap.getInstance().requestToolTip(	text,
			                                         	drawX,
			                                         	drawY,
			                                         	shipTexture.width,
			                                         	shipTexture.height,
			                                         	drawY < FUI.height*.25f ? FUI.ToolTipLocation.BELOW : FUI.ToolTipLocation.ABOVE );
			}			
		}
	}
	
	public override float getOffsetFromLocationX()
	{
		return offsetX;
	}

	public override float getOffsetFromLocationY()
	{
		return offsetY;
	}
	
	public override float getFacingAngle()
	{
		return 0f; //default facing direction is 0
	}
}
