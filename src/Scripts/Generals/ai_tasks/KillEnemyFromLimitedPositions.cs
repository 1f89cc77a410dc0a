/*
 * Limits attacks so that each target is engaged from one chosen hex. Initialise records nearby
 * enemies, each non-naval team unit's origin hex and which targets it can already hit from there.
 * PreparePossibleActions scans the unit's current hex and every move destination, keeping the
 * single best hex per target in ValidAttackPositions. IsValidTargetForMove accepts a target only
 * from that hex, while direct attack actions skip the check. For naval teams, GetClosingActions
 * picks a move that closes about two hexes on a target while limiting exposure.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks {
	public class KillEnemyFromLimitedPositions : KillVisibleEnemy {
		/// <summary>
		/// Enemies returned by team.GetEnemies with argument 20, captured at Initialise and used to
		/// measure exposure of candidate hexes.
		/// </summary>
		protected List<Unit> NearbyEnemies;
		/// <summary>
		/// Maps a team unit id to the enemy ids it can target from its origin. Every non-naval unit
		/// has an entry, which stays empty when the unit is undeployed or has 70 strength or less.
		/// </summary>
		protected Dictionary<int, Dictionary<int, bool>> UnitsInRangeOfOrigin;
		/// <summary>
		/// Maps a team unit id to the hex id it stood on at Initialise; holds deployed non-naval
		/// units only.
		/// </summary>
		protected Dictionary<int, int> OriginIds;
		/// <summary>
		/// Maps a target unit id to the hex id chosen to attack it from; rebuilt on each
		/// PreparePossibleActions call.
		/// </summary>
		protected Dictionary<int, int> ValidAttackPositions;

		public KillEnemyFromLimitedPositions(double weight) : base(weight) { }

		public KillEnemyFromLimitedPositions(double weight, int memoryLength) : base(weight, memoryLength) { }

		/// <summary>
		/// The copy shares these dictionaries and the list by reference. PreparePossibleActions
		/// replaces ValidAttackPositions with a new object, but the other fields stay shared.
		/// </summary>
		public override SubTask GetLocalCopy() {
			KillEnemyFromLimitedPositions copy = new KillEnemyFromLimitedPositions(weight);
			copy.SetTeam(team);
			copy.CopyInitialisation(ValidAttackPositions, UnitsInRangeOfOrigin, NearbyEnemies, OriginIds);
			return copy;
		}

		public void CopyInitialisation(Dictionary<int, int> validAttackPositions, Dictionary<int, Dictionary<int, bool>> unitsInRangeOfOrigin, List<Unit> nearbyEnemies, Dictionary<int, int> originIds) {
			ValidAttackPositions = validAttackPositions;
			UnitsInRangeOfOrigin = unitsInRangeOfOrigin;
			NearbyEnemies = nearbyEnemies;
			OriginIds = originIds;
		}

		/// <summary>
		/// Must run before PreparePossibleActions or IsBestAttackPosition, which read these fields;
		/// base initialisation runs last.
		/// </summary>
		public override void Initialise(GameState gameState) {
			NearbyEnemies = team.GetEnemies(gameState, 20);
			IList<Unit> teamUnits = GetTeamUnits(gameState);
			UnitsInRangeOfOrigin = new Dictionary<int, Dictionary<int, bool>>(teamUnits.Count);
			OriginIds = new Dictionary<int, int>(teamUnits.Count);
			for (int i = 0; i < teamUnits.Count; i++) {
				// Don't care about naval
				if (teamUnits[i].State(gameState).unitType.category.IsCategory(App.categories.naval)) {
					continue;
				}
				UnitsInRangeOfOrigin[teamUnits[i].id] = new Dictionary<int, bool>();
				// Only including deployed units
				if (teamUnits[i].IsDeployed(gameState)) {
					OriginIds[teamUnits[i].id] = teamUnits[i].State(gameState).hex.id;
					// Only look for targets if unit is strong enough to use its weapons
					if (teamUnits[i].State(gameState).strength > 70) {
						List<Unit> targets = GetTargets(teamUnits[i], gameState, teamUnits[i].State(gameState).hex);
						if (targets != null) {
							for (int j = 0; j < targets.Count; j++) {
								UnitsInRangeOfOrigin[teamUnits[i].id][targets[j].id] = true;
							}
						}
					}
				}
			}
			base.Initialise(gameState);
		}

		public virtual IList<Unit> GetTeamUnits(GameState gameState) {
			return team.State(gameState).units;
		}

		protected virtual List<List<int>> GetCombatResult(Unit unit, Unit targetUnit, Hex moveHex, GameState gameStateForCalcs) {
			return Combat.CalculateDamage(unit, targetUnit, moveHex, targetUnit.State(gameStateForCalcs).hex, false, 0, 0, true, gameStateForCalcs);
		}

		/// <summary>
		/// Ranks a position by simulated damage from moveHex on a copied state. Higher damage wins;
		/// equal damage prefers the hex farther from the unit's current hex. The first position
		/// seen for a target always wins, and negative damage is logged but still compared.
		/// </summary>
		protected bool IsBestAttackPositionNaval(Hex moveHex, Unit unit, Unit targetUnit, Dictionary<int, int> bestScore, Dictionary<int, int> bestDistance, GameState gameState) {
			SimulatedGameState gameStateForCalcs = new SimulatedGameState(gameState);
			List<List<int>> results = GetCombatResult(unit, targetUnit, moveHex, gameStateForCalcs);
			int score = results[0][4];
			if (score < 0) {
				UnityEngine.Debug.LogError("Negative damage in KillEnemyFromLimitedPositionsNaval task: " + unit.State(gameStateForCalcs).unitType.name + " firing at " + targetUnit.State(gameStateForCalcs).unitType.name);
			}
			int distance = Map.GetHexDistance(unit.State(gameState).hex, moveHex);

			if (!bestScore.ContainsKey(targetUnit.id)) {
				bestScore[targetUnit.id] = score;
				bestDistance[targetUnit.id] = distance;
				return true;
			} else {
				int best = bestScore[targetUnit.id];
				if (score > best || (score == best && distance > bestDistance[targetUnit.id])) {
					bestScore[targetUnit.id] = score;
					bestDistance[targetUnit.id] = distance;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// If the target is not reachable from the origin, the score is 100 per nearby enemy whose
		/// range falls short of the hex, plus their average shortfall in whole hexes, minus 5 per
		/// hex moved. Example: enemies at distances 5 and 3 with ranges 2 and 3, moving 2 hexes,
		/// give 100 + 3/2 - 10 = 91. Ties keep the earlier hex. If the target is reachable from the
		/// origin, only the origin hex qualifies.
		/// </summary>
		protected bool IsBestAttackPosition(Hex moveHex, Unit unit, Unit targetUnit, Dictionary<int, int> bestScore, Dictionary<int, int> bestDistance, GameState gameState) {
			if (unit.State(gameState).unitType.category.IsCategory(App.categories.naval)) {
				return IsBestAttackPositionNaval(moveHex, unit, targetUnit, bestScore, bestDistance, gameState);
			}
			if (targetUnit == null) {
				UnityEngine.Debug.LogError("targetUnit is null in IsBestAttackPosition in KillEnemyFromLimitedPositions");
			}
			if (UnitsInRangeOfOrigin == null) {
				UnityEngine.Debug.LogError("unitsInRangeOfOrigin is null in IsBestAttackPosition in KillEnemyFromLimitedPositions");
			}
			if(UnitsInRangeOfOrigin != null && !UnitsInRangeOfOrigin[unit.id].ContainsKey(targetUnit.id)) {
				// Unit can't attack this target from its current position
				int distPenalty = 0;
				int numAwayFromEnemy = 0;
				if (NearbyEnemies.Count > 0) {
					for (int i = 0; i < NearbyEnemies.Count; i++) {
						int distFromEnemy = Map.GetHexDistance(moveHex, NearbyEnemies[i].State(gameState).hex);
						int range = NearbyEnemies[i].State(gameState).unitType.stats.range;
						if (distFromEnemy > range) {
							numAwayFromEnemy++;
						}
						distPenalty += System.Math.Max(distFromEnemy - range, 0);
					}
					distPenalty /= NearbyEnemies.Count;
				}
				int formula = numAwayFromEnemy * 100 + distPenalty - Map.GetHexDistance(unit.State(gameState).hex, moveHex) * 5;
				if (!bestScore.ContainsKey(targetUnit.id) || formula > bestScore[targetUnit.id]) {
					bestScore[targetUnit.id] = formula;
					return true;
				}
			} else {
				int hexId;
				if (OriginIds.TryGetValue(unit.id, out hexId) && hexId == moveHex.id) {
					// Unit can already atack target from its current position
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The current hex is tried before each move destination, and every true result overwrites
		/// the map entry, so the last winner is the best hex. An undeployed unit leaves the map
		/// empty, which rejects every target.
		/// </summary>
		public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit) {
			Dictionary<int, int> bestScore = new Dictionary<int, int>();
			Dictionary<int, int> bestDistance = new Dictionary<int, int>();
			ValidAttackPositions = new Dictionary<int, int>();
			if (unit.IsDeployed(gameState)) {
				Hex unitHex = unit.State(gameState).hex;
				List<Unit> targets = GetTargets(unit, gameState, unitHex);
				if (targets != null && targets.Count > 0) {
					for (int i = 0; i < targets.Count; i++) {
						if (!IsValidTarget(targets[i], gameState)) {
							continue;
                        }
						if (IsBestAttackPosition(unitHex, unit, targets[i], bestScore, bestDistance, gameState)) {
							ValidAttackPositions[targets[i].id] = unitHex.id;
						}
					}
				}
				// Get potential enemies from possible positions
				for (int j = 0; j < actions.Count; j++) {
					if (actions[j].Type() == ActionIds.action_move) {
						unitHex = ((MoveUnitAction)actions[j]).GetHex(gameState);
						targets = GetTargets(unit, gameState, unitHex);
						if (targets != null && targets.Count > 0) {
							for (int i = 0; i < targets.Count; i++) {
								if (!IsValidTarget(targets[i], gameState)) {
									continue;
								}
								if (IsBestAttackPosition(unitHex, unit, targets[i], bestScore, bestDistance, gameState)) {
									ValidAttackPositions[targets[i].id] = unitHex.id;
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// A missing id starts at 1; otherwise it is incremented.
		/// </summary>
		protected void IncTargetCount(int id, ref Dictionary<int, int> hexTargetCount) {
			if (!hexTargetCount.ContainsKey(id)) {
				hexTargetCount[id] = 1;
			} else {
				hexTargetCount[id] += 1;
			}
		}

		/// <summary>
		/// Any IAttackAction is accepted with its attack heuristic and no target or position check;
		/// other actions fall through to the base class.
		/// </summary>
		public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic, out List<Action> replacement) {
			if (action is IAttackAction) {
				heuristic = 0;
				replacement = null;
				IAttackAction attack = (IAttackAction)action;
				heuristic = GetAttackScoreHeuristicImprovement(attack.GetUnit(gameState), attack.GetTargetUnit(gameState), gameState);
				return true;
			}
			return base.IsPossibleAction(action, gameState, out heuristic, out replacement);
		}

		/// <summary>
		/// Uses the attacker's current hex, so it passes only when that hex is the recorded
		/// position for the target.
		/// </summary>
		public virtual bool IsValidTargetFromLimitedPositions(IAttackAction attack, GameState gameState) {
			return IsValidTargetForMove(attack.GetUnit(gameState).State(gameState).hex, attack.GetHex(gameState), attack.GetTargetUnit(gameState), gameState);
		}

		/// <summary>
		/// Mine-class targets and targets with no recorded position are always rejected.
		/// </summary>
		public override bool IsValidTargetForMove(Hex unitHex, Hex targetHex, Unit targetUnit, GameState gameState) {
			if (targetUnit.State(gameState).unitType.uClass.mines) {
				return false;
			}
			int valid;
			if (ValidAttackPositions.TryGetValue(targetUnit.id, out valid)) {
				return valid == unitHex.id && base.IsValidTargetForMove(unitHex, targetHex, targetUnit, gameState);
			}
			return false;
		}

		protected int GetEnemiesInRangeCount(Unit unit, Hex moveHex, GameState gameState) {
			int enemiesInRange = 0;
			for (int i = 0; i < NearbyEnemies.Count; i++) {
				int distFromEnemy = Map.GetHexDistance(moveHex, NearbyEnemies[i].State(gameState).hex);
				int range = NearbyEnemies[i].State(gameState).unitType.stats.range;
				if (distFromEnemy <= range) {
					enemiesInRange++;
				}
			}
			return enemiesInRange;
		}

		/// <summary>
		/// targetsInRange stays true only when no valid target is reachable from the current hex
		/// and GetDistanceToEnemy exceeds range + 1. Only then does the closing search run, and
		/// only for a deployed unit with steps left. Otherwise the method returns null.
		/// </summary>
		public override List<Action> GetClosingActions(GameState gameState, Unit unit) {
			if (team.category == App.categories.naval) {
				if (unit.IsDeployed(gameState) && unit.State(gameState).steps > 0) {
					bool targetsInRange = true;
					List<Unit> targets = GetTargets(unit, gameState, unit.State(gameState).hex);
					// Check if targets and have correct range
					if (targets != null && targets.Count > 0) {
						for (int j = 0; j < targets.Count; j++) {
							if (IsValidTarget(targets[j], gameState)) {
								targetsInRange = false;
							}
						}
					}

					// Check if enemy is in range +1
					if (targetsInRange && unit.GetDistanceToEnemy(gameState) <= unit.State(gameState).unitType.stats.range + 1) {
						targetsInRange = false;
					}
					
					List<Hex> possibleMoves = GameMovement.GetUnitMoves(unit, true, false, gameState);
					if (possibleMoves.Count > 0) {
						if (targetsInRange) {
							List<Action> actionsList = new List<Action>(possibleMoves.Count);
							for (int i = 0; i < possibleMoves.Count; i++) {
								actionsList.Add(new MoveUnitAction(unit, possibleMoves[i]));
							}
							// Rebuilds ValidAttackPositions for these moves so
							// IsValidTargetForMove below reflects the candidate hexes.
							PreparePossibleActions(actionsList, gameState, unit);
							for (int i = 0; i < possibleMoves.Count; i++) {
								List<Unit> hexTargets = GetTargets(unit, gameState, possibleMoves[i]);
								if (hexTargets != null) {
									for (int j = 0; j < hexTargets.Count; j++) {
										Hex hex1 = unit.State(gameState).hex;
										Hex hex2 = hexTargets[j].State(gameState).hex;
										if (IsValidTargetForMove(possibleMoves[i], hex2, hexTargets[j], gameState)) {
											int dist = Map.GetHexDistance(hex1, hex2);
											// Only a target more than 2 hexes away triggers a
											// closing move, and the first such target found
											// decides the result.
											if (dist > 2) {
												Hex bestClosingHex = null;
												int bestScore = 999999999;
												for (int k = 0; k < possibleMoves.Count; k++) {
													int distCoveredBy2Moves = Map.GetHexDistance(hex1, hex2) - Map.GetHexDistance(possibleMoves[k], hex2);
													int enemiesInRangeCount = GetEnemiesInRangeCount(unit, possibleMoves[k], gameState);
													// The lowest score wins: each hex off from closing
													// exactly 2 on the target costs 10, and each enemy
													// in range costs 1. Example from distance 6: a hex
													// at distance 4 with one enemy in range scores 1,
													// while a hex at distance 5 with none scores 10.
													int score = enemiesInRangeCount + System.Math.Abs(distCoveredBy2Moves - 2)*10;
													if (score < bestScore) {
														bestScore = score;
														bestClosingHex = possibleMoves[k];
													}
												}
												if (bestClosingHex != null) {
													List<Action> replacement = new List<Action>();
													replacement.Add(new MoveUnitAction(unit, bestClosingHex));
													return replacement;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return null;
		}
	}
}
