/*
 * Works out which hexes a land unit can board sea transport from, which land hexes a naval
 * transport can unload onto, and which transport type a unit becomes. The embark and disembark
 * searches scan neighbouring hexes in the given GameState, and the IsValid checks rebuild those
 * lists and look for a matching hex id. Every step between two hexes first passes through the
 * escarpment check at the bottom, so a cliff edge on either side blocks that step.
 */
using System.Collections.Generic;
using UnityEngine;
public class GameEmbark
{
	private const bool requiresCommandPoints = false;
	public static List<Hex> GetUnitEmbarks(Unit unit, GameState gameState)
	{
		return GameEmbark.GetUnitEmbarks(unit, gameState, unit.State(gameState).hex);
	}
	/// <summary>
	/// Works in two passes. The first pass collects launch hexes next to currentPosition: a port
	/// (when the unit stands on embarkable ground held by an allied faction) or a hex holding an
	/// allied naval-evacuation unit. An empty port is also added to the result directly. The second
	/// pass adds every empty, unfrozen water hex next to a launch hex that no escarpment blocks.
	/// Nothing removes repeats, so a water hex next to two launch hexes appears twice. A unit
	/// outside the land category gets an empty list.
	/// </summary>
	public static List<Hex> GetUnitEmbarks(Unit unit, GameState gameState, Hex currentPosition)
	{
		List<Hex> list = new List<Hex>();
		if (unit.State(gameState).unitType.category.IsCategory(App.categories.land))
		{
			List<Hex> list2 = new List<Hex>();
			Hex[] neighboursArray = currentPosition.GetNeighboursArray();
			for (int i = 0; i < neighboursArray.Length; i++)
			{
				if (neighboursArray[i] != null)
				{
					bool flag = GameEmbark.CheckForEscarpemntTowardsNeighbourHex(currentPosition, neighboursArray[i]);
					if (!flag)
					{
						if (neighboursArray[i].GetTerrainTypeStats(gameState).port && currentPosition.GetTerrainTypeStats(gameState).embarkable && currentPosition.State(gameState).faction.alliance.IsAlliedToAlliance(unit.faction.alliance))
						{
							// An occupied port is still kept as a launch point if its occupant is
							// allied or hidden from the unit's alliance, but it is not itself a
							// target.
							if (neighboursArray[i].State(gameState).units[0] == null)
							{
								list.Add(neighboursArray[i]);
								list2.Add(neighboursArray[i]);
							}
							else if (neighboursArray[i].State(gameState).units[0].IsAlliedToAlliance(unit.faction.alliance) || !GameLOS.IsUnitVisible(neighboursArray[i].State(gameState).units[0], unit.faction.alliance, gameState))
							{
								list2.Add(neighboursArray[i]);
							}
						}
						else if (neighboursArray[i].State(gameState).units[0] != null && neighboursArray[i].State(gameState).units[0].faction.alliance.IsAlliedToAlliance(unit.faction.alliance) && neighboursArray[i].State(gameState).units[0].State(gameState).unitType.uClass.navalEvacuation)
						{
							list2.Add(neighboursArray[i]);
						}
					}
				}
			}
			for (int j = 0; j < list2.Count; j++)
			{
				Hex[] neighboursArray2 = list2[j].GetNeighboursArray();
				for (int k = 0; k < neighboursArray2.Length; k++)
				{
					bool flag2 = neighboursArray2[k] == null || GameEmbark.CheckForEscarpemntTowardsNeighbourHex(list2[j], neighboursArray2[k]);
					if (!flag2 && neighboursArray2[k] != null && neighboursArray2[k].GetTerrainType().IsUnfrozenWater(gameState) && neighboursArray2[k].State(gameState).units[0] == null)
					{
						list.Add(neighboursArray2[k]);
					}
				}
			}
		}
		return list;
	}
	/// <summary>
	/// Returns the first target found, or null. This search does no escarpment, hex-ownership or
	/// visibility checks. An occupied port, whoever holds it, is searched for empty water around
	/// it.
	/// </summary>
	public static Hex GetOneUnitEmbark(Unit unit, GameState gameState, Hex uhex)
	{
		if (unit.State(gameState).unitType.category.IsCategory(App.categories.land))
		{
			Hex[] neighboursArray = uhex.GetNeighboursArray();
			for (int i = 0; i < neighboursArray.Length; i++)
			{
				if (neighboursArray[i] != null)
				{
					if (uhex.GetTerrainTypeStats(gameState).embarkable && neighboursArray[i].GetTerrainTypeStats(gameState).port)
					{
						if (neighboursArray[i].State(gameState).units[0] == null)
						{
							return neighboursArray[i];
						}
						Hex[] neighboursArray2 = neighboursArray[i].GetNeighboursArray();
						for (int j = 0; j < neighboursArray2.Length; j++)
						{
							if (neighboursArray2[j] != null && neighboursArray2[j].GetTerrainType().IsUnfrozenWater(gameState) && neighboursArray2[j].State(gameState).units[0] == null)
							{
								return neighboursArray2[j];
							}
						}
					}
					else if (neighboursArray[i].State(gameState).units[0] != null && neighboursArray[i].State(gameState).units[0].faction.alliance.IsAlliedToAlliance(unit.faction.alliance) && neighboursArray[i].State(gameState).units[0].State(gameState).unitType.uClass.navalEvacuation)
					{
						Hex[] neighboursArray3 = neighboursArray[i].GetNeighboursArray();
						for (int k = 0; k < neighboursArray3.Length; k++)
						{
							if (neighboursArray3[k] != null && neighboursArray3[k].GetTerrainType().IsUnfrozenWater(gameState) && neighboursArray3[k].State(gameState).units[0] == null)
							{
								return neighboursArray3[k];
							}
						}
					}
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Undeployed units never embark. Otherwise the full list is rebuilt and matched by hex id, not
	/// by reference.
	/// </summary>
	public static bool IsValidEmbark(Unit unit, Hex hex, GameState gameState)
	{
		if (!unit.IsDeployed(gameState))
		{
			return false;
		}
		List<Hex> unitEmbarks = GameEmbark.GetUnitEmbarks(unit, gameState);
		for (int i = 0; i < unitEmbarks.Count; i++)
		{
			if (unitEmbarks[i].id == hex.id)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns null, not an empty list, for a unit with zero steps, so callers must check for null
	/// as IsValidDisembark does. Only naval transports whose original type has category id 0 get
	/// targets. A target is any non-water hex, not owned by a neutral alliance, with no escarpment
	/// in the way, whose slot for the unit type's field is empty or holds a unit hidden from this
	/// alliance.
	/// </summary>
	public static List<Hex> GetUnitDisembarks(Unit unit, GameState gameState)
	{
		if (unit.State(gameState).steps == 0)
		{
			return null;
		}
		List<Hex> list = new List<Hex>();
		if (unit.State(gameState).unitType.transportNaval && unit.State(gameState).originalType.category.id == 0)
		{
			Hex[] neighboursArray = unit.State(gameState).hex.GetNeighboursArray();
			for (int i = 0; i < neighboursArray.Length; i++)
			{
				if (neighboursArray[i] != null && !neighboursArray[i].GetTerrainType().IsUnfrozenWater(gameState) && !neighboursArray[i].State(gameState).faction.alliance.neutral)
				{
					Unit unit2 = neighboursArray[i].State(gameState).units[unit.State(gameState).unitType.field];
					bool flag = GameEmbark.CheckForEscarpemntTowardsNeighbourHex(unit.State(gameState).hex, neighboursArray[i]);
					if (!flag)
					{
						if (unit2 == null || !GameLOS.IsUnitVisible(unit2, unit.faction.alliance, gameState))
						{
							list.Add(neighboursArray[i]);
						}
					}
				}
			}
		}
		return list;
	}
	public static bool IsValidDisembark(Unit unit, Hex hex, GameState gameState)
	{
		if (!unit.IsDeployed(gameState))
		{
			return false;
		}
		List<Hex> unitDisembarks = GameEmbark.GetUnitDisembarks(unit, gameState);
		if (unitDisembarks == null)
		{
			return false;
		}
		for (int i = 0; i < unitDisembarks.Count; i++)
		{
			if (unitDisembarks[i].id == hex.id)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Picks a landing craft by original unit class when the faction has the matching
	/// specialisation: class id 0 gives "lcvp", class id 2 gives "lct", and anything else gives the
	/// default naval transport.
	/// </summary>
	public static UnitType GetUnitTransportType(Unit unit, GameState gameState)
	{
		if (unit.State(gameState).originalType.uClass.id == 0 && GameSpecialisations.HasFactionSpecialisationEffect(unit.faction, GameSpecialisations.effects.landing_craft_infantry))
		{
			return App.GetUnitTypeByName("lcvp");
		}
		if (unit.State(gameState).originalType.uClass.id == 2 && GameSpecialisations.HasFactionSpecialisationEffect(unit.faction, GameSpecialisations.effects.landing_craft_tank))
		{
			return App.GetUnitTypeByName("lct");
		}
		return App.defaultTransportNaval;
	}
	public static bool IsLandOrTransport(Unit unit, GameState gameState)
	{
		return unit.State(gameState).unitType.category.id == 0 || unit.State(gameState).unitType.transportNaval;
	}
	public static bool IsNavalNonTransport(Unit unit, GameState gameState)
	{
		return unit.State(gameState).unitType.category.id == 1 && !unit.State(gameState).unitType.transportNaval;
	}
	public static bool IsNavalTransport(Unit unit, GameState gameState)
	{
		return unit.State(gameState).unitType.transportNaval;
	}
	/// <summary>
	/// Both naval and air transports report category id 0, so a carried unit is handled under that
	/// category instead of its transport's.
	/// </summary>
	public static UnitCategory GetCategoryTransportSafe(Unit unit, GameState gameState)
	{
		if (unit.State(gameState).unitType.transportNaval)
		{
			return App.GetUnitCategoryById(0);
		}
		if (unit.State(gameState).unitType.transportAir)
		{
			return App.GetUnitCategoryById(0);
		}
		return unit.State(gameState).unitType.category;
	}
	private static bool CheckForEscarpemntTowardsNeighbourHex(Hex currentHex, Hex neighbourHex)
	{
		if (neighbourHex.escarpments != null)
		{
			for (int i = 0; i < neighbourHex.escarpments.Length; i++)
			{
				// With side indices 0 to 5, a difference of 3 picks the side facing back toward
				// currentHex; for example, direction 1 matches the neighbour's side 4.
				if (neighbourHex.escarpments[i] && Mathf.Abs(i - currentHex.GetHexDirection(neighbourHex)) == 3)
				{
					return true;
				}
			}
		}
		if (currentHex.escarpments != null && currentHex.escarpments[currentHex.GetHexDirection(neighbourHex)])
		{
			return true;
		}
		return false;
	}
}
