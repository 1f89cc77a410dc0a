/*
 * Scores a game state by how much damage the team's units would take from enemies able to reach
 * them, and rewards the strength they keep. The enemy list is gathered once in Initialise and
 * reused by every EvaluateStateValue call, so Initialise must run first. Units with class id 13
 * get an extra distance penalty and count double.
 */
using System;
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks
{
	public class KeepOutOfRange : SubTask
	{
		private const int hexesOutOfRangeThatCarriersShouldAvoid = 10;
		private List<Unit> nearbyEnemies;

		public KeepOutOfRange(double weight) : base(weight)
		{
		}

		public override void Initialise (GameState gameState)
		{
			nearbyEnemies = team.GetEnemies(gameState, 20, (int)team.category);
			base.Initialise (gameState);
		}

		public override double EvaluateStateValue(GameState state, GameState startingState)
		{
			SimulatedGameState simulatedState = new SimulatedGameState(state);
			System.Collections.Generic.IList<Unit> units = team.State(startingState).units;
			double ret = 0d;
			for (int i = 0; i < units.Count; ++i)
			{
				double damaged = 0d;
				if (units[i].IsDeployed(state))
				{
					for (int j = 0; j < nearbyEnemies.Count; j++)
					{
						if (nearbyEnemies[j].IsDeployed(state) && GameTargetting.CanUnitAttackTargetOnHex(nearbyEnemies[j], units[i], units[i].State(state).hex, state, true))
						{
							// Hex distance minus the enemy's range: at distance 5 with range 3
							// this is 2, so only values of 0 or less mean the unit is within
							// reach.
							int num = Map.GetHexDistance(units[i].State(state).hex, nearbyEnemies[j].State(state).hex) - nearbyEnemies[j].State(state).unitType.stats.range;
							if (num <= 0)
							{
								List<List<int>> list = Combat.CalculateDamage(nearbyEnemies[j], units[i], units[i].State(state).hex, false, 0, 0, true, simulatedState);
								if (list[0][2] > -1)
								{
									int num2 = list[0][4];
									if (num2 < 0)
									{
										throw new Exception("Negative damage in KeepOutOfRange");
									}
									damaged += (double)num2;
								}
							}
							if (num < hexesOutOfRangeThatCarriersShouldAvoid && units[i].State(state).unitType.uClass.id == 13)
							{
								// For a class-13 unit, num 2 adds (10 - 2) * 20 = 160, which the
								// cap below cuts to 100.
								damaged += (double)(hexesOutOfRangeThatCarriersShouldAvoid - num) * 20.0;
							}
						}
						// Damage per unit is capped at 100, and the remaining enemies are skipped
						// once it is exceeded.
						if (damaged > 100.0)
						{
							damaged = 100.0;
							break;
						}
					}
				}
				else if (units[i].IsDead(state))
				{
					damaged += 100.0;
				}
				double multiplier = 1d;
				if (units[i].State(state).unitType.uClass.id == 13)
				{
					multiplier = 2d;
				}
				// Kept strength is the starting strength minus damage, floored at 0, so a dead
				// unit's 100 can zero it.
				ret += StayAlive.GetFriendlyStrengthScore(Math.Max(0.0, units[i].State(startingState).strength - damaged), 1.0, units[i], startingState) * multiplier;
			}
			return ret * weight;
		}
	}
}
