/*
 * Tests whether two selected hexes lie in the same region, or in different ones, in a given game
 * state, and keeps the hex ids valid when the map is cropped. ints[0] and ints[1] are hex ids, and
 * ints[2] requires the same region when it is 1 and different regions otherwise.
 */
using System.Collections.Generic;

public class TC_SupplyConnection : TriggerCondition
{
	public TC_SupplyConnection(List<int> ints)
	{
		type = 21;
		this.ints = ints;
	}

	public override TriggerCondition Clone()
	{
		TC_SupplyConnection tC_SupplyConnection = new TC_SupplyConnection(new List<int>(ints));
		tC_SupplyConnection.objective = objective;
		return tC_SupplyConnection;
	}

	public override bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		// If either hex is unset, the condition passes.
		if (ints[0] != -1 && ints[1] != -1)
		{
			Hex hexById = Map.GetHexById(ints[0]);
			Hex hexById2 = Map.GetHexById(ints[1]);
			// Supply visuals for the first hex's alliance are updated on every evaluation, before
			// the regions are compared.
			GameSupply.UpdateVisuals(hexById.State(gameState).faction.alliance, gameState);
			if (ints[2] == 1)
			{
				if (hexById.State(gameState).region.id != hexById2.State(gameState).region.id)
				{
					return false;
				}
			}
			else if (hexById.State(gameState).region.id == hexById2.State(gameState).region.id)
			{
				return false;
			}
		}
		return true;
	}

	public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{
		// Both stored hex ids are remapped so they still point at the same hexes after the crop.
		ints[0] = CropMap.GetHexIdAfterCrops(ints[0], newWidth, newHeight, offsetX, offsetY);
		ints[1] = CropMap.GetHexIdAfterCrops(ints[1], newWidth, newHeight, offsetX, offsetY);
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.HexSelect(posX, posY, this, 0);
		panel.HexSelect(posX, posY + 30, this, 1);
		panel.CheckBox(posX, posY + 90, this, 2, Localisation.GetLocalText("editor_connected"));
	}
}
