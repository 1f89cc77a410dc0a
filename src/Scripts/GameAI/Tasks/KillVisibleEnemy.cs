using ActionsNamespace;

namespace AITasks
{
    public class KillVisibleEnemy : KillEnemy
    {
        // The task will consider a unit valid if it was seen within this number of game-turns
        protected int memoryLength;

        public KillVisibleEnemy(double weight, int memoryLength) : base(weight)
        {
            this.memoryLength = memoryLength;
        }

        // constructor with default memoryLength of 2
        public KillVisibleEnemy(double weight) : this(weight, 2)
        {
        }

        public override SubTask GetLocalCopy()
        {
            KillVisibleEnemy task = new KillVisibleEnemy(this.weight, this.memoryLength);
            task.SetTeam(this.team);
            return task;
        }

        public bool isVisible(Unit unit, Alliance alliance, GameState gameState)
        {
            return KillVisibleEnemy.IsVisible(unit, alliance, gameState, memoryLength);
        }

        public static bool IsVisible(Unit unit, Alliance alliance, GameState gameState, int memoryLength = 2)
        {
            if (GameLOS.IsUnitVisible(unit, alliance, gameState))
            {
                return true;
            }
            else if (unit.State(gameState).lastSeenTurn[alliance.id] >= App.game.scenario.State(gameState).turn - memoryLength && !AbilitySubmarine.IsUnitDeployedSubmarine(unit, gameState))
            {
                return true;
            }
            else if (GameRadarLOS.IsUnitVisible(unit, alliance, gameState))
            {
                return true;
            }

            return false;
        }

        // task overrides IsValidTargetForMove to be based on the
        // visibility the team has to those units
        public override bool IsValidTargetForMove(Hex unitHex, Hex targetHex, Unit targetUnit, GameState gameState)
        {
            return this.IsValidTarget(targetUnit, gameState) && this.isVisible(targetUnit, this.team.alliance, gameState);
        }
    }
}
