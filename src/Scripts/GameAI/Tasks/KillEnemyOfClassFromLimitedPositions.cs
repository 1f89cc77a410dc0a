using System;
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks
{
    public class KillEnemyOfClassFromLimitedPositions : KillEnemyFromLimitedPositions
    {
        protected List<int> types;
        public KillEnemyOfClassFromLimitedPositions(double weight, int memoryLength, List<int> types) : base(weight, memoryLength)
        {
            this.types = types;
        }

        // constructor with default memoryLength of 2
        public KillEnemyOfClassFromLimitedPositions(double weight, List<int> types) : this(weight, 2, types)
        {
        }

        public override SubTask GetLocalCopy()
        {
            KillEnemyOfClassFromLimitedPositions task = new KillEnemyOfClassFromLimitedPositions(this.weight, this.memoryLength, this.types);
            task.SetTeam(this.team);

            task.CopyInitialisation(this.ValidAttackPositions, this.UnitsInRangeOfOrigin, this.NearbyEnemies, this.OriginIds);

            return task;
        }

        public override bool IsValidTarget(Unit unit, GameState gameState)
        {
            if (types.Count > 0)
            {
                return types.Contains(unit.State(gameState).unitType.uClass.id) && base.IsValidTarget(unit, gameState);
            }
            return base.IsValidTarget(unit, gameState);
        }

        // add a new unit class id that is valid for this task
        // if none are given it will try to kill any enemy units
        public void AddUnitClass(int classId)
        {
            types.Add(classId);
        }

        // remove a unit class id that is valid for this task
        public void RemoveUnitClass(int classId)
        {
            types.Remove(classId);
        }

        // retrieve the list of valid unit class ids for this task
        public List<int> GetUnitClasses()
        {
            return this.types;
        }
    }
}
