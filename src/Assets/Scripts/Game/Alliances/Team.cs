using System.Collections.Generic;

public class Team
{
    public int id;
    public List<Alliance> alliances = new List<Alliance>();

    public Team(int id)
    {
        this.id = id;
    }

    public void AddAlliance(Alliance alliance)
    {
        if (alliance.team != null)
        {
            alliance.team.RemoveAlliance(alliance);
        }
        alliances.Add(alliance);
        alliance.team = this;
    }

    public void RemoveAlliance(Alliance alliance)
    {
        alliances.Remove(alliance);
        if (alliance.team == this)
        {
            alliance.team = null;
        }
    }
}
