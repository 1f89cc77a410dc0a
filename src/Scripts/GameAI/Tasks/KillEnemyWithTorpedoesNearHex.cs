/*
 * Narrows a torpedo kill task so that a move counts toward an attack only when the moving unit's
 * hex lies within range of a centre hex; otherwise the inherited torpedo check decides. Copies
 * carry the capital-ship and torpedo flags, the team and the inherited cached attack data.
 */
using ActionsNamespace;

namespace AITasks
{
    public class KillEnemyWithTorpedoesNearHex : KillEnemyWithTorpedoes
    {
        
        protected Hex centreHex;
        protected int range;
        public KillEnemyWithTorpedoesNearHex(double weight, Hex targetHex, int range) : base(weight)
        {
            this.centreHex = targetHex;
            this.range = range;
        }

        public KillEnemyWithTorpedoesNearHex(double weight, bool onlyCapitalShips, bool hasTorpedoes, Hex targetHex, int range) : base(weight, onlyCapitalShips, hasTorpedoes)
        {
            this.centreHex = targetHex;
            this.range = range;
        }

        public override SubTask GetLocalCopy()
        {
            KillEnemyWithTorpedoesNearHex task = new KillEnemyWithTorpedoesNearHex(this.weight, this.onlyCapitalShips, this.teamHasTorpedoes, this.centreHex, this.range);
            task.SetTeam(this.team);

            task.CopyInitialisation(this.ValidAttackPositions, this.UnitsInRangeOfOrigin, this.NearbyEnemies, this.OriginIds);

            return task;
        }

        public override bool IsValidTargetForMove(Hex unitHex, Hex targetHex, Unit targetUnit, GameState gameState)
        {
            // The distance test runs only when a target hex is given, so a null target hex leaves
            // the decision to the base check alone. The hex measured against the centre is the
            // unit's own hex, not the target's.
            if (targetHex != null && Map.GetHexDistance(unitHex, this.centreHex) > range)
            {
                return false;
            }
            return base.IsValidTargetForMove(unitHex, targetHex, targetUnit, gameState);
        }

        public void SetRange(int range)
        {
            this.range = range;
        }

        public void SetTarget(Hex hex)
        {
            this.centreHex = hex;
        }

        public Hex GetTarget()
        {
            return this.centreHex;
        }

        public int GetRange()
        {
            return this.range;
        }
    }
}
