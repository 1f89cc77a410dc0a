/*
 * Steers team units to a target hex by way of a port. Units not marked embarked head for the port,
 * take an embark action once near it, and edge toward the coast when very near; embarked units
 * move straight to the target. The embarked map is keyed by unit id and is handed by reference to
 * every copy made by GetLocalCopy, so flags set by one copy are seen by all.
 * PreparePossibleActions fills bestAction, and IsPossibleAction then accepts only an action
 * equivalent to it for a unit that is not embarked. Scoring rewards hexes gained toward the
 * target, plus a flat bonus for embarked units.
 */
using System.Collections.Generic;
using UnityEngine;
using ActionsNamespace;

namespace AITasks
{
	public class GoToHexViaBoat : GoToHex
	{
		/// <summary>
		/// A unit id that is missing from this map counts as not embarked.
		/// </summary>
		Dictionary<int, bool> embarked;
		protected Hex port;
		
		public GoToHexViaBoat(double weight, Hex targetHex, Hex port) : this(weight, targetHex, port, new Dictionary<int, bool>())
		{
		}
		
		public GoToHexViaBoat (double weight, Hex targetHex, Hex port, Dictionary<int, bool> embarked) : base(weight, targetHex)
		{
			if (embarked == null)
				embarked = new Dictionary<int, bool>();
			this.port = port;
			this.embarked = embarked;
		}
		
		public override SubTask GetLocalCopy ()
		{
			// The same dictionary is passed on, so the copy and this task share embarked state.
			SubTask newTask = new GoToHexViaBoat (weight, targetHex, port, embarked);
			newTask.SetTeam (team);
			return newTask;
		}
		
		/// <summary>
		/// Marks every team unit whose type has transportNaval as embarked. Entries are only ever
		/// set to true here, so existing flags for other units are kept.
		/// </summary>
		public override void Initialise (GameState gameState)
		{
			IList<Unit> teamUnits = team.State (gameState).units;
			for (int i = 0; i < teamUnits.Count; i ++)
			{
				if (teamUnits [i].State (gameState).unitType.transportNaval)
				{
					embarked [teamUnits[i].id] = true;
				}
			}
		}

		public override List<Action> GetPreliminaryActions(GameState gameState, Unit unit)
		{
			// Returns null for undeployed units or those 5 or fewer hexes from an enemy, leaving
			// them to the normal action search; otherwise returns a one-item list with the chosen
			// move, or null if none was found.
			if (unit.IsDeployed(gameState) && unit.GetDistanceToEnemy(gameState) > 5) //if close to enemies go through other possible actions
			{
				List<Action> actions = ActionManager.GetAllPossibleActions(unit, gameState);
				PreparePossibleActions(actions, gameState, unit);
				if (bestAction != null)
				{
					List<Action> ret = new List<Action>();
					ret.Add(bestAction);
					return ret;
				}
			}
			return null;
		}
		
		public override void PreparePossibleActions (List<Action> actions, GameState gameState, Unit unit)
		{
			bestAction = null;
			
			// Embarked units go straight to the target. Others work in stages against the port:
			// within 15 hexes, the first EmbarkUnitAction in the list wins; within 5 with no
			// embark action, a coast move is tried; failing both, a long move to the port. For
			// example, a unit 8 hexes from the port with no embark action skips the coast step (8
			// is not below 5) and moves toward the port.
			if (embarked.ContainsKey (unit.id) && embarked[unit.id]) {
				bestAction = GoToHex.PrepareLongDistanceMove (actions, gameState, unit, targetHex, noTruckMovesCloseToEnemyDistance);
			}
			else
			{
				if (Map.GetHexDistance(unit.State(gameState).hex, port) < 15)
				{
					for (int i = 0; i < actions.Count; i ++)
					{
						if (actions [i] is EmbarkUnitAction)
						{
							bestAction = actions[i];
							break;
						}
					}
					if (bestAction == null && Map.GetHexDistance(unit.State(gameState).hex, port) < 5)
					{
						bestAction = MoveToCoast(actions, gameState, unit, noTruckMovesCloseToEnemyDistance);
					}
				}
				if (bestAction == null)
					bestAction = GoToHex.PrepareLongDistanceMove (actions, gameState, unit, port, noTruckMovesCloseToEnemyDistance);
			}
		}

