/*
 * Trigger effect that deals 100 damage to construction types on one hex and can also play
 * explosion and smoke effects. ints[0] is the hex id, ints[1] chooses which construction types are
 * damaged and ints[2] switches the visual effects on (1) or off. OnMapCropped remaps the stored
 * hex id after the map is cropped, so the effect keeps addressing the same hex. EditorUI sets all
 * three values through the hex picker, a selection grid and a checkbox.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_DestroyBridge : TriggerEffect
{
	public TE_DestroyBridge(int id, List<int> ints)
	{
		this.id = id;
		type = TriggerEffectType.DestroyBridge;
		this.ints = ints;
	}

	public override TriggerEffect Clone()
	{
		return new TE_DestroyBridge(GetNextId(), new List<int>(ints));
	}

	public override void Execute(Trigger parent)
	{
		GameState state = App.game.actualGameState;
		if (ints[0] != -1)
		{
			Hex hexById = Map.GetHexById(ints[0]);
			// ints[1] = 0 damages types 0 and 2, ints[1] = 1 damages type 1, and any other value
			// damages all three; panel.bridgeTypes supplies the labels for these choices.
			if (ints[1] == 0)
			{
				hexById.DamageConstruction(GameConstructions.GetConstructionTypeById(0), 100, state);
				hexById.DamageConstruction(GameConstructions.GetConstructionTypeById(2), 100, state);
			}
			else if (ints[1] == 1)
			{
				hexById.DamageConstruction(GameConstructions.GetConstructionTypeById(1), 100, state);
			}
			else
			{
				hexById.DamageConstruction(GameConstructions.GetConstructionTypeById(0), 100, state);
				hexById.DamageConstruction(GameConstructions.GetConstructionTypeById(1), 100, state);
				hexById.DamageConstruction(GameConstructions.GetConstructionTypeById(2), 100, state);
			}
			if (ints[2] == 1)
			{
				// The explosion plays at the hex position. Smoke is attached to a road bridge
				// object if there is one, otherwise to a pontoon bridge, and separately to a rail
				// bridge, so up to two smoke effects can start. A construction without a game
				// object gets no smoke.
				App.map.effectManager.PlayEffect("BuildingExplosion", hexById.position, new List<int>());
				Construction constructionOnHex = GameConstructions.GetConstructionOnHex(hexById, "roadbridge", state);
				if (constructionOnHex != null && constructionOnHex.gameObject != null)
				{
					App.map.effectManager.PlayEffect("BlackSmoke", constructionOnHex.gameObject.transform, new List<int>());
				}
				else
				{
					constructionOnHex = GameConstructions.GetConstructionOnHex(hexById, "pontoonbridge", state);
					if (constructionOnHex != null && constructionOnHex.gameObject != null)
					{
						App.map.effectManager.PlayEffect("BlackSmoke", constructionOnHex.gameObject.transform, new List<int>());
					}
				}
				constructionOnHex = GameConstructions.GetConstructionOnHex(hexById, "railbridge", state);
				if (constructionOnHex != null && constructionOnHex.gameObject != null)
				{
					App.map.effectManager.PlayEffect("BlackSmoke", constructionOnHex.gameObject.transform, new List<int>());
				}
			}
		}
	}

	public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{
		ints[0] = CropMap.GetHexIdAfterCrops(ints[0], newWidth, newHeight, offsetX, offsetY);
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.HexSelect(posX, posY, this, 0);
		ints[1] = GUI.SelectionGrid(new Rect(posX, posY + 60, 240f, 30f), ints[1], panel.bridgeTypes, 3, GeneralUI.instance.panelButton);
		// The checkbox works on a bool copy, and ints[2] changes only when the box differs from
		// the stored 0 or 1. Any other stored value is left unchanged.
		bool flag = false;
		if (ints[2] == 1)
		{
			flag = true;
		}
		flag = GUI.Toggle(new Rect(posX, posY + 120, 240f, 30f), flag, Localisation.GetLocalText("bridge_explosion"), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
		if (flag && ints[2] == 0)
		{
			ints[2] = 1;
		}
		else if (!flag && ints[2] == 1)
		{
			ints[2] = 0;
		}
	}
}
