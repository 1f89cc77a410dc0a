/*
 * Scores naval units that produce land supply by how well their hex, or the destination of a
 * proposed move, sits beside allied land regions that consume supply. IsPossibleAction rates
 * single-unit moves through RegionHeuristic, summing over neighbours, while EvaluateStateValue
 * scores every deployed qualifying unit of the team in a state. Both can limit units to within
 * maxDistFromCentre of centreHex, and a null centre accepts any hex.
 */
using System;
using System.Collections.Generic;

namespace AITasks {
	
	public class ProvideCoastalSupply : SubTask {
		protected Hex centreHex;
		/// <summary>
		/// Hex radius around centreHex; the distance check against it is inclusive.
		/// </summary>
		protected int maxDistFromCentre = 3;

		public ProvideCoastalSupply(double weight) : base(weight) {

		}

		public ProvideCoastalSupply(double weight, Hex centreHex) : base(weight) {
			this.centreHex = centreHex;
		}

		public override bool IsPossibleAction(ActionsNamespace.Action action, GameState gameState, out double heuristic) {
			heuristic = 0.0;

			if (action.isAbstractSingleUnitMove()) {
				ActionsNamespace.AbstractSingleUnitMove move = (ActionsNamespace.AbstractSingleUnitMove)action;
				Unit unit = move.GetUnit(gameState);
				Hex destinationHex = move.GetHex(gameState);

				// A null centreHex skips the distance check entirely.
				if (centreHex == null || Map.GetHexDistance(centreHex, destinationHex) <= maxDistFromCentre) {
					if (unit.State(gameState).unitType.category.IsCategory(App.categories.naval)) {
						int supplyAmount = unit.GetSupplyProduction(App.categories.land, gameState);

						if (supplyAmount > 0) {
							Hex[] neighbours = destinationHex.GetNeighboursArray();
							bool producesFoundNeighbour = false;

							for (int i = 0; i < neighbours.Length; i++) {
								//for each neighbouring land hex that is allied and has a need for supply
								if (neighbours[i] != null && !neighbours[i].GetTerrainType().IsUnfrozenWater(gameState) && neighbours[i].State(gameState).faction.alliance.IsAlliedToAlliance(unit.faction.alliance)) {
									// Land hexes with no region have their coordinates logged and
									// are skipped rather than scored.
									if (neighbours[i].State(gameState).region == null) {
										UnityEngine.Debug.Log(neighbours[i].x+","+neighbours[i].y);
										continue;
									}

									int currentSpareCapacity = neighbours[i].State(gameState).region.SpareCapacity();

									// Only regions already over capacity and still consuming
									// count, so RegionHeuristic is always called here with
									// negative spare capacity; each qualifying neighbour adds its
									// own amount to the heuristic.
									if (currentSpareCapacity < 0 && neighbours[i].State(gameState).region.consumption > 0) {
										heuristic += RegionHeuristic(currentSpareCapacity, supplyAmount);
										producesFoundNeighbour = true;
									}
								}
							}

							if (producesFoundNeighbour) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Example: spare -3 with 5 supply gives 2 &gt; 0, so the full 100 * weight; spare -30 with
		/// 10 supply gives 80 * weight; spare -120 with 5 supply is clamped to 0.
		/// </summary>
		protected double RegionHeuristic(int currentSpareCapacity, int supplyProvided) {
			if (currentSpareCapacity > 0) {
				return 0;
			} else if (currentSpareCapacity + supplyProvided > 0) {
				//supplying this ship will fix the problem
				return 100.0 * weight;
			} else {
				//too little spare capacity
				return Math.Max(0,100 + currentSpareCapacity + supplyProvided) * weight;
			}
		}

		public override double EvaluateStateValue(GameState state, GameState startingState) {
			double value = 0;
			IList<Unit> units = team.State(state).units;
			for (int i = 0; i < units.Count; i++) {
				IReadOnlyUnitState unitState = units[i].State(state);
				int supplyAmount = units[i].GetSupplyProduction(App.categories.land, state);

				if (units[i].IsDeployed(state) && supplyAmount > 0 && unitState.unitType.category.IsCategory(App.categories.naval)) {
					if (centreHex == null || Map.GetHexDistance(centreHex, unitState.hex) <= maxDistFromCentre) {
						Hex[] neighbours = unitState.hex.GetNeighboursArray();
						bool producesFoundNeighbour = false;
						double bestHeuristic = 0.0;

						for (int n = 0; n < neighbours.Length; n++) {
							//for each neighbouring land hex that is allied and has a need for supply
							if (neighbours[n] != null && !neighbours[n].GetTerrainType().IsUnfrozenWater(state) && neighbours[n].State(state).faction.alliance.IsAlliedToAlliance(units[i].faction.alliance)) {
								if (neighbours[n].State(state).region == null) {
									UnityEngine.Debug.Log(neighbours[n].x + "," + neighbours[n].y);
									continue;
								}

								// Any consuming allied neighbour earns the 10 baseline added
								// below, even when its spare capacity already covers this unit's
								// supply.
								if (neighbours[n].State(state).region.consumption > 0) {
									producesFoundNeighbour = true;
									int currentSpareCapacity = neighbours[n].State(state).region.SpareCapacity();

									// Only the best neighbour counts, not a sum: spare -20 gives
									// 80, while spare from 0 up to just below the unit's supply
									// gives 100 and ends the search.
									if (currentSpareCapacity < supplyAmount) {
										if (currentSpareCapacity < 0) {
											bestHeuristic = Math.Max(bestHeuristic, 100.0 + currentSpareCapacity);
										} else {
											//found a region with negative supply currently, and able to fix it, max heuristic
											bestHeuristic = 100.0f;
											break;
										}
									}
								}
							}
						}

						if (producesFoundNeighbour) {
							// For example, a best heuristic of 80 adds 90 * weight for this unit.
							value += (10.0 + bestHeuristic) * weight;
						}
					}
				}
			}
			return value;
		}

		/// <summary>
		/// The target is centreHex; setting it to null removes the range restriction.
		/// </summary>
		public Hex GetTarget() {
			return centreHex;
		}

		public void SetTarget(Hex hex) {
			centreHex = hex;
		}
	}

}
