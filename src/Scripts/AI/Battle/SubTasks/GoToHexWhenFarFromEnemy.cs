/*
 * Moves a unit toward its target only while it stays far from enemies; a unit that is near an
 * enemy or not deployed gets no best action. The near distance is the larger of minDist and the
 * unit's range plus 3, and subclasses can override both the distance and the check itself. For
 * naval-category teams, a chosen move is dropped if any enemy could target the unit at its
 * destination.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;
using UnityEngine;
using Action = ActionsNamespace.Action;

namespace AITasks
{
	public class GoToHexWhenFarFromEnemy : GoToHex
	{
		/// <summary>
		/// At -1, Math.Max always picks range + 3. Example: range 4 gives 7, unless minDist is set
		/// to 10, which gives 10.
		/// </summary>
		protected int minDist = -1;
		
		public GoToHexWhenFarFromEnemy (double weight, Hex targetHex) : base(weight, targetHex, false)
		{
		}
		
		
		public GoToHexWhenFarFromEnemy (double weight, Hex targetHex, int minDist) : base(weight, targetHex, false)
		{
			this.minDist = minDist;
		}

		protected GoToHexWhenFarFromEnemy (double weight, Hex targetHex, bool continuousAdvance, Hex disembarkHex) : base(weight, targetHex, continuousAdvance, disembarkHex)
		{
		}
		
		
		public override void PreparePossibleActions (List<Action> actions, GameState gameState, Unit unit)
		{
			// Every branch that does not choose a move sets bestAction to null, so a choice made
			// for an earlier unit is not carried over.
			if (unit.IsDeployed (gameState)) {
				if (IsUnitFarFromEnemy (gameState, unit)) {
					bestAction = GoToHex.PrepareLongDistanceMove (actions, gameState, unit, GetMoveTarget(unit, gameState), noTruckMovesCloseToEnemyDistance);

					//Don't move if the move would enter into range of an enemy because we're getting close to the target location.
					if (bestAction != null && team.category == App.categories.naval)
                    {
						Hex newHex = ((AbstractSingleUnitMove) bestAction).GetHex(gameState);
						List<Unit> canAttackMe = GameTargetting.GetUnitTargetUnitsNullable(unit, gameState, newHex, false, true);
						if(canAttackMe != null && canAttackMe.Count > 0)
                        {
							bestAction = null;
                        }
					}
				} else {
					bestAction = null;
				}
			}	else {
				bestAction = null;
			}
		}

		protected virtual bool IsUnitFarFromEnemy(GameState gameState, Unit unit)
        {
			int nearDist = GetNearDist(gameState, unit);
			// A unit is far when the enemy distance reported from its current hex is at least
			// nearDist.
			return unit.GetDistanceToEnemy(gameState, unit.State(gameState).hex, false, nearDist, true, team.category) >= nearDist;
		}

		protected virtual int GetNearDist(GameState gameState, Unit unit)
        {
			return Math.Max(minDist, unit.State(gameState).unitType.stats.range + 3);
		}
	}
}
