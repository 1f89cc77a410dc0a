using System.Collections.Generic;

public class TeamManager
{
    public static Team GetTeamById(Game game, int id)
    {
        foreach (Team team in game.scenario.teams)
        {
            if (team.id == id)
            {
                return team;
            }
        }
        return null;
    }

    // the alliances of a team must follow each other in the phase order
    public static bool HasNonConsecutiveTeamMembers(Scenario scenario)
    {
        foreach (Team team in scenario.teams)
        {
            if (team.alliances.Count < 2)
            {
                continue;
            }
            int min = team.alliances[0].id;
            int max = team.alliances[0].id;
            foreach (Alliance alliance in team.alliances)
            {
                if (alliance.id < min) min = alliance.id;
                if (alliance.id > max) max = alliance.id;
            }
            if (max - min != team.alliances.Count - 1)
            {
                return true;
            }
        }
        return false;
    }
}
