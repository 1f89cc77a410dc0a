using System.Collections.Generic;

public class AITeam
{
    public int id;
    public string name = GeneralUI.emptyString;
    public Alliance alliance;
    public App.categories category = App.categories.land;
    public AITeamState state;
    public List<Unit> enemies = new List<Unit>();

    public AITeam(int id)
    {
        this.id = id;
        state = new AITeamState(this);
        state.task = new IdleTask(this);
    }

    public IReadOnlyAITeamState State(GameState gameState)
    {
        return gameState.GetAITeamState(this);
    }

    public IWritableAITeamState SetState(GameState gameState)
    {
        return gameState.SetAITeamState(this);
    }

    public AITask GetTask(GameState gameState)
    {
        return State(gameState).task;
    }

    public void SetTask(AITask task, GameState gameState)
    {
        if (task != null)
        {
            task.SetTeam(this);
        }
        SetState(gameState).task = task;
    }

    public void AddUnit(Unit unit)
    {
        AddUnit(unit, App.game.actualGameState);
    }

    public void AddUnit(Unit unit, GameState gameState)
    {
        if (unit == null)
        {
            return;
        }
        AITeam oldTeam = unit.State(gameState).team;
        if (oldTeam != null && oldTeam != this)
        {
            oldTeam.RemoveUnit(unit, gameState);
        }
        if (State(gameState).units.Count == 0)
        {
            category = (App.categories)unit.GetNonTransportType(gameState).category.id;
        }
        if (!State(gameState).units.Contains(unit))
        {
            SetState(gameState).units.Add(unit);
        }
        unit.SetState(gameState).team = this;
        if (alliance == null)
        {
            alliance = unit.faction.alliance;
        }
    }

    public void RemoveUnit(Unit unit)
    {
        RemoveUnit(unit, App.game.actualGameState);
    }

    public void RemoveUnit(Unit unit, GameState gameState)
    {
        SetState(gameState).units.Remove(unit);
        if (unit.State(gameState).team == this)
        {
            unit.SetState(gameState).team = null;
        }
    }

    public void InitialisePhase(GameState gameState)
    {
        enemies = GetEnemies(gameState);
    }

    public List<Unit> GetEnemies(GameState gameState)
    {
        List<Unit> units = new List<Unit>();
        if (alliance == null)
        {
            return units;
        }
        App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
        try
        {
            IList<Unit> allUnits = App.game.scenario.State(gameState).units;
            for (int i = 0; i < allUnits.Count; i++)
            {
                if (allUnits[i].faction.alliance.IsHostileToAlliance(alliance) && allUnits[i].IsAlive(gameState))
                {
                    units.Add(allUnits[i]);
                }
            }
        }
        finally
        {
            App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
        }
        return units;
    }

    public List<Unit> GetEnemies(GameState gameState, int range)
    {
        return GetEnemies(gameState, range, -1);
    }

    public List<Unit> GetEnemies(GameState gameState, int range, int category)
    {
        List<Unit> nearbyEnemies = new List<Unit>();
        if (alliance == null)
        {
            return nearbyEnemies;
        }
        Dictionary<int, bool> added = new Dictionary<int, bool>();
        IList<Unit> units = State(gameState).units;
        for (int i = 0; i < units.Count; i++)
        {
            if (!units[i].IsDeployed(gameState))
            {
                continue;
            }
            Unit nearestUnit;
            List<Unit> found = DistanceHelper.GetNearbyEnemies(gameState, units[i].State(gameState).hex, true, category >= 0, category >= 0 ? (App.categories)category : App.categories.land, alliance, range, out nearestUnit);
            for (int j = 0; j < found.Count; j++)
            {
                if (!added.ContainsKey(found[j].id))
                {
                    added[found[j].id] = true;
                    nearbyEnemies.Add(found[j]);
                }
            }
        }
        return nearbyEnemies;
    }
}
