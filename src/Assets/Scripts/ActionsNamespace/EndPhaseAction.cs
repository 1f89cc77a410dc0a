/*
 * Ends the current phase by passing the game state to the scenario controller, and always returns
 * false as its visibility result. For a simulated state it first sizes the hex state dictionary to
 * the scenario's hex count, and afterwards clears the pending end-turn flag. For the live state it
 * forces a full garbage collection once the phase has ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace {
    public class EndPhaseAction : Action {
        public EndPhaseAction() : base(ActionIds.action_turn) {
            delay = 0.0f;
        }

        public override List<int> ToIntList() {
            List<int> list = new List<int>();
            list.Add(100);
            return list;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance) {
            if (!gameState.IsSimulated()) {
            } else {
                ((SimulatedGameState) gameState).InitialiseHexStateDictionary( App.game.scenario.hexes.Length);
            }

            App.scenarioController.EndPhase(gameState);

            if (!gameState.IsSimulated()) {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            } else {
                if (((SimulatedGameState) gameState).endTurnActionRequired) {
                    ((SimulatedGameState) gameState).endTurnActionRequired = false;
                }
            }
            return false;
        }
    }
}
