using UnityEngine;
using System.Collections.Generic;

public class Objective {
	
	public int id;
	
	public bool active = true;
	public bool primary = true;
	public string text = string.Empty;
	public string award = string.Empty;
	public int skirmishTextId = -1;
    
	public bool completed;//a mission cannot fail after being completed! Whether it is the final mission and causes a victory or any other mission and causes progression depends on when it was completed
	public bool failed;
	public int status;//0 fulfilled nor failed, 1 fulfilled, -1 failed
	
	public string requirement;
	public List<int> unitIDs = new List<int>();
	public List<Hex> hexes = new List<Hex>();
	
	public Color color;
	public Alliance alliance;

    public Objective(Alliance alliance, string text, string award, bool primary) : this(-1, alliance, -1, text, award, primary) {}
    public Objective(int id, Alliance alliance, string text, string award, bool primary) : this(id, alliance, -1, text, award, primary) {}
    public Objective(int id, Alliance alliance, int skirmishTextId, bool primary) : this(id, alliance, skirmishTextId, string.Empty, string.Empty, primary) {}
	
    public Objective(int id, Alliance alliance, int skirmishTextId, string text, string award, bool primary) {
		this.primary = primary;
		this.alliance = alliance;
		if (skirmishTextId == -1) {
			this.text = text;
			this.award = award;
		} else {
			this.skirmishTextId = skirmishTextId;
			if (this.primary) {
				this.text = Localisation.GetLocalText("skirmish_objective_" + skirmishTextId);
				this.award = Localisation.GetLocalText("skirmish_objective_" + skirmishTextId + "_award");
			} else {
				this.text = Localisation.GetLocalText("skirmish_objective2_" + skirmishTextId);
				this.award = Localisation.GetLocalText("skirmish_objective2_" + skirmishTextId + "_award");
			}
		}
		if (id == -1) {//objectives imported with game state do not have the need for a new id
			this.id = App.game.scenario.currentObjectiveId;
			App.game.scenario.currentObjectiveId = this.id + 1;
		} else {
			this.id = id;
		}
	}
}
