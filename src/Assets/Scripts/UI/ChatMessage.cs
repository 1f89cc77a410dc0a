/// <summary>
/// Holds one chat message. IsMessageValidForPlayer returns true if the player sent it, if it is
/// addressed to "#all" or to that player's name, or if it is "#allies" and both players' alliances
/// share a team id.
/// </summary>
public class ChatMessage
{
	public Player sender;
	public int turn;
	public string text;
	public string receiver;
	public Hex hex;

	public static string R_ALL = "#all";
	public static string R_ALLIES = "#allies";

	public ChatMessage()
	{

	}

	public bool IsMessageValidForPlayer(Player forPlayer)
	{
		//mine
		if (sender.id == forPlayer.id)
			return true;

		//to all or me directly
		if (receiver == R_ALL || receiver == forPlayer.name)
			return true;

		//to allies
		if (receiver == R_ALLIES && forPlayer.alliance.team != null && sender.alliance.team != null && sender.alliance.team.id == forPlayer.alliance.team.id)
			return true;

		return false;
	}
}
