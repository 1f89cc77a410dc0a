/*
 * Holds the state of one campaign: its alliances, factions, units, commanders, cores, named
 * integer variables and position in the branch sequence. Lookups scan the lists in order and
 * return the first match, or null when nothing matches. New factions get an id one above the
 * highest existing id. Exit leaves the campaign and returns to the menu scene.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class Campaign {

    public string fileName = GeneralUI.emptyString;
    public string mod;
    public Content content;

    /// <summary>
    /// Picks the content folder for official campaigns, the mod folder when an active mod has
    /// unique scenarios, and otherwise the documents folder.
    /// </summary>
    public static string GetDefaultRoot(bool official) {
        if (official) {
            return App.contentFolder;
        }
        else if (App.mod != null && App.mod.uniqueScenarios) {
            return App.mod.folder;
        }
        else {
            return App.docsFolder;
        }
    }

    /// <summary>
    /// Follows the same order as GetDefaultRoot, e.g. an unofficial campaign without such a mod
    /// resolves to the documents folder + "Campaigns/" + fileName + "/".
    /// </summary>
    public string GetFullPath() {
        if (official) {
            return App.contentFolder + "Campaigns/" + this.fileName + "/";
        }
        else if (App.mod != null && App.mod.uniqueScenarios) {
            return App.mod.folder + "Campaigns/" + this.fileName + "/";
        }
        else {
            return App.docsFolder + "Campaigns/" + this.fileName + "/";
        }
    }

    public bool official = false;
    public string importedVersion = GeneralUI.emptyString;

    public CampaignDefinition definition;
    public ImportableCore importedCore;

    public Faction mainFaction;

    public List<UnitType> disabledUnitTypes;
    /// <summary>
    /// Holds one flag per entry of App.unitCategories, sized when the object is created.
    /// </summary>
    public bool[] disabledCategories = new bool[App.unitCategories.Count];

    // the main alliance of the player faction
    public Alliance playerAlliance;

    // the neutral alliance
    public Alliance neutralAlliance {
        // Read from index 1, so alliances needs at least two entries or the list indexer throws.
        get { return this.alliances[1]; }
    }
    // the no mans alliance
    public Alliance noMansAlliance {
        // Read from index 0 of alliances.
        get { return this.alliances[0]; }
    }
    public List<Alliance> alliances = new List<Alliance>();
    public List<Faction> factions = new List<Faction>();
    public List<Unit> units = new List<Unit>();
    public List<Commander> commanders = new List<Commander>();
    public List<Core> cores = new List<Core>();

    public Date startDate = new Date(1, 1, 1940);
    public Date endDate = new Date(1, 1, 1945);
    public Date currentDate = new Date(1, 1, 1940);

    public CampaignBranch branch;
    public int branchId = 0;
    public int prevBranch = -1;

    public int scenarioId = -1;

    /// <summary>
    /// Named integer values stored with the campaign; SetVariable and GetVariable read and write
    /// them.
    /// </summary>
    public Dictionary<string, int> variables = new Dictionary<string, int>();


    // used to keep track of campaign difficulty to allow unsetting difficulty unlocks
    public int previousDifficulty = 0;



    public bool IsStartingBranch() {
        // False when there is no definition, whatever the branch is.
        if (this.definition != null && this.definition.startingBranch == this.branch) {
            return true;
        }
        return false;
    }

    public Core GetCoreByName(string name) {
        foreach (Core core in this.cores) {
            if (core.name == name) {
                return core;
            }
        }
        return null;
    }
    public Core GetPlayerCore() {
        if (this.cores.Count == 0) {
            return null;
        }
        // Returns the first core in the list, or null when the list is empty.
        return this.cores[0];
    }

    public bool UseImportedCore() {
        return this.importedCore != null;
    }

    /// <summary>
    /// Inserts a new name or overwrites an existing one, so repeated sets never throw.
    /// </summary>
    public void SetVariable(string name, int val) {
        if (this.variables.ContainsKey(name)) {
            this.variables[name] = val;
        }
        else {
            this.variables.Add(name, val);
        }
    }

    /// <summary>
    /// A missing name returns 0, which looks the same as a variable set to 0.
    /// </summary>
    public int GetVariable(string name) {
        if (this.variables.ContainsKey(name)) {
            return this.variables[name];
        }
        return 0;
    }

    public Alliance GetAllianceById(int id) {
        foreach (Alliance alliance in this.alliances) {
            if (alliance.id == id) {
                return alliance;
            }
        }
        return null;
    }

    public Alliance GetAllianceByName(string aName) {
        foreach (Alliance alliance in this.alliances) {
            if (alliance.name == aName) {
                return alliance;
            }
        }
        return null;
    }


    public Campaign() {}

    public Campaign(bool withHeader) {
        if (withHeader) {
            this.definition = new CampaignDefinition();
        }
    }

    public Campaign(string fileName, bool official) {
        this.fileName = fileName;
        this.official = official;
    }

    /// <summary>
    /// Returns the highest id plus one, e.g. ids 0, 3 and 1 give 4; an empty list gives 0. Gaps are
    /// never reused.
    /// </summary>
    public int AssignNextFactionId() {
        int freeId = 0;
        for (int i = 0; i < this.factions.Count; i++) {
            if (this.factions[i].id >= freeId) {
                freeId = this.factions[i].id + 1;
            }
        }
        return freeId;
    }


    public Faction AddFaction(FactionType factionType, Alliance alliance) {
        // The id is taken before the faction is added, so the new faction does not count toward
        // it.
        int id = this.AssignNextFactionId();
        Faction faction = new Faction(id, factionType);
        this.factions.Add(faction);
        faction.SetAlliance(alliance);

        return faction;
    }


    public Faction GetFactionById(int id) {
        for (int i = 0; i < this.factions.Count; i++) {
            if (this.factions[i].id == id) {
                return this.factions[i];
            }
        }
        return null;
    }

    public Faction GetFactionByType(FactionType type) {
        for (int i = 0; i < this.factions.Count; i++) {
            if (this.factions[i].factionType == type) {
                return this.factions[i];
            }
        }
        return null;
    }

    public Faction GetFactionByName(string factionName) {
        for (int i = 0; i < this.factions.Count; i++) {
            // Matches on the faction type's name and returns the first faction that matches.
            if (this.factions[i].factionType.name == factionName) {
                return this.factions[i];
            }
        }
        return null;
    }


    public Unit GetUnitById(int id) {
        foreach (Unit unit in this.units) {
            if (unit.id == id) {
                return unit;
            }
        }
        return null;
    }

    public Commander GetCommanderById(int id) {
        foreach (Commander commander in this.commanders) {
            if (commander.id == id) {
                return commander;
            }
        }
        return null;
    }

    public Commander GetCommanderByType(CommanderType commanderType) {
        foreach (Commander commander in this.commanders) {
            if (commander.type == commanderType) {
                return commander;
            }
        }
        return null;
    }

    /// <summary>
    /// Switches the music to the menu playlist, sets the app to menu mode and loads the Menu scene.
    /// </summary>
    public void Exit() {
        Debug.Log("exit campaign");

        MusicPlayer.StartPlayList(new string[] { "menu" });

        App.mode = App.modes.menu;
        Application.LoadLevel("Menu");
    }
}
