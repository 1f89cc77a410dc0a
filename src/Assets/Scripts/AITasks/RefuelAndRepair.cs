/*
 * Picks a refuel and repair destination for a team's aircraft and steers them toward it. The
 * destination is a deployed carrier unit if one is usable; otherwise it is the nearest landable
 * hex or, failing that, an exit point. Initialise must run UpdateTargetHex before UpdateScramble,
 * because the scramble check falls back to the target hex when no scramble centre is set. The
 * scramble flag then decides whether units may stay out, whether deployments are blocked and how
 * landings are scored. GetLocalCopy carries the target and flag over without redoing the search.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AITasks {

	public class RefuelAndRepair : GoToHex {
		private Hex scrambleCentre;
		private readonly int scrambleDistance;
		private Unit preferredRefuelCarrier;
		private Hex preferredRefuelHex;
		private double repairWeight;
		private bool scramble;

		/// <summary>
		/// The GoToHex base gets a null target; targetHex is set later by Initialise or
		/// CopyInitialisation.
		/// </summary>
		public RefuelAndRepair(double refuelWeight, double repairWeight, Unit preferredRefuelCarrier, Hex preferredRefuelHex, int scrambleDistance, Hex scrambleCentre) : base(refuelWeight, null) {
			this.repairWeight = repairWeight;
			this.preferredRefuelCarrier = preferredRefuelCarrier;
			this.preferredRefuelHex = preferredRefuelHex;

			this.scrambleDistance = scrambleDistance;
			this.scrambleCentre = scrambleCentre;
		}

		public void CopyInitialisation( Hex refuelHex, bool scramble ) {
			targetHex = refuelHex;
			this.scramble = scramble;
		}

		public override SubTask GetLocalCopy() {
			RefuelAndRepair copy = new RefuelAndRepair(weight, repairWeight, preferredRefuelCarrier, preferredRefuelHex, scrambleDistance, scrambleCentre);
			copy.CopyInitialisation(this.targetHex, this.scramble);
			copy.SetTeam(team);
			return copy;
		}

		public override void Initialise(GameState gameState) {
			UpdateTargetHex(gameState);
			UpdateScramble(gameState);
		}

		public void UpdateScramble(GameState gameState) {
			Hex tempScrambleCentre = scrambleCentre;
			if (tempScrambleCentre == null) {
				tempScrambleCentre = targetHex; //if no scramble centre set, use refuel hex
			}
			if (tempScrambleCentre == null) {
				if (AI.loggingEnabled)
					Debug.Log("No airbase or exit point found for team " + team.id);
				scramble = true; //if no scramble centre option just generate scramble orders anyway
			} else {
				scramble = false;

				// Any value of 0 or below takes the always-scramble branch, not just -1.
				if (scrambleDistance > 0) {
					IList<Unit> units = App.game.scenario.State(gameState).units;

					for (int i = 0; i < units.Count; i++) {
						// A hostile unit counts only if it is deployed, was seen by this team's
						// alliance within the last two turns, and is within scrambleDistance of
						// the centre. At turn 10, a unit last seen on turn 8 counts; one last seen
						// on turn 7 does not.
						if (units[i].alliance.IsHostileToAlliance(AI.AIAlliance) && units[i].IsDeployed(gameState) && units[i].State(gameState).lastSeenTurn[team.alliance.id] >= App.game.scenario.State(gameState).turn-2 && Map.GetHexDistance(units[i].State(gameState).hex, tempScrambleCentre) <= scrambleDistance) {
							scramble = true;
							break;
						}
					}
				} else {
					scramble = true; //scramble distance -1, always scramble
				}
			}
		}


		public void UpdateTargetHex(GameState gameState) {
			// Cleared first, so a failed search leaves the target null rather than holding the old
			// value.
			targetHex = null;

			//find if preferred refuel unit is on the map still
			if (preferredRefuelCarrier != null) {
				if (preferredRefuelCarrier.IsDeployed(gameState)) {
					targetHex = preferredRefuelCarrier.State(gameState).hex;
				} else {
					preferredRefuelCarrier = null;
					//look for the closest carrier to use
					Unit compUnit; //our unit to test from
					Unit u = null;

					//get the first static unit
					IList<Unit> teamUnits = team.State(gameState).units;
					// The first deployed team unit stands in for the whole team in the storage and
					// landing tests.
					for (int i = 0; i < teamUnits.Count; i++) {
						if (teamUnits[i].IsDeployed(gameState)) {
							u = teamUnits[i];
							break;
						}
					}
					if (u != null) {
						//get the closest carrier
						int dist;
						int bestDist = 9999;
						Hex hex;
						Hex bestHex = null;
						// The reader lock is taken with an infinite timeout and released in the
						// finally block, so an exception during the scan cannot leave it held.
						App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
						try {
							int count = App.game.scenario.State(gameState).units.Count;
							IList<Unit> units = App.game.scenario.State(gameState).units;
							for (int j = 0; j < count; j++) {
								compUnit = units[j];
								if (compUnit.IsDeployed()) {
									// A candidate is any deployed unit whose type can store the
									// reference unit's type and whose hex the reference unit can
									// land on. The nearest wins, and ties keep the earlier unit.
									if (u.State(gameState).unitType.CanStoreInType(compUnit.State(gameState).unitType) && AbilityLanding.CanUnitLandOnHex(u, compUnit.State(gameState).hex, gameState)) {
										dist = Map.GetHexDistance(u.State(gameState).hex, compUnit.State(gameState).hex);
										if (dist < bestDist) {
											bestDist = dist;
											bestHex = compUnit.State(gameState).hex;
											preferredRefuelCarrier = compUnit;
										}
									}
								}
							}
						} finally {
							App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
						}
						if (bestHex != null) {
							//if valid carrier found
							targetHex = bestHex;
						} //else fall through the below
					}
				}
			}

			if (targetHex == null) {
				//look for valid exit hexes
				//if individual preferred hex set, or connected via that hex
				if (preferredRefuelHex == null || (preferredRefuelHex.State(gameState).faction.alliance.id != team.alliance.id &&
					(preferredRefuelHex.exitPoint == null || !preferredRefuelHex.exitPoint.IsValidForAlliance(team.alliance) || !preferredRefuelHex.exitPoint.IsValidForAircraft()))) { //find closest alternative too

					// Reached when there is no preferred hex, or when it belongs to another
					// alliance and has no exit point valid for this alliance and aircraft;
					// otherwise the preferred hex is used as it is.
					int bestDist = 9999;
					Hex bestHex = null;
					int dist;
					Unit unit = null;

					//get the first static unit
					IList<Unit> teamUnits = team.State(gameState).units;
					for (int i = 0; i < teamUnits.Count; i++) {
						if (teamUnits[i].IsDeployed(gameState)) {
							unit = teamUnits[i];
							break;
						}
					}

					// With no deployed unit, the search stops and targetHex stays null.
					if (unit == null) return;

					Hex teamCentre = GetTeamCentre(gameState);
					if (teamCentre == null) teamCentre = unit.State(gameState).hex;

					//find airbases first
					for (int h = 0; h < App.game.scenario.hexes.Length; h++) {
						// Any landable hex, however far, beats every exit point, because exit
						// points are searched only when no landable hex exists.
						if (AbilityLanding.CanUnitLandOnHex(unit, App.game.scenario.hexes[h], gameState)) {
							dist = Map.GetHexDistance(teamCentre, App.game.scenario.hexes[h]);

							if ( dist < bestDist ) {
								bestDist = dist;
								bestHex = App.game.scenario.hexes[h];
							}
						}
					}

					//no airbases found, find exit zones
					if (bestHex == null) {
						for (int e = 0; e < App.game.scenario.exitPoints.Count; e++) {
							// Exit points are checked against the unit type of the team's first
							// unit, whether or not it is deployed.
							if (App.game.scenario.exitPoints[e].IsValidForAlliance(team.alliance) && App.game.scenario.exitPoints[e].IsValidForUnitType(team.State(gameState).units[0].State(gameState).unitType)) {
								dist = Map.GetHexDistance(App.game.scenario.exitPoints[e].hex, teamCentre);

								if (dist < bestDist) {
									bestDist = dist;
									bestHex = App.game.scenario.exitPoints[e].hex;
								}
							}
						}
					}

					// Can be null when nothing was found, in which case targetHex stays null too.
					preferredRefuelHex = bestHex;
				}
				targetHex = preferredRefuelHex;
			}
		}

		public int TurnsTillTurnBack(Unit unit, GameState gameState) {
			return TurnsTillTurnBack(unit, unit.State(gameState).hex, gameState);
		}

		public int TurnsTillTurnBack( Unit unit, Hex hex, GameState gameState ) {
			return TurnsTillTurnBack(unit, hex, gameState, targetHex);
		}

		public static int TurnsTillTurnBack( Unit unit, Hex hex, GameState gameState, Hex targetHex ) {
			// 999999 stands for no turnback limit: the unit type has no steps or no fuel stat, or
			// there is no target.
			if (unit.State(gameState).unitType.stats.steps == 0 || targetHex == null || unit.State(gameState).unitType.stats.fuel == 0) {
				return 999999;
			}
			// The division happens before the subtraction and is integer division. Fuel 5, 12
			// hexes from target and mp 4 gives 5 - 12 / 4 = 2. A result at or below 0 means the
			// unit is due or overdue.
			return unit.State(gameState).fuel - Map.GetHexDistance( hex, targetHex ) / unit.State(gameState).unitType.stats.mp;
		}

		public override bool IsConstrainedAction(ActionsNamespace.Action action, GameState gameState) {

			Unit unit = null;
			Hex hex = null;

			if (action.isAbstractSingleUnitMove()) {
				ActionsNamespace.AbstractSingleUnitMove move = (ActionsNamespace.AbstractSingleUnitMove)action;
				unit = move.GetUnit(gameState);
				hex = move.GetHex(gameState);
			}

			if (action is ActionsNamespace.AttackUnitAction) {
				ActionsNamespace.AttackUnitAction attack = (ActionsNamespace.AttackUnitAction)action;
				unit = attack.GetUnit(gameState);
				hex = attack.GetHex(gameState);
			}

			if (hex != null) {
				int turnsLeft = TurnsTillTurnBack(unit, hex, gameState);
				// Returning true marks the action as constrained. A destination more than two
				// turns overdue is blocked unless the unit's current position in the actual game
				// is already worse. Currently -5 and -3 after the move is allowed; currently -3
				// and -4 after the move is blocked.
				if (turnsLeft < -2) {
					if ( unit.IsDeployed(App.game.actualGameState) && TurnsTillTurnBack(unit, App.game.actualGameState) < turnsLeft) {
						return false;
					}
					return true;
				}
			}

			if (!scramble && action.Type() == ActionsNamespace.ActionIds.action_deploy) {
				//if not scrambling, block new deployments
				return true;
			}

			return false;
		}

		public override void PreparePossibleActions(List<ActionsNamespace.Action> actions, GameState gameState, Unit unit) {
			// Only units with status 0 are handled here.
			if ( unit.State(gameState).status == 0 ) {
				// While scrambling, a full-strength unit with at least two turns before turnback
				// gets no refuel move.
				if (targetHex == null || (scramble && TurnsTillTurnBack(unit, gameState) >= 2 && unit.State(gameState).strength >= 100)) {
					bestAction = null; //don't refuel
				} else {
					base.PreparePossibleActions(actions, gameState, unit); //refuel
				}
			}
		}

		public override bool IsPossibleAction(ActionsNamespace.Action action, GameState gameState, out double heuristic, out List<ActionsNamespace.Action> replacement) {
			replacement = null;
			heuristic = 0;

			if (bestAction!=null && action.isAbstractSingleUnitMove()) {
				ActionsNamespace.AbstractSingleUnitMove move = (ActionsNamespace.AbstractSingleUnitMove)action;
				Hex hex = move.GetHex(gameState);
				Unit unit = move.GetUnit(gameState);
				// Set for every single-unit move once bestAction exists, even moves that are then
				// rejected.
				heuristic = GetMoveScoreImprovement(unit.State(gameState).hex, hex, 0);
				if (action.EquivalentTo(bestAction)) {
					// When the chosen move ends on the target hex and landing from there is
					// possible, a MoveAndLand replacement is offered. Aircraft that use fuel and
					// have 1 or less left are refused instead.
					if (hex.id == targetHex.id) {
						Hex preferredHex;
						if (AbilityLanding.CanUnitLandFromHex(unit, hex, gameState, out preferredHex)) {

							//allow a movement away additionaly as retreat is possible if needed, without having to make a turnback move difference
							if (GameSupplyAir.UnitIsAircraftWithFuel(unit, gameState) && unit.State(gameState).fuel <= 1) {
								return false;
							}
							if (replacement == null) {
								replacement = new List<ActionsNamespace.Action>();
							}
							replacement.Add(new ActionsNamespace.MoveAndLand(unit, hex, preferredHex));
						}
					}
					if (!scramble) {
						heuristic = 20 * weight;
					}
					return true;
				} else if (move.GetHex(gameState).exitPoint!=null && move.GetHex(gameState).exitPoint.IsValidForAlliance(team.alliance) && move.GetHex(gameState).exitPoint.IsValidForAircraft()) {
					return true;
				}
			}
			if (action is ActionsNamespace.AircraftLandingAction) {
				// Landings are considered only when a carrier or hex is preferred, or when not
				// scrambling. While scrambling, only a landing on the target hex passes, and it
				// gets no bonus.
				if (preferredRefuelCarrier != null || preferredRefuelHex != null || !scramble) {
					ActionsNamespace.AircraftLandingAction landing = (ActionsNamespace.AircraftLandingAction)action;

					//stop the activation of this when scrambling, just so we don't constantly cycles units being stored/unstored
					if (!scramble || landing.GetHex(gameState).id == targetHex.id) {
						if (!scramble) {
							heuristic = 20 * weight;
						}
						return true;
					}
				}
			}
			// Deployments always pass here; IsConstrainedAction is what blocks them when not
			// scrambling.
			if (action is ActionsNamespace.DeployUnitAction) {
				return true;
			}

			return false;
		}

		public override double EvaluateStateValue(GameState state, GameState startingState) {
			double val = 0.0;
			AITeam team = this.team;
			IList<Unit> units = team.State(startingState).units;

			for (int i = 0; i < units.Count; i++) {
				if (units[i].IsDeployed(state)) {
					//penalty for units that are heading home for repairs or out of fuel
					if (TurnsTillTurnBack(units[i], state) <= 0) {
						// Three turns overdue (-3) gives -(50000 + 3 * 10000) = -80000; exactly 0
						// gives -50000.
						val -= 50000 + Math.Abs(TurnsTillTurnBack(units[i], state)) * 10000; //penalty increases for each turn they are overdue
					}

					if (units[i].IsDeployed(startingState)) {
						//safety check each individual unit also has a target hex
						if (targetHex != null) {
							// Movement toward the target is rewarded when not scrambling, when the
							// unit is under two turns from turnback, or when it started at
							// strength 40 or less.
							if (!scramble || TurnsTillTurnBack(units[i], state) < 2 || units[i].State(startingState).strength <= 40) {

								// The closeness score is multiplied by 1 + (threshold - strength)
								// * repairWeight / 5. Strength 60, threshold 100 and repairWeight
								// 0.5 give 1 + 40 * 0.5 / 5 = 5. Above the threshold, the factor
								// falls below 1.
								double threshold = 100;

								//ai handicap
								if ( units[i].alliance.control == AllianceControl.type.ai && units[i].alliance.HasHumanOpponent()) {
									// For AI units facing a human opponent, the threshold is
									// scaled by the difficulty's factor.
									threshold = 100f * App.unitStrengthMaxFactor[App.game.difficulty];
								}

								//bonus for getting closer, doubled for planes that NEED a turnback
								val += GetMoveScoreImprovement(units[i].State(startingState).hex, units[i].State(state).hex, 0) * ( (1.0) + ( threshold - units[i].State(state).strength ) * repairWeight / 5.0 ); 
							}
						}
					}
				} else if ( units[i].IsAlive(state)) {
					// Applies to units alive but not deployed in the evaluated state: rewarded
					// when not scrambling, penalised when scrambling.
					if (!scramble) {
						//level up!
						val += 20 * weight;
					} else {
						//dissuade landing back in state where base doesn't exist anymore
						val -= 0.5 * weight;
						if (units[i].State(state).unitType.uClass.escort) {
							//stronger dissuasion of escort planes, as scramble rules mean they may never return
							val -= 0.1 * weight;
						}
					}
				}
			}

			return val;
		}

		public Hex GetPreferredRefuelHex() {
			return preferredRefuelHex;
		}

		public void SetPreferredRefuelHex(Hex hex) {
			preferredRefuelHex = hex;
		}

		public Unit GetPreferredRefuelCarrier() {
			return preferredRefuelCarrier;
		}

		public void SetPreferredRefuelCarrier(Unit unit) {
			preferredRefuelCarrier = unit;
		}

		public void SetScrambleCentre(Hex hex) {
			scrambleCentre = hex;
		}

		public void SetRepairWeight(int w) {
			repairWeight = w;
		}

	}

}
