/*
 * Moves a unit straight to the target hex through a tunnel, without generating a path. It updates
 * the unit's hex and field slot and clears entrenchment on both hexes. It captures the destination
 * plus any neighbour whose field-0 unit has a tunnel type, updates fog of war and sets steps to
 * zero. Outside simulation it plays a warp animation and tells the UI. The action serialises as
 * code 13 with the unit and hex ids.
 */
using System.Collections.Generic;

namespace ActionsNamespace
{
    public class TunnelMoveAction : AbstractSingleUnitMove
    {
        public TunnelMoveAction(Unit unit, Hex hex) : base(unit, hex, ActionIds.action_tunnel)
        {
            delay = 2.0f;
        }

        public TunnelMoveAction(int unitId, int hexId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState), Map.GetHexById(hexId))
        {
        }

        public override List<int> ToIntList()
        {
            var list = new List<int> {13, unit.id, hex.id};
            return list;
        }

        public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
        {
            bool hidden = false;
            int field = unit.State(gameState).unitType.field;

            unit.State(gameState).hex.SetState(gameState).entrenchment = 0;
            // The starting hex is stored first, because later steps read prevHex to clear the old
            // slot, update fog and animate.
            unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
            unit.SetState(gameState).hex = hex;
            if (gameState.IsSimulated())
            {
                CheckForCutSupplyPaths((SimulatedGameState) gameState, hex);
            }
            unit.State(gameState).hex.SetState(gameState).entrenchment = 0;
            unit.State(gameState).prevHex.SetState(gameState).units[field] = null;
            unit.State(gameState).hex.SetState(gameState).units[field] = unit;

            // Get producable tunneler neighbouring tunnels
            // and captures hexes around it
            if (unit.CanCaptureHexes(gameState))
            {
                // The destination always joins the capture list, whatever stands on it.
                List<Hex> tunnelers = new List<Hex> {hex};
                Hex[] neighboursArray = hex.GetNeighboursArray();
                for (int i = 0; i < neighboursArray.Length; ++i)
                {
                    if ((neighboursArray[i].State(gameState).units[0] != null)
                        && (neighboursArray[i].State(gameState).units[0].State(gameState).unitType.tunnel))
                    {
                        tunnelers.Add(neighboursArray[i]);
                    }
                }
                GameTerritory.CaptureHexes(unit.faction, tunnelers, gameState);
            }

            // The unit type does not change here, so the same type is passed as both new and
            // previous.
            GameLOS.FoWChange(hex, unit.State(gameState).prevHex, unit, unit.State(gameState).unitType,
                unit.State(gameState).unitType, unit.alliance,
                gameState);

            unit.SetState(gameState).steps = 0;

            GameReactions.ClearReaction(gameState);

            if (!gameState.IsSimulated())
            {
                // Set visibility and update visuals if on human alliance's turn
                if (checkVisibility)
                {
                    // The returned flag becomes true if either end of the tunnel is visible to
                    // visibilityAlliance.
                    if (unit.State(gameState).prevHex.State(gameState).IsVisible(visibilityAlliance)) hidden = true;
                    if (unit.State(gameState).hex.State(gameState).IsVisible(visibilityAlliance)) hidden = true;
                }

                // The warp animation row holds the unit id, then the origin hex id, then the
                // destination hex id.
                List<List<int>> tempList = new List<List<int>>();
                tempList.Add(new List<int>());
                tempList[0].Add(unit.id);
                tempList[0].Add(unit.State(gameState).prevHex.id);
                tempList[0].Add(unit.State(gameState).hex.id);

                Map.GetAnimationControl().SetAnimationSequence(
                    AnimationControl.Types.warp,
                    !hidden,
                    tempList);
            }

            // UI Changes
            if (!gameState.IsSimulated())
                GeneralUI.gameUI.OnUnitTunnel(unit);

            GameTriggers.CheckTriggers(gameState, Trigger.events.move);

            return hidden;
        }
    }
}
