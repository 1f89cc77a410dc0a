/*
 * Flips the base capture-point task to the other side: key hexes count when an alliance hostile to
 * AI.AIAlliance holds them, and the base heuristic is negated.
 */
using ActionsNamespace;
using AITasks;

namespace EnemyTasks
{
    /// <summary>
    /// Move units to capture capture points.
    /// </summary>
    public class ProtectCapturePoints : AITasks.ProtectCapturePoints
    {
        public ProtectCapturePoints(double weight) : base(weight) { }

        protected override double GetHeuristic(Hex hex, GameState gameState)
        {
            return 0 - base.GetHeuristic(hex, gameState);
        }

        public override bool KeyHexQualifyingCondition(Hex hex, GameState gameState)
        {
            // A qualifying hex must also be a key hex for the AI alliance.
            return hex.State(gameState).faction.alliance.IsHostileToAlliance(AI.AIAlliance) &&
                hex.IsKeyHex(gameState, AI.AIAlliance);
        }

        public override bool KeyHexAchievedCondition(Hex hex, GameState gameState)
        {
            return hex.State(gameState).faction.alliance.IsHostileToAlliance(AI.AIAlliance);
        }
    }
}
