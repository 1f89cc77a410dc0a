/*
 * Restricts the limited-positions kill task to attacks whose attacking unit stands within a set
 * hex distance of a centre hex. The range test runs first and the inherited target rules decide
 * the rest. Both centre and range can be changed after construction.
 */
using ActionsNamespace;

namespace AITasks
{
    public class KillEnemyFromLimitedPositionsNearHex : KillEnemyFromLimitedPositions
    {
        protected Hex centreHex;
        protected int range;
        public KillEnemyFromLimitedPositionsNearHex(double weight, Hex targetHex, int range) : base(weight)
        {
            this.centreHex = targetHex;
            this.range = range;
        }

        public override SubTask GetLocalCopy()
        {
            // The copy carries centre, range, weight, team, and the cached attack positions,
            // in-range units, nearby enemies and origin ids, so it starts with the same cached
            // data.
            KillEnemyFromLimitedPositionsNearHex task = new KillEnemyFromLimitedPositionsNearHex(this.weight, this.centreHex, range);
            task.SetTeam(this.team);

            task.CopyInitialisation(this.ValidAttackPositions, this.UnitsInRangeOfOrigin, this.NearbyEnemies, this.OriginIds);

            return task;
        }

        public override bool IsValidTargetFromLimitedPositions(IAttackAction attack, GameState gameState)
        {
            return this.IsValidTargetForMove(attack.GetUnit(gameState).State(gameState).hex, attack.GetHex(gameState), attack.GetTargetUnit(gameState), gameState);
        }

        public override bool IsValidTargetForMove(Hex unitHex, Hex targetHex, Unit targetUnit, GameState gameState)
        {
            // Distance is measured from the attacking unit's hex to the centre, not from the
            // target. With range 3, a unit 4 hexes out is rejected. A null target hex skips the
            // test.
            if (targetHex != null && Map.GetHexDistance(unitHex, centreHex) > range)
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
