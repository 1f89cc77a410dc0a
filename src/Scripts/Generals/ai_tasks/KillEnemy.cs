/*
 * Scores how well an AI team's candidate actions damage or destroy hostile units, and how good a
 * resulting game state is for that goal. PreparePossibleActions runs first for a unit. For land
 * teams it evaluates every move once and caches the outcome per action. When more than
 * maxMovesBeforeCull moves can reach a target, it culls destination hexes down to one per target.
 * IsPossibleAction then answers from that cache, or evaluates attacks, torpedo launches, moves and
 * swaps directly. The action heuristics and EvaluateStateValue share one scoring model built from
 * enemy strength, a kill bonus and value and cooperation multipliers, with weight scaling the
 * terms.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks {
	public class KillEnemy : SubTask {
		/// <summary>
		/// Keyed by destination hex id rather than by action; true marks a hex whose moves are
		/// rejected. Null means the last PreparePossibleActions call did no culling.
		/// </summary>
		protected Dictionary<int, bool> isCulledMove;
		/// <summary>
		/// Per-action results for move actions only. It stays null until a move is seen and is
		/// reset on each PreparePossibleActions call.
		/// </summary>
		protected Dictionary<Action, CachedTaskResult> resultCache;
		/// <summary>
		/// Static, so every instance and every caller of GetEnemyStrengthScoreStatic share it; each
		/// constructor call overwrites it with 100 times the current difficulty's factor.
		/// </summary>
		private static double maxStrength = 100.0;

		public KillEnemy(double weight) : base(weight) {
			maxStrength = 100f * App.unitStrengthMaxFactor[App.game.difficulty];
		}

		/// <summary>
		/// Culling starts only when strictly more than this many moves are valid without a
		/// replacement; subclasses can change the limit.
		/// </summary>
		protected virtual int maxMovesBeforeCull {
			get { return 10; }
		}

		/// <summary>
		/// The copy starts with null caches; only weight and team carry over.
		/// </summary>
		public override SubTask GetLocalCopy() {
			KillEnemy copy = new KillEnemy(weight);
			copy.SetTeam(team);
			return copy;
		}

		/// <summary>
		/// Both caches are cleared first so results from another unit or state are never reused.
		/// Non-land teams return with the caches still null, so IsPossibleAction evaluates every
		/// action live.
		/// </summary>
		public override void PreparePossibleActions(List<Action> actions, GameState gameState, Unit unit) {
			isCulledMove = null;
			resultCache = null;
			if (team.category != App.categories.land) {
				return;
			}
			int countPossibleMoves = 0;
			for (int i = 0; i < actions.Count; i++) {
				if (actions[i].Type() == ActionIds.action_move) {
					AbstractSingleUnitMove move = (AbstractSingleUnitMove) actions[i];
					Hex hex = move.GetHex(gameState);
					double heuristic = 0;
					List<Action> replacement = null;
					List<Unit> targetsToReturn;
					// Culled hexes are included and targets are collected so that the cull below
					// can group moves by the units they can hit.
					bool validMove = IsValidMove(ref heuristic, move.GetUnit(gameState), hex, gameState, ref replacement, true, true, out targetsToReturn);
					if (resultCache == null) {
						resultCache = new Dictionary<Action, CachedTaskResult>();
					}
					resultCache[actions[i]] = new CachedTaskResult(validMove, heuristic, replacement, targetsToReturn);
					// Moves that come back with a replacement are cached but not counted toward
					// the cull threshold.
					if (validMove && replacement == null) {
						countPossibleMoves++;
					}
				}
			}

			// Example: 12 counted moves with the default limit of 10 triggers culling; exactly 10
			// does not.
			if (countPossibleMoves > maxMovesBeforeCull) {
				// Groups valid moves by target unit id; a move that can hit three targets appears
				// in three lists.
				Dictionary<int, List<AbstractSingleUnitMove>> targetToMoves = new Dictionary<int, List<AbstractSingleUnitMove>>();
				foreach (KeyValuePair<Action, CachedTaskResult> pair in resultCache) {
					if (pair.Value.targets != null && pair.Value.isValid) {
						for (int j = 0; j < pair.Value.targets.Count; j++) {
							if (!targetToMoves.ContainsKey(pair.Value.targets[j].id)) {
								targetToMoves[pair.Value.targets[j].id] = new List<AbstractSingleUnitMove>();
							}
							targetToMoves[pair.Value.targets[j].id].Add((AbstractSingleUnitMove)pair.Key);
						}
					}
				}
				Dictionary<Action, bool> bestMoves = new Dictionary<Action, bool>();
				// For each target, keeps only the first move added to its list, following the
				// cache's enumeration order. A move therefore survives if it comes first for at
				// least one target.
				foreach (KeyValuePair<int, List<AbstractSingleUnitMove>> entry in targetToMoves) {
					bestMoves[entry.Value[0]] = true;
				}

				// Every single-unit move destination is culled, then the best ones are re-enabled.
				// Because the map is keyed by hex, a hex stays enabled if any best move leads to
				// it.
				isCulledMove = new Dictionary<int, bool>();
				for (int j = 0; j < actions.Count; j++) {
					if (actions[j].isAbstractSingleUnitMove()) {
						isCulledMove[((AbstractSingleUnitMove)actions[j]).GetHex(gameState).id] = true;
					}
				}
				for (int i = 0; i < actions.Count; i++) {
					if (actions[i].isAbstractSingleUnitMove()) {
						bool isBestMove;
						if (bestMoves.TryGetValue(actions[i], out isBestMove) && isBestMove) {
							isCulledMove[((AbstractSingleUnitMove) actions[i]).GetHex(gameState).id] = false;
						}
					}
				}
			}
		}
		
		public virtual bool IsValidTargetForMove(Hex unitHex, Hex targetHex, Unit targetUnit, GameState gameState) {
			return IsValidTarget(targetUnit, gameState);
		}
		
		public bool IsValidTarget(AttackUnitAction attack, GameState gameState) {
			return IsValidTarget(attack.GetTargetUnit(gameState), gameState);
		}
		
		/// <summary>
		/// Units whose class lays mines count only while sitting on a capture point hex; every
		/// other unit is valid.
		/// </summary>
		public virtual bool IsValidTarget(Unit unit, GameState gameState) {
			if (unit.State(gameState).unitType.uClass.mines) {
				if (unit.State(gameState).hex.capturePoint == null) {
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// True means the unit is included in EvaluateStateValue. That is always the case for
		/// non-mine units. Mine units are included only when their hex, or their previous hex if
		/// they have none, holds a capture point.
		/// </summary>
		public virtual bool IgnoreDamageInScoreCalcs(Unit unit, GameState gameState) {
			if (unit.State(gameState).unitType.uClass.mines) {
				Hex hex = unit.State(gameState).hex ?? unit.State(gameState).prevHex;
				if (hex != null && hex.capturePoint != null) {
					return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// A cache hit wins over live evaluation; a cached move whose hex is culled is rejected
		/// even if its cached result was valid.
		/// </summary>
		public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic, out List<Action> replacement) {
			heuristic = 0;
			replacement = null;
			CachedTaskResult cacheResult;
			if (resultCache != null && resultCache.TryGetValue(action, out cacheResult)) {
				bool isCulled;
				if (action.isAbstractSingleUnitMove() && isCulledMove != null && isCulledMove.TryGetValue(((AbstractSingleUnitMove)action).GetHex(gameState).id, out isCulled) && isCulled) {
					return false;
				}
				return cacheResult.GetResult(ref heuristic, ref replacement);
			}

			if (action.Type() == ActionIds.action_attack) {
				AttackUnitAction attack = (AttackUnitAction) action;
				if (IsValidTarget(attack, gameState)) {
					heuristic = GetAttackScoreHeuristicImprovement(attack.GetUnit(gameState), attack.GetTargetUnit(gameState), gameState);
					return true;
				}
			} else if (action.Type() == ActionIds.action_ai_altweaponattack) {
				AlternativeWeaponAttack attack = (AlternativeWeaponAttack) action;
				Unit attackedUnit = attack.GetTargetUnit(gameState);
				if (IsValidTarget(attackedUnit, gameState)) {
					heuristic = GetAttackScoreHeuristicImprovement(attack.GetUnit(gameState), attackedUnit, gameState);
					return true;
				}
			} else if (action.Type() == ActionIds.action_torpedo) {
				TorpedoLaunchAction attack = (TorpedoLaunchAction) action;
				if (attack.GetUnit(gameState).State(gameState).unitType.category.IsCategory(App.categories.air)) {
					if (IsValidTarget(attack.GetTargetUnit(gameState), gameState)) {
						heuristic = GetAttackScoreHeuristicImprovement(attack.GetUnit(gameState), attack.GetTargetUnit(gameState), gameState);
						return true;
					}
				}
			} else if (action.Type() == ActionIds.action_move) {
				// Passing false honours the cull map, so culled hexes are rejected here as well.
				if (IsValidMove(ref heuristic, ((MoveUnitAction)action).GetUnit(gameState), ((MoveUnitAction)action).GetHex(gameState), gameState, ref replacement, false)) {
					return true;
				}
			} else if (action.Type() == ActionIds.action_swap) {
				// A swap counts if either unit, moved onto the other's hex, can attack. It is
				// checked only when the first unit is land.
				Unit unit = ((SwapUnitAction) action).GetUnit1(gameState);
				if (unit.State(gameState).unitType.category.IsCategory(App.categories.land)) {
					if (IsValidMove(ref heuristic, unit, ((SwapUnitAction)action).GetHex2(gameState), gameState, ref replacement, true)) {
						return true;
					}
					if (IsValidMove(ref heuristic, ((SwapUnitAction)action).GetUnit2(gameState), ((SwapUnitAction)action).GetHex1(gameState), gameState, ref replacement, true)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Starting value for the best-score search in IsValidMove. Together with
		/// ActionHeuristicIsBetter, the defaults pick the maximum, and subclasses can override both
		/// to pick another extreme.
		/// </summary>
		protected virtual double HeuristicInitialiseValue() {
			return double.NegativeInfinity;
		}

		protected virtual bool ActionHeuristicIsBetter(double actionHeuristic, double bestHeuristic) {
			return actionHeuristic > bestHeuristic;
		}

		/// <summary>
		/// Air units whose torpedos value is zero and that CanUnitFireTorpedo allows use torpedo
		/// targets. If that yields null or none, general targetting from hex is used instead. The
		/// result may be null.
		/// </summary>
		public virtual List<Unit> GetTargets(Unit unit, GameState gameState, Hex hex) {
			List<Unit> targets = null;
			if (unit.State(gameState).unitType.category.IsCategory(App.categories.air) && unit.State(gameState).torpedos == 0 && AbilityTorpedo.CanUnitFireTorpedo(unit, gameState)) {
				if (targets == null) {
					targets = AbilityTorpedo.GetTargetUnitsWithChecks(unit, gameState, hex, false);
				} else {
					List<Unit> tempTargets = AbilityTorpedo.GetTargetUnitsWithChecks(unit, gameState, hex, false);
					if (tempTargets != null) {
						targets.AddRange(tempTargets);
					}
				}
			}
			if (targets == null || targets.Count == 0) {
				targets = GameTargetting.GetUnitTargetUnitsNullable(unit, gameState, hex, false, false);
			}
			return targets;
		}

		/// <summary>
		/// Builds the replacement for non-land movers: a torpedo run when an air unit can torpedo
		/// the naval target from hex, otherwise a plain move and attack.
		/// </summary>
		public virtual Action GetMoveAndAttack(Unit unit, Hex hex, Hex targetHex, Unit targetUnit, GameState gameState) {
			if (unit.State(gameState).unitType.category.IsCategory(App.categories.air) && targetUnit.State(gameState).unitType.category.IsCategory(App.categories.naval) && AbilityTorpedo.CanUnitFireTorpedo(unit, gameState) && AbilityTorpedo.IsValidTarget(unit, targetUnit, gameState, true, hex)) {
				return new MoveAndTorpedo(unit, hex, targetUnit);
			}
			return new MoveAndAttack(unit, hex, targetHex, 0);
		}

		protected bool IsValidMove(ref double heuristic, Unit unit, Hex hex, GameState gameState, ref List<Action> replacement, bool incudeCulledActions) {
			List<Unit> targetsToReturn;
			return IsValidMove(ref heuristic, unit, hex, gameState, ref replacement, incudeCulledActions, false, out targetsToReturn);
		}

		/// <summary>
		/// Succeeds when hex is not culled (or culls are ignored) and at least one target passes
		/// IsValidTargetForMove from hex. heuristic receives the best single-target score.
		/// replacement is appended to, not cleared, gaining one action per valid target for
		/// non-land units. On failure both are left untouched.
		/// </summary>
		protected virtual bool IsValidMove(ref double heuristic, Unit unit, Hex hex, GameState gameState, ref List<Action> replacement, bool incudeCulledActions, bool returnTargets, out List<Unit> targetsToReturn) {
			bool isCulled = false;
			targetsToReturn = null;
			if (incudeCulledActions || isCulledMove == null || !isCulledMove.TryGetValue(hex.id, out isCulled) || !isCulled) {
				List<Unit> targets = GetTargets(unit, gameState, hex);
				if (targets != null && targets.Count > 0) {
					bool foundValid = false;
					double heuristicScore = HeuristicInitialiseValue();
					for (int u = 0; u < targets.Count; u++) {
						if (IsValidTargetForMove(hex, targets[u].State(gameState).hex, targets[u], gameState)) {
							if (returnTargets) {
								if (targetsToReturn == null) {
									targetsToReturn = new List<Unit>(targets.Count);
								}
								targetsToReturn.Add(targets[u]);
							}
							foundValid = true;
							if (!unit.State(gameState).unitType.category.IsCategory(App.categories.land)) {
								if (replacement == null) {
									replacement = new List<Action>();
								}
								replacement.Add(GetMoveAndAttack(unit, hex, targets[u].State(gameState).hex, targets[u], gameState));
							}
							double score = GetAttackScoreHeuristicImprovement(unit, targets[u], gameState);
							if (ActionHeuristicIsBetter(score, heuristicScore)) {
								heuristicScore = score;
							}
						}
					}
					if (foundValid) {
						heuristic = heuristicScore;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Iterates the unit list of startingState under its reader lock, but reads strength and
		/// death from state, so starting-state units are judged by their condition in the evaluated
		/// state. The finally block releases the lock even if scoring throws.
		/// </summary>
		public override double EvaluateStateValue(GameState state, GameState startingState) {
			double evaluation = 0;
			// We use state because it decreases when things are in range - there's not a perfect way to do this anyway
			App.game.scenario.State(startingState).rwl.AcquireReaderLock(-1);
            try {
                IList<Unit> enemies = App.game.scenario.State(startingState).units;
                for (int i = 0; i < enemies.Count; i++) {
                    if (enemies[i].IsHostileToAlliance(team.alliance) && IgnoreDamageInScoreCalcs(enemies[i], state)) {
						// Multiplier if enemy unit can be attacked by unit from other attacking task
						evaluation += GetEnemyStrengthScore(enemies[i].State(state).strength, enemies[i], state) * GetCrossTeamCooperationMultiplier(enemies[i], state) * GetEnemyValueMultiplier(enemies[i], state);
                        // Dead units add the kill bonus on top of their strength score.
                        if (enemies[i].IsDead(state)) {
                            evaluation += GetEnemyUnitKilledBonus(enemies[i], state, weight);
                        }
                    }
                }
            } finally {
				App.game.scenario.State(startingState).rwl.ReleaseReaderLock();
            }

			return evaluation;
		}

		/// <summary>
		/// Offers an alternative-weapon attack when the unit can switch weapons and either was not
		/// idle or has efficiency above 80. The switch is applied to a simulated copy so damage
		/// uses the other weapon. A single target is used without a damage check. Returns null when
		/// nothing qualifies.
		/// </summary>
		public override List<Action> GetClosingActions(GameState gameState, Unit unit) {
			if (AbilitySwitch.CanUnitSwitch(unit, AbilitySwitch.types.weapon, gameState)) {
				if (!unit.WasIdle(gameState) || unit.State(gameState).efficiency > 80) {
					UnitType oppUnitType = unit.State(gameState).unitType.switchTypes[AbilitySwitch.types.weapon].unitType;
					List<Hex> targets = GameTargetting.GetUnitTargetsNullable(unit, oppUnitType, gameState, unit.State(gameState).hex, false, false);
					// Find target with maximum damage
					if (targets != null && targets.Count > 0) {
						Hex maxTarget = null;
						if (targets.Count > 1) {
							SimulatedGameState tempState = new SimulatedGameState(gameState);
							SwitchUnitTypeAction fakeSwitch = new SwitchUnitTypeAction(unit, oppUnitType, AbilitySwitch.types.weapon);
							fakeSwitch.Perform(tempState);
							int maxDmg = -1;
							for (int i = 0; i < targets.Count; i++) {
								Unit opp = GameTargetting.GetValidTargetOnHex(unit, targets[i], tempState);
								if (IsValidTarget(opp, gameState)) {
									List<List<int>> results = Combat.CalculateDamage(unit, opp, targets[i], false, 0, 0, true, tempState);
									// Index 4 of the first result row is read as damage. A
									// negative value throws instead of being skipped, and maxDmg
									// starting at -1 lets a zero-damage target still win.
									int dmg = results[0][4];
									if (dmg < 0) {
										throw new System.Exception("Negative damage in KillEnemy closing actions: " + unit.State(tempState).unitType.name + " firing at " + opp.State(tempState).unitType.name);
									} else if (dmg > maxDmg) {
										maxDmg = dmg;
										maxTarget = targets[i];
									}
								}
							}
						} else {
							maxTarget = targets[0];
						}
						if (maxTarget != null) {
							List<Action> replacement = new List<Action>(1);
							replacement.Add(new AlternativeWeaponAttack(unit, maxTarget, oppUnitType));
							return replacement;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only air teams get a bonus. It is 1.5 when any neighbour of the target's hex (or
		/// previous hex) holds, in its first unit slot, a unit of this alliance able to attack the
		/// target; otherwise it is 1.
		/// </summary>
		protected virtual double GetCrossTeamCooperationMultiplier(Unit target, GameState gameState) {
			if (team.category == App.categories.air) {
				Hex hex = target.State(gameState).hex;
				if (hex == null) {
					hex = target.State(gameState).prevHex;
				}
				if (hex != null) {
					Hex[] neighbours = hex.GetNeighboursArray();
					for (int i = 0; i < neighbours.Length; i++) {
						Unit unit = neighbours[i].State(gameState).units[0];
						if (unit != null && unit.alliance.id == team.alliance.id) {
							if (GameTargetting.CanUnitAttackTargetOnHex(unit, target, hex, gameState)) {
								return 1.5;
							}
						}
					}
				}
			}
			return 1;
		}

		protected virtual double GetEnemyStrengthScore(double strength, Unit target, GameState gameState) {
			return GetEnemyStrengthScoreStatic(strength, target, gameState, weight);
		}

		/// <summary>
		/// Lower enemy strength scores higher. Max strength is the difficulty-scaled static only
		/// for AI targets facing a human, else 100. Example with max 100, weight 1, strength 50:
		/// naval gives 1 - 0.5 = 0.5, other units (0.5 - 1)^2 = 0.25. Strength 0 gives 1 and 100
		/// gives 0 for both.
		/// </summary>
		public static double GetEnemyStrengthScoreStatic(double strength, Unit target, GameState gameState, double weight) {
			double hostileMaxStrength = 100;
			if (target.alliance.control == AllianceControl.type.ai && target.alliance.HasHumanOpponent()) {
				hostileMaxStrength = maxStrength;
			}
			if (target.State(gameState).unitType.category.IsCategory(App.categories.naval)) {
				return (1.0 - strength / hostileMaxStrength) * weight;
			}
			return ((strength / hostileMaxStrength - 1) * (strength / hostileMaxStrength - 1)) * weight;
		}

		/// <summary>
		/// Assumes one attack removes 70 strength. Example for a land target at 100 strength, max
		/// 100, weight 1, multipliers 1: score(30) - score(100) = 0.49. At 70 or less the target is
		/// treated as killed, so 50 strength gives 50 + (1 - 0.25) = 50.75.
		/// </summary>
		protected virtual double GetAttackScoreHeuristicImprovement(Unit unit, Unit target, GameState gameState) {
			double oppStrength = target.State(gameState).strength;
			if (oppStrength > 70) {
				return (GetEnemyStrengthScore(oppStrength - 70.0, target, gameState) - GetEnemyStrengthScore(oppStrength, target, gameState)) * GetCrossTeamCooperationMultiplier(target, gameState) * GetEnemyValueMultiplierNotStatic(target, gameState);
			} else {
				return GetEnemyUnitKilledBonus(target, gameState, weight) + (GetEnemyStrengthScore(0, target, gameState) - GetEnemyStrengthScore(oppStrength, target, gameState)) * GetCrossTeamCooperationMultiplier(target, gameState) * GetEnemyValueMultiplierNotStatic(target, gameState);
			}
		}

		/// <summary>
		/// Naval kills give 5, air units of class id 1 give 0.1 and all others 50, each times the
		/// value multiplier and weight.
		/// </summary>
		public static double GetEnemyUnitKilledBonus(Unit target, GameState gameState, double weight) {
			IReadOnlyUnitState state = target.State(gameState);
			if (state.unitType.category.IsCategory(App.categories.naval)) {
				return 5.0 * GetEnemyValueMultiplier(target, gameState) * weight;
			} else if (state.unitType.category.IsCategory(App.categories.air) && state.unitType.uClass.id == 1) {
				// There's a lot of fighters and (especially) interceptors so give these a lower multiplier else they swamp things
				return 0.1 * GetEnemyValueMultiplier(target, gameState) * weight;
			} else {
				return 50.0 * GetEnemyValueMultiplier(target, gameState) * weight;
			}
		}

		/// <summary>
		/// Virtual hook for the multiplier used in attack heuristics; EvaluateStateValue and the
		/// kill bonus call the static version directly.
		/// </summary>
		protected virtual double GetEnemyValueMultiplierNotStatic(Unit unit, GameState gameState) {
			return GetEnemyValueMultiplier(unit, gameState);
		}

		/// <summary>
		/// Air units take a multiplier by class id (1 gives 0.5, 7 gives 1.6, others 1.4); other
		/// units reuse StayAlive's friendly value. Any unit not under human control is then scaled
		/// by 0.8, so a non-human class 7 air unit gives 1.28.
		/// </summary>
		public static double GetEnemyValueMultiplier(Unit unit, GameState gameState) {
			double valueMultiplier = 1.0;
			IReadOnlyUnitState state = unit.State(gameState);
			if (state.unitType.category.IsCategory(App.categories.air)) {
				if (state.unitType.uClass.id == 1) {
					valueMultiplier = 0.5;
				} else if (state.unitType.uClass.id == 7) {
					valueMultiplier = 1.6;
				} else {
					valueMultiplier = 1.4;
				}
			} else {
				valueMultiplier = StayAlive.GetFriendlyValueMultiplier(unit, gameState, state);
			}
			if (unit.alliance.control != AllianceControl.type.human) {
				valueMultiplier *= 0.8;
			}
			return valueMultiplier;
		}
	}
}
