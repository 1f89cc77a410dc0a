/*
 * Maintains the scenario's exit points and, at the start of an alliance's phase, removes that
 * alliance's units standing on an exit point open to their alliance and unit type. Each exit point
 * has a scene object that Remove and RemoveAll destroy, and Remove also clears the hex's link.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class GameExitPoints
{
	/// <summary>
	/// Any point already on this hex is removed first, so the new point replaces it. Categories is
	/// cloned so later edits to the caller's array do not change the point.
	/// </summary>
	public static ExitPoint Add(Hex hex, List<Alliance> alliances, bool allowRedeploy, bool[] categories)
	{
		foreach (ExitPoint current in App.game.scenario.exitPoints)
		{
			if (current.hex.id == hex.id)
			{
				GameExitPoints.Remove(hex);
				break;
			}
		}
		ExitPoint exitPoint = new ExitPoint(hex, alliances, allowRedeploy, (bool[])categories.Clone());
		App.game.scenario.exitPoints.Add(exitPoint);
		return exitPoint;
	}
	public static void Remove(Hex hex)
	{
		if (hex.exitPoint != null)
		{
			UnityEngine.Object.Destroy(hex.exitPoint.gameObject);
			App.game.scenario.exitPoints.Remove(hex.exitPoint);
			hex.exitPoint = null;
		}
	}
	public static void RemoveAll()
	{
		foreach (ExitPoint current in App.game.scenario.exitPoints)
		{
			UnityEngine.Object.Destroy(current.gameObject);
		}
		App.game.scenario.exitPoints.Clear();
	}
	/// <summary>
	/// Drops the alliance from each point and collects points left with none, removing them after
	/// the scan so the list is not changed mid-enumeration.
	/// </summary>
	public static void OnAllianceRemoved(Alliance alliance)
	{
		List<ExitPoint> list = new List<ExitPoint>();
		foreach (ExitPoint current in App.game.scenario.exitPoints)
		{
			foreach (Alliance current2 in current.alliances)
			{
				if (current2.id == alliance.id)
				{
					current.alliances.Remove(current2);
					break;
				}
			}
			if (current.alliances.Count == 0)
			{
				list.Add(current);
			}
		}
		foreach (ExitPoint current3 in list)
		{
			GameExitPoints.Remove(current3.hex);
		}
	}
	/// <summary>
	/// Holds the scenario's reader lock for the whole scan (-1 waits with no timeout) and releases
	/// it in finally even if an undeploy throws. Matching units are undeployed and marked Exited
	/// unless the point allows redeploy.
	/// </summary>
	public static void StartPhase(Alliance alliance, GameState gameState)
	{
		App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
		try
		{
			IList<Unit> units = App.game.scenario.State(gameState).units;
			for (int i = 0; i < units.Count; i++)
			{
				Unit unit = units[i];
				if (unit.IsDeployed(gameState) && unit.faction.alliance.id == alliance.id && unit.State(gameState).hex.exitPoint != null)
				{
					ExitPoint exitPoint = unit.State(gameState).hex.exitPoint;
					for (int j = 0; j < exitPoint.alliances.Count; j++)
					{
						if (exitPoint.alliances[j].id == unit.faction.alliance.id && exitPoint.IsValidForUnitType(unit.State(gameState).unitType))
						{
							unit.Undeploy(gameState);
							if (!exitPoint.allowRedeploy)
							{
								unit.SetState(gameState).status = Status.Exited;
							}
						}
					}
				}
			}
		}
		finally
		{
			App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
		}
	}
}
