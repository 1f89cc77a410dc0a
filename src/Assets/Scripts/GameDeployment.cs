/*
 * Maintains the scenario's deploy-point list and answers where and whether a unit may be placed on
 * the map. Deploy points are added, updated or removed by hex, and pruned when an alliance is
 * removed. Hex queries start from the valid deploy points. They then add hexes around owned
 * capture points by movement class (land, naval, air), plus carrier and hangar hexes for air
 * units, and use a dictionary to drop duplicates. Supply checks compare a three-component
 * requirement with the faction's command pool; for a unit already deployed, the requirement is the
 * difference from what it already uses.
 */
using System;
using System.Collections.Generic;
public class GameDeployment
{
	/// <summary>
	/// Updates the point already on this hex (matched by hex id) or creates and registers a new
	/// one. Alliances are always replaced, factions only when no alliance is given, and categories
	/// only when non-null. Cores must hold at least one entry; only its first entry is appended to
	/// whatever cores the point already has.
	/// </summary>
	public static void AddDeployPoint(Hex hex, List<Alliance> alliances, List<Faction> factions, List<int> cores, List<UnitCategory> categories, int availableUntil, int availableFrom)
	{
		DeployPoint deployPoint = null;
		foreach (DeployPoint current in App.game.scenario.deployPoints)
		{
			if (current.hex.id == hex.id)
			{
				deployPoint = current;
				break;
			}
		}
		if (deployPoint == null)
		{
			deployPoint = new DeployPoint();
			App.game.scenario.deployPoints.Add(deployPoint);
		}
		deployPoint.hex = hex;
		// Keeps the hex's back-reference in step with the point, whether the point is new or
		// reused.
		hex.deployPoint = deployPoint;
		deployPoint.alliances = alliances;
		if (alliances.Count == 0)
		{
			deployPoint.factions = factions;
		}
		deployPoint.cores.Add(cores[0]);
		if (categories != null)
		{
			deployPoint.categories = categories;
		}
		deployPoint.availableUntil = availableUntil;
		deployPoint.availableFrom = availableFrom;
	}
	/// <summary>
	/// Removes the point whose hex id matches and clears the given hex's back-reference; a hex with
	/// no point is left unchanged.
	/// </summary>
	public static void RemoveDeployPoint(Hex hex)
	{
		DeployPoint deployPoint = null;
		foreach (DeployPoint current in App.game.scenario.deployPoints)
		{
			if (current.hex.id == hex.id)
			{
				hex.deployPoint = null;
				deployPoint = current;
				break;
			}
		}
		if (deployPoint != null)
		{
			App.game.scenario.deployPoints.Remove(deployPoint);
		}
	}
	public static void OnAllianceRemoved(Alliance alliance)
	{
		List<DeployPoint> list = new List<DeployPoint>();
		foreach (DeployPoint current in App.game.scenario.deployPoints)
		{
			foreach (Alliance current2 in current.alliances)
			{
				if (current2.id == alliance.id)
				{
					// Removing from the list being enumerated invalidates its enumerator, so the
					// loop must stop right after this single removal.
					current.alliances.Remove(current2);
					break;
				}
			}
			// A point with no alliances and no factions left is queued rather than removed here,
			// because changing deployPoints inside this foreach would throw.
			if (current.alliances.Count == 0 && (current.factions == null || current.factions.Count == 0))
			{
				list.Add(current);
			}
		}
		foreach (DeployPoint current3 in list)
		{
			GameDeployment.RemoveDeployPoint(current3.hex);
		}
	}
	public static List<DeployPoint> GetValidDeployPoints(Unit unit, bool validForThisTurn, GameState gameState)
	{
		return GameDeployment.GetValidDeployPoints(unit, unit.faction.alliance, validForThisTurn, gameState);
	}
	public static List<DeployPoint> GetValidDeployPoints(Alliance alliance, bool validForThisTurn, GameState gameState)
	{
		return GameDeployment.GetValidDeployPoints(null, alliance, validForThisTurn, gameState);
	}
	/// <summary>
	/// A unit that is being carried gets an empty list; carried units are handled through the
	/// carrier hexes in GetValidDeploymentHexes. When validForThisTurn is false, the turn check is
	/// skipped. With a unit, each point is tested against that unit, otherwise against the
	/// alliance.
	/// </summary>
	public static List<DeployPoint> GetValidDeployPoints(Unit unit, Alliance alliance, bool validForThisTurn, GameState gameState)
	{
		List<DeployPoint> list = new List<DeployPoint>();
		if (unit == null || unit.State(gameState).carriedBy == null)
		{
			foreach (DeployPoint current in App.game.scenario.deployPoints)
			{
				if (!validForThisTurn || current.IsValidForTurn(App.game.scenario.State(gameState).turn, gameState))
				{
					if ((unit != null && current.IsValidForUnit(unit, gameState)) || (unit == null && current.IsValidForAlliance(alliance, gameState)))
					{
						list.Add(current);
					}
				}
			}
		}
		return list;
	}
	public static List<Hex> GetValidDeploymentHexes(Unit unit, bool validForThisTurn, GameState gameState)
	{
		return GameDeployment.GetValidDeploymentHexes(unit, unit.faction.alliance, validForThisTurn, gameState);
	}
	public static List<Hex> GetValidDeploymentHexes(Alliance alliance, bool validForThisTurn, GameState gameState)
	{
		return GameDeployment.GetValidDeploymentHexes(null, alliance, validForThisTurn, gameState);
	}
	/// <summary>
	/// Uses the dictionary as a set, seeded with the deploy-point hexes, and extends it from
	/// capture points whose captureTime is 0. Those points must belong to the alliance, or to an
	/// ally when the scenario has sharedFlags. With no unit, every branch runs and the unit checks
	/// are skipped. With a unit, a hex also needs its slot at the unit type's field to be empty or
	/// to hold a unit the alliance cannot see.
	/// </summary>
	public static List<Hex> GetValidDeploymentHexes(Unit unit, Alliance alliance, bool validForThisTurn, GameState gameState)
	{
		List<DeployPoint> validDeployPoints = GameDeployment.GetValidDeployPoints(unit, alliance, validForThisTurn, gameState);
		Dictionary<Hex, bool> dictionary = new Dictionary<Hex, bool>(validDeployPoints.Count);
		for (int i = 0; i < validDeployPoints.Count; i++)
		{
			dictionary.Add(validDeployPoints[i].hex, true);
		}
		UnitType unitType = null;
		if (unit != null)
		{
			unitType = unit.State(gameState).unitType;
		}
		// Land and transport: the capture hex and its neighbours qualify if allied-owned. With a
		// unit, the hex must also be enterable and have at least one enterable neighbour of its
		// own.
		if (unit == null || GameEmbark.IsLandOrTransport(unit, gameState))
		{
			for (int j = 0; j < App.game.scenario.capturePoints.Count; j++)
			{
				CapturePoint capturePoint = App.game.scenario.capturePoints[j];
				if (capturePoint.hex.GetTerrainTypeStats(gameState).deployPoint && capturePoint.hex.State(gameState).captureTime == 0 && (capturePoint.hex.State(gameState).faction.alliance.id == alliance.id || (App.game.scenario.sharedFlags && capturePoint.hex.State(gameState).faction.alliance.IsAlliedToAlliance(alliance))))
				{
					List<Hex> neighbours = capturePoint.hex.GetNeighbours();
					neighbours.Add(capturePoint.hex);
					foreach (Hex current in neighbours)
					{
						if (unitType == null)
						{
							if (current.State(gameState).faction.alliance.IsAlliedToAlliance(alliance) && !dictionary.ContainsKey(current))
							{
								dictionary.Add(current, true);
							}
						}
						else if (current.State(gameState).faction.alliance.IsAlliedToAlliance(alliance) && (current.State(gameState).units[unitType.field] == null || !GameLOS.IsUnitVisible(current.State(gameState).units[unitType.field], alliance, gameState)) && unitType.CanEnterHex(current, gameState) && !dictionary.ContainsKey(current))
						{
							Hex[] neighboursArray = current.GetNeighboursArray();
							Hex[] array = neighboursArray;
							for (int k = 0; k < array.Length; k++)
							{
								Hex hex = array[k];
								if (unitType.CanEnterHex(hex, gameState))
								{
									dictionary.Add(current, true);
									break;
								}
							}
						}
					}
				}
			}
		}
		// Naval: each port next to an embarkable capture point. A port's neighbours are added when
		// enterable and free of a visible unit.
		if (unit == null || GameEmbark.IsNavalNonTransport(unit, gameState))
		{
			for (int l = 0; l < App.game.scenario.capturePoints.Count; l++)
			{
				CapturePoint capturePoint2 = App.game.scenario.capturePoints[l];
				if (capturePoint2.hex.GetTerrainTypeStats(gameState).embarkable && capturePoint2.hex.State(gameState).captureTime == 0 && (capturePoint2.hex.State(gameState).faction.alliance.id == alliance.id || (App.game.scenario.sharedFlags && capturePoint2.hex.State(gameState).faction.alliance.IsAlliedToAlliance(alliance))))
				{
					List<Hex> neighbours2 = capturePoint2.hex.GetNeighbours();
					foreach (Hex current2 in neighbours2)
					{
						if (current2.GetTerrainTypeStats(gameState).port)
						{
							// Set for any enterable neighbour, before the occupancy test, so the
							// port itself is added even when all its enterable neighbours are
							// occupied.
							bool flag = false;
							Hex[] neighboursArray2 = current2.GetNeighboursArray();
							Hex[] array2 = neighboursArray2;
							for (int m = 0; m < array2.Length; m++)
							{
								Hex hex2 = array2[m];
								if (unitType == null)
								{
									flag = true;
									if (!dictionary.ContainsKey(hex2))
									{
										dictionary.Add(hex2, true);
									}
								}
								else if (unitType.CanEnterHex(hex2, gameState))
								{
									flag = true;
									if ((hex2.State(gameState).units[unitType.field] == null || !GameLOS.IsUnitVisible(hex2.State(gameState).units[unitType.field], alliance, gameState)) && !dictionary.ContainsKey(hex2))
									{
										dictionary.Add(hex2, true);
									}
								}
							}
							if (flag && !dictionary.ContainsKey(current2))
							{
								dictionary.Add(current2, true);
							}
						}
					}
				}
			}
		}
		// Air units only (category id 2); the null test comes first, so unitType is never read
		// when no unit is given.
		if (unit == null || unitType.category.id == 2)
		{
			// A carried air unit may only appear on or next to its carrier's hex. Otherwise, hexes
			// on and around owned airfield capture points qualify.
			if (unit != null && unit.State(gameState).carriedBy != null)
			{
				List<Hex> validCarrierDeploymentHexes = GameDeployment.GetValidCarrierDeploymentHexes(unit, gameState);
				for (int n = 0; n < validCarrierDeploymentHexes.Count; n++)
				{
					dictionary.Add(validCarrierDeploymentHexes[n], true);
				}
			}
			else
			{
				for (int num = 0; num < App.game.scenario.capturePoints.Count; num++)
				{
					CapturePoint capturePoint3 = App.game.scenario.capturePoints[num];
					if (capturePoint3.hex.GetTerrainTypeStats(gameState).airfield && capturePoint3.hex.State(gameState).captureTime == 0 && (capturePoint3.hex.State(gameState).faction.alliance.id == alliance.id || (App.game.scenario.sharedFlags && capturePoint3.hex.State(gameState).faction.alliance.IsAlliedToAlliance(alliance))))
					{
						List<Hex> neighbours3 = capturePoint3.hex.GetNeighbours();
						neighbours3.Add(capturePoint3.hex);
						for (int num2 = 0; num2 < neighbours3.Count; num2++)
						{
							if (unitType == null)
							{
								if (!dictionary.ContainsKey(neighbours3[num2]))
								{
									dictionary.Add(neighbours3[num2], true);
								}
							}
							else if (!dictionary.ContainsKey(neighbours3[num2]) && (neighbours3[num2].State(gameState).units[unitType.field] == null || !GameLOS.IsUnitVisible(neighbours3[num2].State(gameState).units[unitType.field], alliance, gameState)))
							{
								dictionary.Add(neighbours3[num2], true);
							}
						}
					}
				}
				// During the deploy phase, the hexes of deployed friendly units that have a
				// hangar, or whose type this unit can be stored in, are added. Their neighbours
				// are added too when free of a visible unit.
				if (unit != null && App.game.scenario.State(gameState).deployPhase && (unit.State(gameState).unitType.carrierClasses != null || unit.State(gameState).unitType.category.id == 2))
				{
					for (int num3 = 0; num3 < alliance.factions.Count; num3++)
					{
						for (int num4 = 0; num4 < alliance.factions[num3].State(gameState).units.Count; num4++)
						{
							Unit unit2 = alliance.factions[num3].State(gameState).units[num4];
							if (unit2.IsDeployed(gameState) && (unit2.State(gameState).unitType.hangar || unit.State(gameState).unitType.CanStoreInType(unit2.State(gameState).unitType)))
							{
								if (!dictionary.ContainsKey(unit2.State(gameState).hex))
								{
									dictionary.Add(unit2.State(gameState).hex, true);
								}
								Hex[] neighboursArray3 = unit2.State(gameState).hex.GetNeighboursArray();
								for (int num5 = 0; num5 < neighboursArray3.Length; num5++)
								{
									if (!dictionary.ContainsKey(neighboursArray3[num5]) && (neighboursArray3[num5].State(gameState).units[unitType.field] == null || !GameLOS.IsUnitVisible(neighboursArray3[num5].State(gameState).units[unitType.field], alliance, gameState)))
									{
										dictionary.Add(neighboursArray3[num5], true);
									}
								}
							}
						}
					}
				}
			}
		}
		List<Hex> list = new List<Hex>();
		foreach (Hex current3 in dictionary.Keys)
		{
			list.Add(current3);
		}
		return list;
	}
	/// <summary>
	/// Returns the carrier's own hex when its slot 1 is empty, else the first neighbour in
	/// GetNeighboursArray order whose slot 1 is empty, else null.
	/// </summary>
	public static Hex GetSingleValidCarrierDeploymentHex(Unit unit, GameState gameState)
	{
		Hex hex = unit.State(gameState).carriedBy.State(gameState).hex;
		if (hex.State(gameState).units[1] == null)
		{
			return hex;
		}
		Hex[] neighboursArray = hex.GetNeighboursArray();
		for (int i = 0; i < neighboursArray.Length; i++)
		{
			if (neighboursArray[i].State(gameState).units[1] == null)
			{
				return neighboursArray[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Same test as GetSingleValidCarrierDeploymentHex, but returns every match with the carrier
	/// hex first; the list is empty when all are taken.
	/// </summary>
	public static List<Hex> GetValidCarrierDeploymentHexes(Unit unit, GameState gameState)
	{
		List<Hex> list = new List<Hex>();
		Hex hex = unit.State(gameState).carriedBy.State(gameState).hex;
		if (hex.State(gameState).units[1] == null)
		{
			list.Add(hex);
		}
		Hex[] neighboursArray = hex.GetNeighboursArray();
		for (int i = 0; i < neighboursArray.Length; i++)
		{
			if (neighboursArray[i].State(gameState).units[1] == null)
			{
				list.Add(neighboursArray[i]);
			}
		}
		return list;
	}
	/// <summary>
	/// Dead, exited, zero-step and container units cannot deploy, nor can predeployed units during
	/// the deploy phase. A carried unit needs its carrier to have AP left. If that carrier is on
	/// the map, the unit may deploy with no supply check; otherwise the command-point check
	/// decides, including the unit's organic transport.
	/// </summary>
	public static bool CanDeployUnit(Unit unit, GameState gameState)
	{
		if (unit.IsDead(gameState) || unit.IsExited(gameState) || unit.State(gameState).steps == 0 || unit.State(gameState).unitType.container || (unit.predeployed && App.game.scenario.State(gameState).deployPhase))
		{
			return false;
		}
		if (unit.State(gameState).carriedBy != null)
		{
			if (App.game.scenario.State(gameState).deployPhase && unit.predeployed)
			{
				return false;
			}
			if (unit.State(gameState).carriedBy.State(gameState).ap == 0)
			{
				return false;
			}
			if (unit.State(gameState).carriedBy.IsDeployed(gameState))
			{
				return true;
			}
		}
		return GameDeployment.CanDeployUnitCP(unit, unit.faction, unit.State(gameState).unitType, unit.State(gameState).transportOrganic, gameState);
	}
	public static bool CanDeployUnitCP(Faction faction, UnitType unitType, UnitType transport, GameState gameState)
	{
		return GameDeployment.CanDeployUnitCP(null, faction, unitType, transport, gameState);
	}
	public static bool CanDeployUnitCP(Unit unit, Faction faction, UnitType unitType, UnitType transport, GameState gameState)
	{
		return GameDeployment.CanDeployUnitCP(unit, faction, unitType, transport, gameState, GameDeployment.GetSupplyRequirement(unit, faction, unitType, transport, gameState), faction.State(gameState).command);
	}
	/// <summary>
	/// Units whose core is -1 skip the check. Otherwise each positive component must not exceed the
	/// faction's supply, while zero or negative components always pass. Example: a need of {3, 0,
	/// -2} against {2, 5, 0} fails on the first component.
	/// </summary>
	public static bool CanDeployUnitCP(Unit unit, Faction faction, UnitType unitType, UnitType transport, GameState gameState, int[] totalSupply, IList<int> factionSupply)
	{
		if (unit != null && unit.core == -1)
		{
			return true;
		}
		for (int i = 0; i < totalSupply.Length; i++)
		{
			if (totalSupply[i] > 0 && totalSupply[i] > factionSupply[i])
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Unlike CanDeployUnitCP, this deducts every affordable component and keeps going after a
	/// shortfall, so a false result still leaves the affordable parts deducted. Example: a need of
	/// {2, 4, 0} from {5, 3, 1} leaves {3, 3, 1} and returns false.
	/// </summary>
	public static bool CheckAndReduceCP(GameState gameState, int[] totalSupply, IList<int> factionSupply)
	{
		bool result = true;
		for (int i = 0; i < totalSupply.Length; i++)
		{
			if (totalSupply[i] > 0)
			{
				if (totalSupply[i] > factionSupply[i])
				{
					result = false;
				}
				else
				{
					factionSupply[i] -= totalSupply[i];
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Builds a three-component cost: the new type's supply, minus the original type's supply if
	/// the unit is deployed. Then it adds the transport's supply, minus the current organic
	/// transport's supply when that also applies. Example: a deployed unit moving from a type
	/// costing {4, 1, 0} to one costing {6, 1, 0}, with no transport, needs {2, 0, 0}.
	/// </summary>
	public static int[] GetSupplyRequirement(Unit unit, Faction faction, UnitType unitType, UnitType transport, GameState gameState)
	{
		int[] array = new int[3];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] += unitType.stats.supply[i];
			if (unit != null && unit.IsDeployed(gameState))
			{
				array[i] -= unit.State(gameState).originalType.stats.supply[i];
			}
		}
		if (transport != null)
		{
			for (int j = 0; j < array.Length; j++)
			{
				array[j] += transport.stats.supply[j];
				if (unit != null && unit.IsDeployed(gameState) && unit.State(gameState).transportOrganic != null)
				{
					array[j] -= unit.State(gameState).transportOrganic.stats.supply[j];
				}
			}
		}
		return array;
	}
}
