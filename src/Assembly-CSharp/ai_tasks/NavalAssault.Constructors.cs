using System.Collections.Generic;
using AITasks;

public partial class NavalAssault {

	public NavalAssault(AITeam team, Hex targetHex, Hex port) : this(team, targetHex, port, new Dictionary<int, bool>()) {
		// Empty
	}

	public NavalAssault(AITeam team, Hex targetHex, Hex port, Dictionary<int, bool> embarked) : base(team, AITaskType.NavalAssault, new List<App.categories> { App.categories.land }) {
		AddSubTask(new AITasks.GoToHexViaBoat(1.0, targetHex, port, embarked));
		Init(team, targetHex, port);
	}
}
