/*
 * Steers minesweepers towards mines. IsPossibleAction favours mine clearing actions and moves or
 * swaps that end a minesweeper next to a mine, and EvaluateStateValue rewards destroyed or
 * weakened mines plus minesweepers left adjacent to a mine.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Action = ActionsNamespace.Action;
using ActionsNamespace;
using EnemyTasks;
	
namespace AITasks {
	public class ClearMines : SubTask {
	
		public ClearMines(double weight) : base(weight) {
			// Empty
		}
		
		public override bool IsPossibleAction(Action action, GameState gameState, out double heuristic) {
			
			if(action is MineClearingAction) {
				
				// 70 * weight, the same amount EvaluateStateValue awards for a weakened mine.
				heuristic = MineClearedScoreChange();
				return true;
				
			} else if(action.isAbstractSingleUnitMove()){
			
				AbstractSingleUnitMove asum = (AbstractSingleUnitMove)action;
				Unit unit = asum.GetUnit(gameState);
				
				if(unit.State(gameState).unitType.minesweeper) {
					Hex[] neighbours = asum.GetHex(gameState).GetNeighboursArray();
					for(int i = 0; i < neighbours.Length; i++) {
						// Only the first unit slot of each neighbour is checked, and only mines
						// visible to the sweeper's alliance count here.
						Unit unitOnTile = neighbours[i].State(gameState).units[0];
						if(unitOnTile != null && unitOnTile.State(gameState).unitType.uClass.mines && GameLOS.IsUnitVisible(unitOnTile, unit.alliance, gameState)) {
							heuristic = AdjacentToMinesBonus();
							return true;
						}
					}
				}
				
			}
			
			if(action is SwapUnitAction) {
			
				SwapUnitAction su = (SwapUnitAction)action;

				Unit firstUnit = su.GetUnit1(gameState);
				Hex firstHex = null;
				
				// The minesweeper ends on the other unit's hex, so unit 1 is tested at hex 2 and
				// unit 2 at hex 1; visibility is not checked in this branch.
				if(firstUnit.State(gameState).unitType.minesweeper) {
					firstHex = su.GetHex2(gameState);
				} else {
					firstUnit = su.GetUnit2(gameState);
					if(firstUnit.State(gameState).unitType.minesweeper) {
						firstHex = su.GetHex1(gameState);		
					}
				}
				
				if(firstHex != null) {
					Hex[] neighbours = firstHex.GetNeighboursArray();
					for(int i = 0; i < neighbours.Length; i++) {
						Unit unitOnTile = neighbours[i].State(gameState).units[0];
						if(unitOnTile != null && unitOnTile.State(gameState).unitType.uClass.mines) {
							heuristic = AdjacentToMinesBonus();
							return true;
						}
					}
				}
			}
			
			heuristic = 0;
			return false;
		}
		
		public override double EvaluateStateValue(GameState state, GameState startingState) {
			double ret = 0;
			
			// Mines are read from the scenario's unit list under its reader lock; -1 waits with no
			// timeout, and finally releases the lock even if scoring throws.
			App.game.scenario.State(startingState).rwl.AcquireReaderLock(-1);
			try {
				IList<Unit> mines = App.game.scenario.State(startingState).units;
				for(int i = 0; i < mines.Count; i++) {
					if(mines[i].State(state).unitType.uClass.mines) {
						// A destroyed mine scores 140 * weight; a mine that lost at least 50
						// strength scores 70 * weight, so with weight 1 a mine going from 100 to
						// 50 adds 70.
						if(!mines[i].IsAlive(state)) {
							ret += MineClearedScoreChange() * 2;
						} else if(mines[i].State(state).strength <= mines[i].State(startingState).strength - 50) {
							ret += MineClearedScoreChange ();
						}
					}
				}
			} finally {
				App.game.scenario.State(startingState).rwl.ReleaseReaderLock();
			}
			
			IList<Unit> allUnits = team.State(state).units;
			for(int i = 0; i < allUnits.Count; i++) {
				if(allUnits[i].IsDeployed(state) && allUnits[i].State(state).unitType.minesweeper) {
					Hex[] neighbours = allUnits[i].State(state).hex.GetNeighboursArray();
					for(int j = 0; j < neighbours.Length; j++) {
						Unit unitOnTile = neighbours[j].State(state).units[0];
						if(unitOnTile != null && unitOnTile.State(state).unitType.uClass.mines) {
							ret += AdjacentToMinesBonus();
							// Stops after the first adjacent mine, so each sweeper adds 20 *
							// weight at most once.
							break;
						}
					}
				}
			}
			
			return ret;
		}
		
		protected double MineClearedScoreChange() {
			return 70 * weight;
		}
		
		protected double AdjacentToMinesBonus() {
			return 20 * weight;
		}		
	}
}
