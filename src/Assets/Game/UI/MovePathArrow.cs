using UnityEngine;
using System.Collections.Generic;

public class MovePathArrow
{
	private Dictionary<GameMovement.MovementTypes, List<GameObject>> arrows = new Dictionary<GameMovement.MovementTypes, List<GameObject>>();

	public void DrawLongDistance(Unit unit, Hex destination, GameMovement.MovementTypes type)
	{
		Clear(type);
		int lastHexInMpRange;
		List<Hex> path = Pathfinding.GetLongDistancePath(unit, unit.state, unit.state.hex, destination, App.game.actualGameState, out lastHexInMpRange);
		if (path == null)
		{
			return;
		}
		List<GameObject> list = new List<GameObject>();
		for (int i = 1; i < path.Count; i++)
		{
			Color color = i <= lastHexInMpRange ? GeneralUI.green : GeneralUI.orange;
			list.Add(GeneralUI.gameUI.arrowPointers.Draw(path[i - 1], path[i], color));
		}
		arrows[type] = list;
	}

	public void Clear(GameMovement.MovementTypes type)
	{
		if (arrows.ContainsKey(type))
		{
			foreach (GameObject arrow in arrows[type])
			{
				Object.Destroy(arrow);
			}
			arrows.Remove(type);
		}
	}
}
