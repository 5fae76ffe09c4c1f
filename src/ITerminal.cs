/// <summary>
/// A terminal as its buttons see it: for each button, whether it can be used (at all, and by this
/// player now), what using it costs, the texts to show, and using it.
/// </summary>
public interface ITerminal
{
	bool isUsable(int buttonID = 0);
	bool isCurrentlyUsable(FL_FPPlayerEventHandler player, int buttonID = 0);
	void use(FL_FPPlayerEventHandler player, int buttonID = 0);
	int getUseCost(int buttonID);
	string getUseText(int buttonID = 0);
	string getFollowupText(int buttonID = 0);
	string getUseFailText(FL_FPPlayerEventHandler player, int buttonID = 0);
}
