using System.Collections.Generic;

public class AllianceStats
{
    // one entry per turn
    public List<int> resources = new List<int>();
    public List<int> unitsKilled = new List<int>();
    public List<int> unitsOwned = new List<int>();
    public List<int> territory = new List<int>();

    public int damageDone;
    public int damageTaken;
    public int casualties;
    public int kills;
    private int turnKills;

    public void AddDamageDone(int damage)
    {
        damageDone += damage;
    }

    public void AddDamageTaken(int damage)
    {
        damageTaken += damage;
    }

    public void AddCasualties(int count)
    {
        casualties += count;
    }

    public void AddKills(int count)
    {
        kills += count;
        turnKills += count;
    }

    public void UpdateStats(Alliance alliance)
    {
        // turns played before this game was loaded
        while (resources.Count < App.game.scenario.state.turn - 1)
        {
            resources.Add(0);
            unitsKilled.Add(0);
            unitsOwned.Add(0);
            territory.Add(0);
        }

        int allianceResources = 0;
        int allianceUnits = 0;
        foreach (Faction faction in alliance.factions)
        {
            allianceResources += faction.state.resources;
            foreach (Unit unit in faction.state.units)
            {
                if (!unit.IsDead())
                {
                    allianceUnits++;
                }
            }
        }

        int hexes = 0;
        for (int i = 0; i < App.game.scenario.hexes.Length; i++)
        {
            if (App.game.scenario.hexes[i].state.faction.alliance.id == alliance.id)
            {
                hexes++;
            }
        }

        resources.Add(allianceResources);
        unitsKilled.Add(turnKills);
        unitsOwned.Add(allianceUnits);
        territory.Add(hexes);
        turnKills = 0;
    }
}
