/// <summary>
/// Base player-list display for a setup panel; Display draws nothing here.
/// </summary>
public class PlayersDisplay
{
    public GameSetupPanel parent;

	public virtual void Display(int posX, int posY)
	{
	}
}