		/// <summary>
		/// Returns the first single-unit move, in list order, whose destination has an embark hex.
		/// A TransportUnitAction is skipped if its destination is within the no-truck distance of
		/// an enemy. Returns null if the unit has no steps left or nothing qualifies.
		/// </summary>
		public static Action MoveToCoast(List<Action> actions, GameState gameState, Unit unit, int noTruckMovesCloseToEnemyDistance)
		{
			if (unit.State(gameState).steps <= 0)
			{
				return null;
			}
			Action bestCoastAction = null;
			for (int i = 0; i < actions.Count; i ++)
			{
				if (actions[i].isAbstractSingleUnitMove()) {
					AbstractSingleUnitMove move = (AbstractSingleUnitMove)actions[i];
					Hex newHex = move.GetHex(gameState);
					if ((!(actions[i] is TransportUnitAction)) || unit.GetDistanceToEnemy(gameState, newHex) > noTruckMovesCloseToEnemyDistance)
					{
						Hex coast = GameEmbark.GetOneUnitEmbark(unit, gameState, newHex);
						if (coast != null)
						{
							bestCoastAction = actions[i];
							break;
						}
					}
				}
			}

			return bestCoastAction;
		}

		public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic)
		{
			heuristic = 0;
			if (action.isAbstractSingleUnitMove()) {
				Unit unit = ((AbstractSingleUnitMove)action).GetUnit (gameState);
				// Embarked units use the base GoToHex rules. Others rely on bestAction, so
				// PreparePossibleActions must have run for this unit first.
				if (embarked.ContainsKey (unit.id) && embarked [unit.id]) {
					return base.IsPossibleAction (action, gameState, out heuristic);
				} else {
					if (bestAction != null && action.EquivalentTo (bestAction)) {
						AbstractSingleUnitMove aMove = (AbstractSingleUnitMove)action;
						if (action is EmbarkUnitAction) {
							// An embark action is scored as if the unit were already embarked, so
							// it gets the 50 bonus.
							heuristic = GetMoveScoreImprovement (unit.State(gameState).hex, aMove.GetHex (gameState), true);
						} else {
							heuristic = GetMoveScoreImprovement (unit.State(gameState).hex, aMove.GetHex (gameState), unit);
						}
						return true;
					}
				}
			}
			return false;
		}

		public override double EvaluateStateValue(GameState state, GameState startingState)
		{
			double ret = 0;
			
			IList<Unit> teamUnits = team.State (startingState).units;
			for (int i = 0; i < teamUnits.Count; i ++) {
				// Units not deployed in the evaluated state add nothing.
				if (teamUnits [i].IsDeployed (state)) {
					ret += GetMoveScoreImprovement (teamUnits [i].State (startingState).hex, teamUnits [i].State (state).hex, teamUnits[i]);
				}
			}
			
			return ret;
		}

		protected double GetMoveScoreImprovement(Hex startHex, Hex endHex, Unit unit)
		{
			return GetMoveScoreImprovement(startHex, endHex, embarked.ContainsKey (unit.id) && embarked [unit.id]);
		}
		
		protected double GetMoveScoreImprovement (Hex startHex, Hex endHex, bool unitEmbarked)
		{
			// Example: start 10 hexes from the target, end 7, weight 2 gives (10 - 7) * 2 = 6, or
			// 56 if embarked. A move away from the target scores negative.
			double ret = (Map.GetHexDistance (startHex, targetHex) - Map.GetHexDistance (endHex, targetHex)) * weight;
			if (unitEmbarked)
				ret += 50;
			return ret;
		}
		
		public Hex GetPort ()
		{
			return port;
		}
		
		public void SetPort (Hex port)
		{
			this.port = port;
		}
		
		/// <summary>
		/// Returns the shared map itself, not a copy, so changes made through it reach this task
		/// and all its copies.
		/// </summary>
		public Dictionary<int, bool> GetEmbarked ()
		{
			return embarked;
		}
		
		public void SetEmbarked (Dictionary<int, bool> embarked)
		{
			this.embarked = embarked;
		}
	}
}
