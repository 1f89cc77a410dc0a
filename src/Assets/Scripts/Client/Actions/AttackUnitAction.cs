/*
 * Resolves an attack by one unit against a target hex, optionally as a special attack. Perform
 * pays any special-attack cost and starts a switchable weapon's cooldown. A zero-range bombing-run
 * unit is first moved onto the target hex, and the unit already in that hex's slot 1 is shifted to
 * a free neighbour. Perform then applies the assault entrenchment penalty, resolves combat and
 * spends one ap and all steps; outside simulations it drives the UI, animations, delay and combat
 * triggers. AIIgnore and IsAIPriority let the AI prune or favour candidate attacks, and SetDelay
 * derives the playback delay from the combat results.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class AttackUnitAction : Action, ISingleUnitAction, IActionAffectsLastAction, ICausesDamage, IAttackAction
	{
		//--------------------------------------------------------------------------------------------

		protected Hex hex;
		/// <summary>
		/// 0 is the plain attack. Values 2 and 3 carry extra resource costs in Perform, and
		/// GetTargetUnit logs an error for any nonzero value.
		/// </summary>
		protected int specialAttack;
		protected Unit unit;

		//----------------------------------------------------------------------------

		AttackUnitAction() : base(ActionIds.action_attack)
		{
			delay = 4f;
		}

		//----------------------------------------------------------------------------

		public AttackUnitAction(int unitId, int hexId, int specialAttack) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState),
		                                                                         Map.GetHexById(hexId), specialAttack) {}

		//----------------------------------------------------------------------------

		public AttackUnitAction(Unit unit, Hex hex, int specialAttack) : this()
		{
			this.unit = unit;
			this.hex = hex;
			this.specialAttack = specialAttack;
		}

		public Unit GetUnit(GameState gameState)
		{
			return unit;
		}

		//----------------------------------------------------------------------------

		public override List<int> ToIntList()
		{
			// Four entries are written: the constant, the unit id, the hex id and specialAttack;
			// the int constructor takes the last three in that order.
			List<int> list = new List<int>(3);

			list.Add(1);
			list.Add(unit.id);
			list.Add(hex.id);
			list.Add(specialAttack);

			return list;
		}

		public Unit GetTargetUnit(GameState gameState)
		{
			// The error is only logged; the lookup still runs and returns the standard target on
			// the hex.
			if (specialAttack != 0)
			{
				Debug.LogError("WARNGING: Using GetTargetUnit for non-standard attack. This could be unsafe");
			}
			return GameTargetting.GetValidTargetOnHex(GetUnit(gameState), GetHex(gameState), gameState);
		}

		public Hex GetHex(GameState gameState)
		{
			return hex;
		}

		public int GetSpecialAttack(GameState gameState)
		{
			return specialAttack;
		}

		//----------------------------------------------------------------------------

		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			// unitState is written directly below, so the bombing-run move and the ap and steps
			// changes all land in this game state.
			UnitState unitState = (UnitState)unit.SetState(gameState);
			bool      visible   = false;

			// specialAttack 2 costs a flat 5 resources and 3 costs the spec-ops price; other
			// values cost nothing here.
			if (specialAttack == 2)
				unit.faction.ConsumeResources(5, gameState);
			else if (specialAttack == 3)
				unit.faction.ConsumeResources(AbilitySpecOps.GetSpecOpsCost(), gameState);

			// check if this is a switchable weapon, and if this weapon is in attack mode, then pass the cost on
			if (AbilitySwitch.HasUnitTypeSwitchType(unit.State(gameState).originalType, AbilitySwitch.types.weapon) &&
			    unit.State(gameState).unitType == unit.State(gameState).originalType.switchTypes[AbilitySwitch.types.weapon].unitType)
			{
				unit.SetState(gameState).weaponCooldown =
					unit.State(gameState).originalType.switchTypes[AbilitySwitch.types.weapon].cooldown;
			}

			GameReactions.ClearReaction(gameState);

			// If unit is a bomber then move to target
			Unit transporter = null;
			// Only zero-range bombing-run units that are not already on the target hex move. This
			// relies on slot 1 of the target hex holding a unit, which is moved to the first
			// neighbour with an empty slot 1, or to the attacker's old hex if none is free.
			if (unitState.unitType.uClass.bombingRun && unitState.unitType.stats.range == 0 && unitState.hex.id != hex.id)
			{
				transporter = hex.State(gameState).units[1];
				Hex landingHex = unitState.hex;
				Hex[] neighbourHexes = hex.GetNeighboursArray();
				foreach (Hex neighbourHex in neighbourHexes)
				{
					if (neighbourHex.State(gameState).units[1] == null)
					{
						landingHex = neighbourHex;
						break;
					}
				}

				// Do the Teleport movement
				unitState.SetPrevHex(unitState.hex, gameState);
				// Both previous hexes are recorded before any hex changes: the attacker's old hex,
				// and the target hex for the displaced unit.
				transporter.SetState(gameState).SetPrevHex(hex, gameState);
				unitState.hex = hex;
				transporter.SetState(gameState).hex = landingHex;

				// The attacker's old slot is cleared before the displaced unit is placed, so if
				// that unit lands back in the same hex it is not wiped.
				unitState.prevHex.SetState(gameState).units[1] = null;

				hex.SetState(gameState).units[1] = unit;
				landingHex.SetState(gameState).units[1] = transporter;

				// Fog is updated once for each moved unit, with its own from and to hexes and an
				// unchanged type.
				GameLOS.FoWChange(hex, unitState.prevHex, unit,
				                  unitState.unitType, unitState.unitType, unit.alliance, gameState);

				GameLOS.FoWChange(landingHex, hex, transporter,
				                  transporter.State(gameState).unitType,
				                  transporter.State(gameState).unitType, transporter.alliance, gameState);

				GameLOS.UpdateUnitVisibility(unit, gameState);
				GameLOS.UpdateUnitVisibility(transporter, gameState);

				GameRadarLOS.UpdateUnitVisibility(unit, gameState);
				GameRadarLOS.UpdateUnitVisibility(transporter, gameState);
			}

			// Visibility is only worked out in the live game, so simulated attacks return false.
			// The target hex is checked first, then the attacker's hex, which after a bombing run
			// is the target hex too.
			if (!gameState.IsSimulated() && checkVisibility)
			{
				if (hex.State(gameState).IsVisible(visibilityAlliance))
				{
					visible = true;
				}
				else if (unitState.hex.State(gameState).IsVisible(visibilityAlliance))
				{
					visible = true;
				}
			}

			// Do the assault movement bonus
			bool assault = false;
			// An assault needs a zero-range unit whose category id is not 2, standing on an
			// entrenched hex; that hex loses 3 entrenchment. After a bombing run this is the
			// target hex.
			if (unitState.unitType.category.id != 2 && unitState.unitType.stats.range == 0)
			{
				if (unitState.hex.State(gameState).entrenchment > 0)
				{
					assault = true;
					GameEntrenchment.ChangeEntrenchment(unitState.hex, -3, gameState);
				}
			}

			// Resolve Combat
			List<List<int>> results = Combat.ResolveCombat(unit, null, hex, false, specialAttack, gameState);

			// One ap is spent and floored at 0, so 1 becomes 0 and 0 stays 0; steps are always
			// zeroed.
			unitState.ap = unitState.ap - 1;
			if (unitState.ap < 0)
			{
				unitState.ap = 0;
			}
			unitState.steps = 0;

			if (!gameState.IsSimulated())
			{
				GeneralUI.gameUI.OnUnitAttack(results, assault, false, specialAttack);
				// Without a bombing-run move this stays null, so the attack animation has no move
				// to follow. Otherwise the two paths hold a unit id, a from-hex id and a to-hex
				// id: one for the attacker onto the target, one for the displaced unit off it.
				AnimationSequence conquerorAnimation = null;
				if (transporter != null)
				{
					// set up the hero unit's animation
					var conquerorPath = new List<List<int>>();
					var path = new List<int>();
					path.Add(unit.id);
					path.Add(unit.state.prevHex.id);
					path.Add(hex.id);
					conquerorPath.Add(path);
					path = new List<int>();
					path.Add(transporter.id);
					path.Add(hex.id);
					path.Add(transporter.state.hex.id);
					conquerorPath.Add(path);
					conquerorAnimation = Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.move, !visible, new List<Unit>{unit, transporter}, conquerorPath);
				}
				// set up all of the combat animations
				Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.attack, !visible, results, conquerorAnimation);

				// Set any delays if visible
				if (visible)
				{
					// SetDelay only runs for visible attacks; otherwise delay keeps the value set
					// in the constructor.
					SetDelay(results);
				}

				// Here triggers are checked only outside simulations.
				GameTriggers.CheckTriggers(gameState, Trigger.events.combat, results);
			}

			return visible;
		}

		public override bool IsAIPriority(GameState gameState)
		{
			// Units of class id 4 whose type has staticFire are always a priority; every other
			// unit defers to the base rule.
			if (unit.State(gameState).unitType.uClass.id == 4)
			{
				if (unit.State(gameState).unitType.staticFire)
				{
					return true;
				}
			}

			return base.IsAIPriority(gameState);
		}

		/// <summary>
		/// Returning true drops this attack from the AI's candidates.
		/// </summary>
		public override bool AIIgnore(GameState gameState)
		{
			// Don't bother skirmishing if we can get a capture hex next to the target unit
			if (!hex.IsAdjacentTo(unit.State(gameState).hex))
			{
				// Only a target at strength 100 or more counts. Any unit hostile to the target's
				// alliance, on any layer of any hex next to the target, then makes this
				// non-adjacent attack skippable.
				Unit enemyUnit = GetTargetUnit(gameState);
				if (enemyUnit.State(gameState).strength >= 100)
				{
					Hex[] hexNeighbours = hex.GetNeighboursArray();
					foreach (Hex neighbourHex in hexNeighbours)
					{
						for (int layer = 0; layer < neighbourHex.State(gameState).units.Count; ++layer)
						{
							if (neighbourHex.State(gameState).units[layer] != null &&
							    neighbourHex.State(gameState).units[layer].IsHostileToAlliance(enemyUnit.alliance))
							{
								return true;
							}
						}
					}
				}
			}
			// During the AI's own simulated turn, only consider attacks that follow on from its last action
			if (unit.State(gameState).steps == 0 && gameState is SimulatedGameState)
			{
				GameState otherState;
				Action lastAction = ((SimulatedGameState) gameState).GetLastAction(out otherState);
				// otherState is the state the last action was recorded in; these checks apply only
				// when it is this state or its direct parent.
				if (otherState == gameState || otherState == ((SimulatedGameState) gameState).parent)
				{
					// A preceding move keeps this attack if this same unit made it, or if it ended
					// next to the target hex.
					if (lastAction is AbstractSingleUnitMove)
					{
						if (((AbstractSingleUnitMove) lastAction).GetUnit(otherState).id == unit.id)
						{
							return false;
						}
						if (hex.IsAdjacentTo(((AbstractSingleUnitMove) lastAction).GetHex(gameState)))
						{
							return false;
						}
					}
					else if (lastAction is AttackUnitAction)
					{
						// A preceding attack keeps this one if its target is still deployed and
						// stands next to this attack's target. Any exception while checking also
						// keeps it.
						try
						{
							var lastTarget = ((AttackUnitAction) lastAction).GetTargetUnit(otherState);
							if (lastTarget == null)
							{
								Debug.LogError("lastTarget == null (" + unit.State(gameState).unitType.name + ")");
								lastTarget = ((AttackUnitAction) lastAction).GetTargetUnit(otherState);
							}
							if (lastTarget.IsDeployed(gameState))
							{
								if (GetTargetUnit(gameState) == null)
								{
									Debug.LogError("GetTargetUnit(gameState) == null");
								}

								if (GetTargetUnit(gameState).State(gameState) == null)
								{
									Debug.LogError("GetTargetUnit(gameState).State(gameState) == null");
								}

								if (lastTarget.State(gameState).hex.IsAdjacentTo(GetTargetUnit(gameState).State(gameState).hex))
								{
									return false;
								}
							}
						}
						catch
						{
							return false;
						}
					}

					// Any other preceding action, or one that fails these tests, makes the AI
					// ignore this attack.
					return true;
				}
			}


			return base.AIIgnore(gameState);
		}

		/// <summary>
		/// Builds the playback delay from the combat result rows. Index 0 of a row is read as a
		/// unit id and index 3 as a hex id to turn toward, with -1 meaning none. When the first
		/// row's index 2 is not -1 and equals the second row's unit id, it marks a supporting unit.
		/// </summary>
		void SetDelay(List<List<int>> results)
		{
			// With counters enabled, a fixed delay of 1 replaces the whole calculation.
			if (Settings.enableCounters)
			{
				delay = 1f;
				return;
			}

			// This is a bit of a mess, but it seems to work
			delay = 0;
			// Each row past the first two adds one support pause, so 4 rows give 2 pauses.
			if (results.Count > 2)
			{
				delay = (results.Count - 2) * SequenceModelsAttack.GetSupportUnitPause();
			}

			float supportHit = 0;
			float supportUnitPause = SequenceModelsAttack.GetSupportUnitPause();

			Unit supportUnit = null;
			bool supportHasKilled = false;

			// With a support unit, its pause becomes the hit time of its combat effect against the
			// attacker, or 0 if it has none. Without a support unit the default support pause is
			// kept.
			if (results[0][2] != -1 && results[0][2] == results[1][0])
			{
				supportUnit = App.game.scenario.GetUnitById(results[0][2], App.game.actualGameState);

				// Account for support attack hit
				if (results[1][2] != -1 && App.map.effectManager.GetCombatEffect(supportUnit, unit, specialAttack) != null)
				{
					supportUnitPause = App.map.effectManager.GetCombatEffect(supportUnit, unit, specialAttack).hit;
				}
				else
				{
					supportUnitPause = 0;
				}

				// Account for support death
				if (results[1][6] != -1)
				{
					supportHasKilled = true;
				}
			}

			// The attacker's hit time against the support unit (null when there is none) feeds
			// GetMainUnitPause.
			if (App.map.effectManager.GetCombatEffect(unit, supportUnit, specialAttack) != null)
			{
				supportHit += App.map.effectManager.GetCombatEffect(unit, supportUnit, specialAttack).hit;
			}
			delay += supportUnitPause + SequenceModelsAttack.GetMainUnitPause(supportHit);

			// Work out time for rotation
			float rotationDelay = 0;
			// Keeps the longest turn any unit must make: the angle between its model's heading and
			// the direction to its hex, divided by the rotation speed times the unit's
			// rotateBonus.
			for (int i = 0; i < results.Count; i++)
			{
				Unit resultUnit = App.game.scenario.GetUnitById(results[i][0], App.game.actualGameState);
				if (resultUnit == null || results[i][3] == -1)
				{
					continue;
				}
				Hex rotateHex = Map.GetHexById(results[i][3]);
				// The abs and modulo steps fold the difference into 0 to 180 degrees. For headings
				// 10 and 350: 10 - 350 + 180 = -160, abs gives 160, 160 % 360 - 180 = -20, abs
				// gives 20.
				float rotateAngle =
					Mathf.Abs(
						Mathf.Abs(
							resultUnit.visuals.models.modelId[0].transform.rotation.eulerAngles.y -
							Quaternion.LookRotation(rotateHex.position - resultUnit.visuals.transform.position).eulerAngles
							        .y + 180f
						) % 360f - 180f);
				rotateAngle /= (AnimationControl.GetAnimRotationSpeed() * resultUnit.visuals.models.rotateBonus);
				if (rotateAngle > rotationDelay)
				{
					rotationDelay = rotateAngle;
				}
			}
			delay += rotationDelay;
			// Any rotation at all adds a further 0.5.
			if (rotationDelay > 0)
			{
				delay += 0.5f;
			}

			// Allow death delay on support deaths
			if (supportHasKilled || supportUnit != null && supportUnit.IsDead() || unit.IsDead())
			{
				// A kill by the support unit, or the death of the support unit or the attacker,
				// adds 2.
				delay += 2f;
			}

			// Account for ACTUAL speed setting
			delay += (2f - Settings.GetUnitAnimSpeed()) / 2f;
		}

		/// <summary>
		/// Two attacks are equivalent only if they share the same Unit and Hex objects and the same
		/// specialAttack.
		/// </summary>
		public override bool EquivalentTo(Action otherAction)
		{
			var otherAttackUnitAction = otherAction as AttackUnitAction;
			if (otherAttackUnitAction == null)
			{
				return false;
			}
			return base.EquivalentTo(otherAttackUnitAction) &&
			       Equals(unit, otherAttackUnitAction.unit) &&
			       Equals(hex, otherAttackUnitAction.hex) &&
			       specialAttack == otherAttackUnitAction.specialAttack;
		}

		/// <summary>
		/// Each field is folded in with multiply-by-397 and XOR; a null reference contributes 0,
		/// and unchecked lets overflow wrap.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = base.GetHashCode();
				hashCode = (hashCode * 397) ^ (unit != null ? unit.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (hex != null ? hex.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ specialAttack;
				return hashCode;
			}
		}
	}
}
