using System.Collections.Generic;
using UnityEngine;

public class TC_UnitSupply : TriggerCondition
{
	// ints[0] = unit, ints[1] = 0 supply / 1 fuel, ints[2] = comparison, ints[3] = value

	public TC_UnitSupply(List<int> ints)
	{
		type = TriggerConditionType.UnitSupply;
		this.ints = ints;
	}

	public override TriggerCondition Clone()
	{
		TC_UnitSupply clone = new TC_UnitSupply(new List<int>(ints));
		clone.objective = objective;
		return clone;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		if (ints[0] == -1)
		{
			return false;
		}
		Unit unit = App.game.scenario.GetUnitById(ints[0], gameState);
		if (unit == null || !unit.IsAlive(gameState))
		{
			return false;
		}
		int value = ints[1] == 0 ? unit.State(gameState).supply : unit.State(gameState).fuel;
		if (objective != null)
		{
			objective.status = value;
			objective.requirement = ints[3].ToString();
		}
		if (ints[2] == 0)
		{
			return value == ints[3];
		}
		if (ints[2] == 1)
		{
			return value < ints[3];
		}
		if (ints[2] == 2)
		{
			return value > ints[3];
		}
		return value != ints[3];
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.UnitSelect(posX, posY, this, 0);
		ints[1] = GUI.SelectionGrid(new Rect(posX, posY + 60, 240f, 30f), ints[1], panel.unitSupplyTypes, 2, GeneralUI.instance.panelButton);
		GUI.Label(new Rect(posX, posY + 90, 120f, 30f), Localisation.GetLocalText("amount"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.Comparison(this, posX + 120, posY + 90, 2);
		EditBox.EditIntButton(new Rect(posX + 150, posY + 90, 90f, 24f), ints[3], delegate(int i)
		{
			ints[3] = i;
		});
		panel.ObjectiveLinkUI(posX, posY + 150, this);
	}
}
