/*
 * Narrows an enemy-following task to enemies near a chosen hex: when a hex is set, it becomes the
 * search centre and an enemy counts as in range only within the task's range of it. Aircraft with
 * fuel also reject any enemy for which the turn-back count toward its hex is zero or less. With no
 * hex set, the base centre applies and only the fuel check filters enemies.
 */
using System.Collections.Generic;

namespace AITasks
{
    public class FollowEnemyNearHex : FollowEnemy
    {
        protected Hex targetHex;

        public FollowEnemyNearHex(double weight, int range, List<int> types, Hex hex) : base(weight, range, types)
        {
            targetHex = hex;
        }

        public FollowEnemyNearHex(double weight, int range, Dictionary<int, bool> types, Hex hex) : base(weight, range, types)
        {
            targetHex = hex;
        }

        public override SubTask GetLocalCopy()
        {
            // Besides the constructor arguments, the copy takes the team and the nearest-enemy
            // initialisation values.
            var copy = new FollowEnemyNearHex(this.weight, this.range, this.types, this.targetHex);
            copy.SetTeam(this.team);
            copy.CopyInitialisation(this.moveToNearest, this.moveToTeamNearest,
                this.bestActionToUnitDist, this.bestActionToTeamDist,
                this.nearestEnemyPerUnit, this.nearestTeamEnemy,
                this.nearestTeamEnemyUnit);
            return copy;
        }

        protected override Hex GetCentre(GameState gameState)
        {
            if (this.targetHex != null)
            {
                return this.targetHex;
            }

            return base.GetCentre(gameState);
        }

        protected override bool IsEnemyWithinRange(Unit unit, Unit enemy, GameState gameState)
        {
            if (GameSupplyAir.UnitIsAircraftWithFuel(unit, gameState) &&
                RefuelAndRepair.TurnsTillTurnBack(unit, unit.State(gameState).hex, gameState,
                    enemy.State(gameState).hex) <= 0)
            {
                return false;
            }

            // For example, with range 3, an enemy 4 hexes from targetHex is rejected and one 3
            // hexes away passes.
            return (targetHex == null || Map.GetHexDistance(targetHex, enemy.State(gameState).hex) <= this.range);
        }

        public Hex GetHex()
        {
            return targetHex;
        }
    
        /// <summary>
        /// Changing the hex alters both GetCentre and the range test on later calls.
        /// </summary>
        public void SetHex(Hex hex)
        {
            this.targetHex = hex;
        }
    }
}
