/*
 * Describes the campaign's starting location on the star map. It tags itself as the start type,
 * has no title, and returns a fixed description and ship class. Its sprite switches to an
 * inaccessible variant when the route is unreachable. The action panel draws either an
 * illustration or, outside English, a blank panel with localised strings on top, and in both cases
 * ends with a disabled board button.
 */
using System;
using UnityEngine;
using I2.Loc;

public class StartCampaignLocation : CampaignLocation
{
	public override void init( int subX, int subY )
	{
		// Assigned before base.init runs, so type is already START during base initialisation.
		type = LocationType.START;
		base.init( subX, subY );
	}
	
	public override String getTitle()
	{
		return null;
	}

	public override String getDescription()
	{
		return "Class: Void Ark";
	}

	public override String getShipClass()
	{
		return "Void Ark";
	}

	public override Sprite getSprite()
	{
		var starMap = StarMap.getInstance();
		if ( starMap != null )
		{
			var routeType = getRouteType();
			if ( routeType != RouteType.UNREACHABLE )
			{
				return starMap.voidArkNormal;
			}
			else
			{
				return starMap.voidArkInaccessible;
			}
		}
		return null;
	}
	
	public override float drawActionPanel( Rect rect )
	{
		var map = StarMap.getInstance();

		// Any language name containing "English" gets the illustration as is; other languages get
		// a blank image with localised strings drawn at fixed offsets from rect.
		if(LocalizationManager.CurrentLanguage.Contains("English")){
			FUI.drawTexture( map.voidArkActionIllustration, rect.x, rect.y + rect.height * 0.5f - map.voidArkActionIllustration.height * 0.5f );
		}else{
			FUI.drawTexture( map.voidArkActionBlank, rect.x, rect.y + rect.height * 0.5f - map.voidArkActionBlank.height * 0.5f );
			FUI.drawString( map.travelDetailBacsFSFont, ScriptLocalization.Get( "Star Map/VoidArkReentryDenied" ), "StarMapVoidArkReentryDenied", rect.x - 89, rect.y + 422, 96, 52 );	
			FUI.drawString( map.travelDetailBacsFont, ScriptLocalization.Get("Star Map/TerriblySorry"), "StarMapTerriblySorry", rect.x + 2, rect.y + 489, 62, 28 );
		}
		drawActionButton( "Star Map/BoardButtonLabel", "Star Map/BoardButtonSubLabel", rect, false, "Star Map/BoardButtonDisabledVoidArk", "Accept1" );
		// The reported height is the illustration's, whichever image was drawn.
		return map.voidArkActionIllustration.height;
	}

	public override string getAnalyticsName()
	{
		return "start";
	}

	public override string getAnalyticsDetail()
	{
		return String.Empty;
	}
}
