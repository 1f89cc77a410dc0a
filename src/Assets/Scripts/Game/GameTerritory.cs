/*
 * Maintains which faction owns each hex and the list of border hexes kept in the game state.
 * CaptureHexes is the main ownership change; CaptureZoC feeds it hexes next to land units.
 * AutoConcedeGaps rebuilds the border list through UpdateBorderHexes, then flood-fills allied
 * pockets with FillHex and hands fully enclosed ones to the neighbouring faction.
 * ConcedeInhospitable gives away unguarded inhospitable hexes. For non-simulated states, changed
 * hexes go to the map's border lines for redrawing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameTerritory {
    private const bool useOriginalFaction = true;

	/// <summary>
	/// The editor builds border hexes with allied alliances merged into one side; play modes
	/// compare alliance ids, so borders between allies also count. Border lines are then
	/// regenerated from the refreshed list.
	/// </summary>
	public static void Setup() {
	    if (App.mode == App.modes.editor) {
	        UpdateBorderHexes(true, App.game.actualGameState);
	    } else {
	        UpdateBorderHexes(false, App.game.actualGameState);
	    }

        App.map.borderLines.GenerateBorderLines();
	}

    /// <summary>
    /// Hexes are only ever added, so the clear is needed, or hexes that stopped being borders would
    /// stay in the list.
    /// </summary>
    public static void UpdateBorderHexes(bool teams, GameState gameState) {
	    App.game.scenario.SetState(gameState).borderHexes.Clear();
	    for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
	        if (IsBorderHex(App.game.scenario.hexes[i], teams, gameState)) {
	            App.game.scenario.SetState(gameState).borderHexes.Add(App.game.scenario.hexes[i]);
	        }
	    }
	}

	public static void CaptureHexes(Faction faction, List<Hex> hexes, GameState gameState) {
		CaptureHexes(faction, hexes, gameState, false, false);
	}

    /// <param name="changeOriginal">Should the original faction be changed for captured hexes</param>
    public static void CaptureHexes(Faction faction, List<Hex> hexes, GameState gameState, bool changeOriginal) {
        CaptureHexes(faction, hexes, gameState, changeOriginal, false);
    }

	/// <param name="changeOriginal">Should the original faction be changed for captured hexes</param>
	public static void CaptureHexes(Faction faction, List<Hex> hexes, GameState gameState, bool changeOriginal, bool force) {
		List<Hex> occupations = new List<Hex>(hexes.Count);
		for (int i = 0; i < hexes.Count; i++) {
			if (force || !hexes[i].State(gameState).faction.alliance.IsAlliedToAlliance(faction.alliance)) {
				occupations.Add(hexes[i]);

				//map edge hex?
				if (hexes[i].x == 1) {
					// A hex at x == 1 also takes its neighbours through links 4 and 5 when they
					// match its water state. Rows and columns at index 1 and at size-2 are handled
					// the same way below.
					if (IsEdgeHexCapturable(hexes[i], hexes[i].links[4], gameState)) occupations.Add(hexes[i].links[4]);
					if (IsEdgeHexCapturable(hexes[i], hexes[i].links[5], gameState)) occupations.Add(hexes[i].links[5]);
				}

				if (hexes[i].x == App.map.mapHexWidth-2) {
					if (IsEdgeHexCapturable(hexes[i], hexes[i].links[1], gameState)) occupations.Add(hexes[i].links[1]);
					if (IsEdgeHexCapturable(hexes[i], hexes[i].links[2], gameState)) occupations.Add(hexes[i].links[2]);
				}

				if (hexes[i].y == 1) {
					if (IsEdgeHexCapturable(hexes[i], hexes[i].links[3], gameState)) occupations.Add(hexes[i].links[3]);
				}

				if (hexes[i].y == App.map.mapHexHeight-2) {
					if (IsEdgeHexCapturable(hexes[i], hexes[i].links[0], gameState)) occupations.Add(hexes[i].links[0]);
				}
			}
		}

		for (int i = 0; i < occupations.Count; i++) {
		    if (App.mode != App.modes.editor) {
		        // Outside the editor, previousFaction is written only when captureTime is 0, so a
		        // non-zero captureTime keeps the recorded previous owner.
		        if (occupations[i].State(gameState).captureTime == 0) {
		            occupations[i].SetState(gameState).previousFaction = occupations[i].State(gameState).faction;
		        }
		    } else {
		        occupations[i].SetState(gameState).previousFaction = faction;
		    }

		    // Retaking a hex whose original owner belongs to the capturing alliance restores that
		    // owner: a hex first held by faction B and taken by allied faction A goes back to B.
		    // This does not happen in the editor or when changeOriginal is set.
		    if (App.mode != App.modes.editor && occupations[i].originalFaction.alliance.id == faction.alliance.id && !changeOriginal) {
				occupations[i].SetState(gameState).faction = occupations[i].originalFaction;
			} else {
				occupations[i].SetState(gameState).faction = faction;
			}

		    // originalFaction lives on the hex, not in the game state, so only non-simulated
		    // states may change it.
		    if (changeOriginal && !gameState.IsSimulated()) {
		        occupations[i].originalFaction = faction;
		    }

			// Each captured capture point is reset, and in scenario mode capture triggers are
			// checked once per such hex.
			if (occupations[i].capturePoint != null) {
				GameCapturePoints.ResetCapturePoint(occupations[i].capturePoint, gameState);
				if (App.mode == App.modes.scenario) {
					GameTriggers.CheckTriggers(gameState, Trigger.events.capture);
				}
			}
		}

		// Border lines are redrawn only for the real state, once the scenario controller is ready.
		if (!gameState.IsSimulated() && App.scenarioController.ready) {
			App.map.borderLines.CalculateBorderChanges(occupations, true);
		}
	}

	public static bool IsEdgeHexCapturable(Hex fromHex, Hex hex, GameState gameState) {
	    // A null link returns false. Otherwise the neighbour must match the source hex in being
	    // unfrozen water or not, so land spreads only to land and water only to water.
	    if (hex != null && (hex.GetTerrainType().IsUnfrozenWater(gameState) == fromHex.GetTerrainType().IsUnfrozenWater(gameState))) {
			return true;
		}
		return false;
	}

	public static bool IsBorderHex(Hex hex, bool teams, GameState gameState) {
		// Unfrozen water is never a border hex, and water neighbours never make a hex one.
		if (hex.GetTerrainType().IsUnfrozenWater(gameState)) return false;

		IList<Hex> hexNeighbours = hex.GetNeighboursArray();
	    if (teams) {
            for (int i = 0; i < hexNeighbours.Count; i++) {
                if (!hexNeighbours[i].State(gameState).faction.alliance.IsAlliedToAlliance(hex.State(gameState).faction.alliance) && !hexNeighbours[i].GetTerrainType().IsUnfrozenWater(gameState)) {
                    //if one of the neighbours are not allied and it's not unfrozen water, the hex is an internal border hex.
                    return true;
                }
            }
        } else {
            for (int i = 0; i < hexNeighbours.Count; i++) {
                if (hexNeighbours[i].State(gameState).faction.alliance.id != hex.State(gameState).faction.alliance.id && !hexNeighbours[i].GetTerrainType().IsUnfrozenWater(gameState)) {
                    //if one of the neighbours are a different alliance and it's not unfrozen water, the hex is an internal border hex.
                    return true;
                }
            }
        }

		return false;
	}

    /// <summary>
    /// Hands every inhospitable hex that is not in a zone of control to the first faction of the first alliance.
    /// </summary>
    public static void ConcedeInhospitable(Alliance alliance, GameState gameState) {
		// Both branches make the same ownership changes; only the real state collects the changed
		// hexes for the border line redraw.
		if (!gameState.IsSimulated()) {
			List<Hex> hexes = new List<Hex>();
			FragmentedArray<Hex> scenarioHexes = App.game.scenario.hexes;
			for (int i = 0; i < scenarioHexes.Length; i++) {
				if (scenarioHexes[i].GetTerrainTypeStats(gameState).inhospitable) {
					if (!GameZoC.IsInZoc(scenarioHexes[i], (int)App.categories.land, gameState)) {
						scenarioHexes[i].SetState(gameState).faction = App.game.scenario.alliances[0].factions[0];
						hexes.Add(scenarioHexes[i]);
					}
				}
			}
			App.map.borderLines.CalculateBorderChanges(hexes, true);
		} else {
			FragmentedArray<Hex> scenarioHexes = App.game.scenario.hexes;
			for (int i = 0; i < scenarioHexes.Length; i++) {
				if (scenarioHexes[i].GetTerrainTypeStats(gameState).inhospitable) {
					if (!GameZoC.IsInZoc(scenarioHexes[i], (int)App.categories.land, gameState)) {
						scenarioHexes[i].SetState(gameState).faction = App.game.scenario.alliances[0].factions[0];
					}
				}
			}
		}
    }

    public static void AutoConcedeGaps(Alliance alliance, GameState gameState) {
		// Neutral alliances do nothing. An alliance in a team runs only if it is listed last in
		// that team.
		if (alliance.neutral || alliance.team != null && alliance.team.alliances[alliance.team.alliances.Count - 1].id != alliance.id) {
			return;
		}

		bool[] checkedHexes = new bool[App.game.scenario.hexes.Length];

		UpdateBorderHexes(true, gameState);

		// The list is not rebuilt while pockets change hands, so every seed uses border status
		// from before this pass.
		int count = App.game.scenario.State(gameState).borderHexes.Count;
		Hex hex = null;

		for (int i = 0; i < count; i++) {
			hex = App.game.scenario.State(gameState).borderHexes[i];

			// checkedHexes skips seeds that an earlier fill already expanded, so each pocket is
			// filled at most once per pass.
			if (!checkedHexes[hex.id] && hex.State(gameState).faction.alliance.IsAlliedToAlliance(alliance) && !hex.GetTerrainTypeStats(gameState).inhospitable) {
				FillHex(hex, checkedHexes, gameState);
			}
		}
	}

	/// <summary>
	/// Breadth-first fill over non-water, non-neutral hexes allied to the starting hex, counting
	/// per faction the bordering hexes owned by others (no man's land excluded). The pocket changes
	/// hands only if it holds no supply source, capture point or capturing unit, and no bordering
	/// alliance is hostile to the first one met.
	/// </summary>
	private static void FillHex(Hex startingHex, bool[] checkedHexes, GameState gameState) {
		bool[] inTempList = new bool[App.game.scenario.hexes.Length];
		int[] borderHexesCaptured = new int[App.game.scenario.factions.Count];

		List<Hex> tempList = new List<Hex>(20);
		tempList.Add(startingHex);
		inTempList[startingHex.id] = true;

		Alliance startingAlliance = startingHex.State(gameState).faction.alliance;
		Alliance borderedAlliance = null;
		bool permitted = true;

		// tempList grows while it is read, so the index loop works as the fill queue; inTempList
		// stops a hex being queued or counted twice.
		for (int i = 0; i < tempList.Count; i++) {
			Hex hex = tempList[i];

			if (GameSupply.HasHexSupplySource(hex) || hex.capturePoint != null) {
				permitted = false;
			} else if(hex.State(gameState).units[0]!=null && !hex.State(gameState).units[0].State(gameState).unitType.noCapture && !hex.State(gameState).units[0].State(gameState).unitType.uClass.noCapture) {
				permitted = false;
			}

			Hex[] hexNeighbours = hex.GetNeighboursArray();
			for (int j = 0; j < hexNeighbours.Length; j++) {
				if (!inTempList[hexNeighbours[j].id]) {
					if (!hexNeighbours[j].GetTerrainType().IsUnfrozenWater(gameState) && !hexNeighbours[j].State(gameState).faction.alliance.neutral) {
						// The current hex is marked checked only when it has at least one eligible
						// unvisited neighbour.
						checkedHexes[tempList[i].id] = true;
						inTempList[hexNeighbours[j].id] = true;

						if (hexNeighbours[j].State(gameState).faction.alliance.IsAlliedToAlliance(startingAlliance)) {
							tempList.Add(hexNeighbours[j]);
						} else if (hexNeighbours[j].State(gameState).faction.id != App.noMansLand.id) {
							// inTempList also marks enemy neighbours, so each bordering hex adds
							// one to its owner's count, even when several pocket hexes touch it.
							borderHexesCaptured[hexNeighbours[j].State(gameState).faction.index]++;
							if (borderedAlliance == null) {
								borderedAlliance = hexNeighbours[j].State(gameState).faction.alliance;
							} else if (hexNeighbours[j].State(gameState).faction.alliance.IsHostileToAlliance(borderedAlliance)) {
								permitted = false;
							}
						}
					}
				}
			}
		}

		if (!permitted) {
			return;
		}

		Faction capturingFaction = null;
		int factionMax = 0;

		// The faction touching the most pocket-edge hexes wins. Because the test is strict, a tie
		// goes to the lower index: counts [0, 3, 3] pick index 1.
		for (int i = 0; i < borderHexesCaptured.Length; i++) {
			Faction faction = App.game.scenario.factions[i];
			if (borderHexesCaptured[faction.index] > factionMax && !faction.alliance.neutral && faction.factionType.id != App.noMansLand.id) {
				factionMax = borderHexesCaptured[faction.index];
				capturingFaction = faction;
			}
		}

		// This happens when no non-neutral faction outside no man's land borders the pocket.
		if (capturingFaction == null) return;

		List<Hex> occupations = new List<Hex>();
		
		for (int i = 0; i < tempList.Count; i++) {
			occupations.Add(tempList[i]);

			// As in CaptureHexes, a hex whose original owner is in the winning alliance returns to
			// that owner. previousFaction is not touched here.
			if (tempList[i].originalFaction.alliance.id == capturingFaction.alliance.id) {
				tempList[i].SetState(gameState).faction = tempList[i].originalFaction;
			} else {
				tempList[i].SetState(gameState).faction = capturingFaction;
			}
			
		}

		if (!gameState.IsSimulated()) {
			App.map.borderLines.CalculateBorderChanges(occupations, true);
		}
    }

    /// <summary>
    /// Captures hexes adjacent to an alliances units
    /// </summary>
    public static void CaptureZoC(Alliance alliance, GameState gameState) {
		if (alliance.neutral) {
			return;
		}

		List<Hex> captureList = null;
		
		for(int i=0; i < alliance.factions.Count; i++) {
			Faction faction = alliance.factions[i];
			for (int j=0; j < faction.State(gameState).units.Count; j++) {
				Unit unit = faction.State(gameState).units[j];
				if (unit.State(gameState).unitType.noZOC) continue;
				// A unit with no steps left still counts when its type has 0 movement points and
				// at least one weapon.
				if (unit.State(gameState).steps>0 || (unit.State(gameState).unitType.stats.mp==0 && unit.State(gameState).unitType.stats.weapons.Count>0)) {
					if (unit.State(gameState).unitType.category.id == (int)App.categories.land) {
						if (unit.IsDeployed(gameState) && !unit.State(gameState).unitType.noCapture) {
							Hex[] hexNeighbours = unit.State(gameState).hex.GetNeighboursArray();
							for (int k = 0; k < hexNeighbours.Length; k++) {
								// Only empty, non-neutral neighbours qualify. Deploy points,
								// production hexes and capture points are also excluded, as are
								// hexes where GameZoC.CalculateZoC for this unit's alliance and
								// type is not 0.
								if (!hexNeighbours[k].State(gameState).faction.alliance.neutral && hexNeighbours[k].State(gameState).units[0] == null) {
									if (!hexNeighbours[k].GetTerrainTypeStats(gameState).deployPoint && hexNeighbours[k].production == 0) {
										if (hexNeighbours[k].capturePoint == null) {
											if (GameZoC.CalculateZoC(unit.faction.alliance, hexNeighbours[k], unit.State(gameState).unitType, false, gameState) == 0) {
												if (captureList == null) {
													captureList = new List<Hex>();
												}
												captureList.Add(hexNeighbours[k]);
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Capturing runs once per faction, after all its units are scanned, and the hexes go
			// to that faction. CaptureHexes skips any already held by an allied alliance.
			if(captureList != null) {
				CaptureHexes(faction, captureList, gameState);
			}
		}
    }
}
