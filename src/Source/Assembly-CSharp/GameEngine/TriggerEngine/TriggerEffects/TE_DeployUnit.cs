/*
 * Trigger effect that moves a unit from reserve or exit onto the map. ints[0] is the unit id,
 * ints[1] the target hex id and ints[2] the facing. If the target hex already holds a unit in the
 * same field as the deploying unit's type, the first neighbour that is free in that field and has
 * the same unfrozen-water status is used instead. Without a usable hex, or if the unit is dead or
 * already deployed, nothing happens.
 */
using System.Collections.Generic;
using ActionsNamespace;
using UnityEngine;

public class TE_DeployUnit : TriggerEffect
{
	public TE_DeployUnit(int id, List<int> ints)
	{
		this.id = id;
		type = TriggerEffectType.DeployUnit;
		this.ints = ints;
		ignoreAITurn = true;
	}

	public override TriggerEffect Clone()
	{
		return new TE_DeployUnit(GetNextId(), new List<int>(ints));
	}

	public override void Execute(Trigger parent)
	{
		GameState state = App.game.actualGameState;
		// -1 marks an unset unit or hex, and in that case the effect does nothing.
		if (ints[0] != -1 && ints[1] != -1)
		{
			Unit unitById = App.game.scenario.GetUnitById(ints[0], state);
			int deployFacing = ints[2];
			if (unitById != null)
			{
				Hex hexById = Map.GetHexById(ints[1]);
				if (hexById != null)
				{
					if (!Map.IsHexInBoundaries(hexById))
					{
						return;
					}
					// Occupancy is checked only in the slot for the unit type's field, so a unit
					// in another field does not block the hex.
					if (hexById.State(state).units[(int)unitById.State(state).unitType.field] != null)
					{
						Hex[] neighboursArray = hexById.GetNeighboursArray();
						bool isWater = hexById.GetTerrainType().IsUnfrozenWater(state);
						// The hex is cleared here so that, when no neighbour qualifies, the null
						// check below stops the deployment. Null neighbours are skipped, and a hex
						// is never swapped between water and land.
						hexById = null;
						for (int i = 0; i < neighboursArray.Length; i++)
						{
							if (neighboursArray[i] != null && neighboursArray[i].State(state).units[(int)unitById.State(state).unitType.field] == null && neighboursArray[i].GetTerrainType().IsUnfrozenWater(state) == isWater)
							{
								hexById = neighboursArray[i];
								break;
							}
						}
					}
				}
				if (hexById == null)
				{
					return;
				}
				if (unitById.IsDead(state))
				{
					return;
				}
				if (unitById.IsReserve(state) || unitById.IsExited(state))
				{
					// The carrier is read before Deploy, so the UI call receives the carrier the
					// unit had before it was placed.
					Unit unit = null;
					if (unitById.State(state).carriedBy != null)
					{
						unit = unitById.State(state).carriedBy;
					}
					unitById.Deploy(hexById, (byte)deployFacing, state);
					// The UI is told about the deployment only once the scenario controller
					// reports ready.
					if (App.scenarioController.ready)
					{
						GeneralUI.gameUI.OnUnitDeploy(unitById, unit, hexById, null, false);
					}
				}
			}
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.UnitSelect(posX, posY, this, 0);
		panel.HexSelect(posX, posY + 60, this, 1);
		GUI.Label(new Rect(posX, posY + 120, 120f, 30f), Localisation.GetLocalText("facing"), GeneralUI.editorUI.settingsPanel.textStyle);
		ints[2] = GUI.SelectionGrid(new Rect(posX, posY + 150, 240f, 30f), ints[2], panel.facings, 2, GeneralUI.instance.panelButton);
	}
}
