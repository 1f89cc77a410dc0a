/*
 * Each Specialisation pairs a SpecialisationType with a Faction. The two-argument constructor also
 * adds it to that faction's list, while Clone copies only faction and type, leaving the copy
 * unregistered with id -1.
 */
using System.Collections.Generic;

public class Specialisation
{
    public SpecialisationType type;
    /// <summary>
    /// -1 marks an id not yet set by AssignId.
    /// </summary>
    public int id = -1;
    public Faction faction;

    public Specialisation()
    {
    }

    public Specialisation(Faction faction, SpecialisationType type)
    {
        this.type = type;
        this.faction = faction;
        faction.specialisations.Add(this);
    }

    public Specialisation Clone()
    {
        Specialisation specialisation = new Specialisation();
        specialisation.faction = this.faction;
        specialisation.type = this.type;
        return specialisation;
    }

    public void AssignId(List<Faction> factions)
    {
        //Find unused ID
        int id = 0;
        // Each match bumps id and restarts the scan until a full pass finds no match; with
        // existing ids 0, 1, 3 this yields 2, the smallest unused id.
        bool idCheck = false;
        do
        {
            idCheck = false;
            foreach (Faction faction in factions)
            {
                foreach (Specialisation specialisation in faction.specialisations)
                {
                    if (specialisation.id == id)
                    {
                        idCheck = true;
                        id++;
                        break;
                    }
                }
                if (idCheck)
                {
                    break;
                }
            }
        } while (idCheck);
        this.id = id;
    }
}
