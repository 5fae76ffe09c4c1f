using I2.Loc;

/// <summary>
/// A terminal that downloads the ship's map to the player (HasFullMap), once; hacking it gives the
/// hacked map as well (HasHackedMap).
/// </summary>
public class MapTerminal : Terminal
{
	public override bool isCurrentlyUsable(FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		return isUsable(buttonID) && !player.HasFullMap.Get();
	}

	public override void use(FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		player.HasFullMap.Set(true);
		player.LogMessage.Send(new FL_NewHUD.LogInfo(ScriptLocalization.Get("Log/Downloaded"), ScriptLocalization.Get("Log/MapInfo")));
		base.use(player, buttonID);
	}

	public override void onHackSuccess(HackEventData data)
	{
		if (data.player != null)
		{
			data.player.HasFullMap.Set(true);
			data.player.HasHackedMap.Set(true);
		}
		base.onHackSuccess(data);
	}

	public override string getUseText(int buttonID = 0)
	{
		return ScriptLocalization.Get("Interact/DownloadMap");
	}

	public override string getUseFailText(FL_FPPlayerEventHandler player, int buttonID = 0)
	{
		return player.HasFullMap.Get() ? ScriptLocalization.Get("Interact/MapDownloaded") : string.Empty;
	}
}
