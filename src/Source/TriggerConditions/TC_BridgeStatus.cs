using System.Collections.Generic;
using UnityEngine;

public class TC_BridgeStatus : TriggerCondition
{
	// ints[0] = hex, ints[1] = bridge kind (0 road, 1 rail, 2 any), ints[2] = 1 intact / 0 destroyed

	public TC_BridgeStatus(List<int> ints)
	{
		type = TriggerConditionType.BridgeStatus;
		this.ints = ints;
	}

	public override TriggerCondition Clone()
	{
		TC_BridgeStatus clone = new TC_BridgeStatus(new List<int>(ints));
		clone.objective = objective;
		return clone;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		if (ints[0] == -1)
		{
			return false;
		}
		Hex hex = Map.GetHexById(ints[0]);
		List<int> bridgeTypes = new List<int>();
		if (ints[1] == 0)
		{
			bridgeTypes.Add(0);
			bridgeTypes.Add(2);
		}
		else if (ints[1] == 1)
		{
			bridgeTypes.Add(1);
		}
		else
		{
			bridgeTypes.Add(0);
			bridgeTypes.Add(1);
			bridgeTypes.Add(2);
		}
		bool intact = false;
		foreach (int bridgeType in bridgeTypes)
		{
			if (GameConstructions.GetConstructionTypeStrengthOnHex(GameConstructions.GetConstructionTypeById(bridgeType), hex, gameState) > 0)
			{
				intact = true;
			}
		}
		return intact == (ints[2] == 1);
	}

	public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{
		ints[0] = CropMap.GetHexIdAfterCrops(ints[0], newWidth, newHeight, offsetX, offsetY);
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.HexSelect(posX, posY, this, 0);
		ints[1] = GUI.SelectionGrid(new Rect(posX, posY + 60, 240f, 30f), ints[1], panel.bridgeTypes, 3, GeneralUI.instance.panelButton);
		panel.CheckBox(posX, posY + 120, this, 2, Localisation.GetLocalText("editor_bridge_intact"));
	}
}
