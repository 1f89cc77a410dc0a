/*
 * Holds one briefing page: its text, an avatar index and a list of hexes. The constructors fill
 * these fields, and the skirmish form takes its text from localisation.
 */
using System.Collections.Generic;

public class BriefingPage
{
	public int id;
	public string text;
	public int avatar;
	public List<Hex> hexes = new List<Hex>();
	public int skirmishTextId;

	public BriefingPage()
	{
	}

	public BriefingPage(string text, int avatar)
		: this(text, avatar, new List<Hex>())
	{
	}
	
	public BriefingPage(string text, int avatar, List<Hex> hexes) : this()
	{
		this.text = text;
		this.avatar = avatar;
		this.hexes = hexes;
	}

	public BriefingPage(int skirmishTextId, int avatar, List<Hex> hexes) : this()
	{
		this.skirmishTextId = skirmishTextId;
		// Builds the key from the id; e.g. id 3 looks up "skirmish_briefing_3".
		this.text = Localisation.GetLocalText("skirmish_briefing_" + skirmishTextId);
		this.avatar = avatar;
		this.hexes = hexes;
	}
}
