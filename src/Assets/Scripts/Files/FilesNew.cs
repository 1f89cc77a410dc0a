/*
 * Sets up a fresh single-player scenario or campaign inside the global App.game, and builds
 * autosave file names. NewScenario and NewCampaign both start from CreateDefaultAlliances, which
 * copies the app-wide alliance templates. They then set control, factions, teams and structures in
 * place on shared static state (App.game, AI, Hexes and Localisation). GetAutoSaveName reads the
 * current campaign, scenario turn and settings to build a file name ending in the save extension.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class FilesNew
{
    public static void NewScenario(TerrainType defaultTerrain)
    {
        Localisation.NewScenario();
        App.game.version = App.version;
        App.game.gameType = App.gameTypes.SP;
        App.game.scenario.state.turn = 0;
        App.game.scenario.state.date = new Date(1f, 1, 1941);

        //Create the default alliances
        App.game.scenario.alliances = FilesNew.CreateDefaultAlliances();
        // Alliance id 2 becomes the player, current and starting alliance, so a template with that
        // id must exist.
        App.game.scenario.playerAlliance = App.game.scenario.GetAllianceById(2);
        App.game.scenario.state.currentAlliance = App.game.scenario.GetAllianceById(2);
        App.game.scenario.startingAlliance = App.game.scenario.GetAllianceById(2);

        //Default alliances are set to AI and resources are at 0
        foreach(Alliance alliance in App.game.scenario.alliances)
        {
            alliance.control = AllianceControl.type.ai;
            alliance.resources = 0;
            alliance.income = 0;
        }

        // Friend and foe links are set in their own pass, after every alliance has been reset to
        // AI with zero resources.
        foreach(Alliance alliance in App.game.scenario.alliances)
        {
            alliance.SetFriendsAndFoes(App.game);
        }

        //Setup No-mans land
        Faction nomansLand = new Faction(App.game.scenario.AssignNextFactionId(), App.noMansLand);
        // No-man's land joins whichever alliance comes first in the copied list.
        nomansLand.SetAlliance(App.game.scenario.alliances[0]);
        App.game.scenario.factions.Add(nomansLand);

        //Set active alliance to the player
        App.game.scenario.GetAllianceById(2).control = AllianceControl.type.human;
        App.game.scenario.GetAllianceById(2).facing = 1;

        //Create default teams
        for (int i = 0; i < 4; i++)
        {
            // Four teams are created, with ids 0 to 3.
            App.game.scenario.teams.Add(new Team(i));
        }

        //New map
        int width = App.game.scenario.mapHexWidth;
        int height = App.game.scenario.mapHexHeight;
        App.game.scenario.map = new Map(width, height);
        App.game.scenario.map.Init();
        Hexes.Init(width, height);

        //Apply default terrain to all hexes
        if (defaultTerrain != null)
        {
            for (int i = 0; i < App.game.scenario.hexes.Length; i++)
            {
                // The int overload of Random.Range excludes its upper bound, so a terrain with 3
                // variations gets index 0, 1 or 2. When defaultTerrain is null, hexes keep
                // whatever Init gave them.
                App.game.scenario.hexes[i].SetTerrainType(defaultTerrain, UnityEngine.Random.Range(0, defaultTerrain.variations));
            }
        }

        //Create the AI manager
        AI.teams = new List<AITeam>();
        // AI.teams was just replaced with an empty list, so each new team can be addressed by i.
        // Names run from "<text> 1" to "<text> 16" because of i + 1.
        for(int i = 0; i < 16; i++)
        {
            AI.AddTeam();
            AI.teams[i].name = Localisation.GetLocalText("editor_ai_team") + " " + (i + 1);
        }

        //Set up the turn 0 ScenarioState
        App.game.scenario.SetState(App.game.actualGameState).weather = 0;

        App.game.scenario.map.Create();

        foreach(Alliance alliance in App.game.scenario.alliances)
        {
            alliance.BuildUnitPlates();
        }

        //Create the root folder
        App.game.scenario.folders.Add(new TriggerFolder( 0, "_root"));
    }

    /// <summary>
    /// Alliances are addressed by position 0 to 3, so App.alliances must hold at least four
    /// templates, or indexing throws.
    /// </summary>
    public static void NewCampaign()
    {
        Localisation.NewCampaign();

        Debug.Log("NEW CAMPAIGN");

        App.game.version = App.version;
        App.game.gameType = App.gameTypes.SP;

        App.game.campaign.definition = new CampaignDefinition();

        // Every branch and scenario below is created through this actions object for the same
        // campaign.
        CampaignEditorActions actions = new CampaignEditorActions(App.game.campaign);


        //Create the default alliances
        App.game.campaign.alliances = FilesNew.CreateDefaultAlliances();

        //Default alliances are set to AI
        App.game.campaign.alliances[0].control = AllianceControl.type.ai;
        App.game.campaign.alliances[1].control = AllianceControl.type.ai;
        App.game.campaign.alliances[2].control = AllianceControl.type.human;
        App.game.campaign.alliances[3].control = AllianceControl.type.ai;

        //Set the active alliance to the player
        App.game.campaign.playerAlliance = App.game.campaign.alliances[2];

        //Setup No-mans land
        App.game.campaign.AddFaction(App.noMansLand, App.game.campaign.alliances[0]).index = 0;

        //Create the default branches
        CampaignBranch defeat = actions.AddBranch();
        defeat.name = Localisation.GetLocalText("defeat");

        CampaignBranch victory = actions.AddBranch();
        victory.name = Localisation.GetLocalText("victory");

        //Create the default scenario
        CampaignScenario defaultScenario = actions.AddScenario();
        // The five result slots map to defeat for the first three and victory for the last two.
        defaultScenario.result = new CampaignBranch[5] {defeat, defeat, defeat, victory, victory};

        // The starting branch is added after defeat and victory, so those two keep the earlier
        // positions.
        CampaignBranch startingBranch = actions.AddBranch();
        startingBranch.AddScenario(defaultScenario);
        App.game.campaign.definition.startingBranch = startingBranch;

        CampaignEvent defaultDefeat = defeat.AddEvent("event_defeat");
        CampaignEvent defaultVictory = victory.AddEvent("event_victory");

        // The defeat branch was added before the victory branch. These keys give each branch's
        // default event a localised title and text.
        Localisation.SetCampaignText("event_0_0_title", Localisation.GetLocalText("campaign_default_defeat_title"));
        Localisation.SetCampaignText("event_0_0_text", Localisation.GetLocalText("campaign_default_defeat_text"));

        Localisation.SetCampaignText("event_1_0_title", Localisation.GetLocalText("campaign_default_victory_title"));
        Localisation.SetCampaignText("event_1_0_text", Localisation.GetLocalText("campaign_default_victory_text"));
    }

    /// <summary>
    /// Only id, name, color and neutral are copied into new Alliance objects, so callers can change
    /// control or resources without touching App.alliances. The list is pre-sized to the template
    /// count.
    /// </summary>
    public static List<Alliance> CreateDefaultAlliances()
    {
        List<Alliance> returnList = new List<Alliance>(App.alliances.Count);
        foreach(Alliance alliance in App.alliances)
        {
            Alliance newAlliance = new Alliance();
            newAlliance.id = alliance.id;
            newAlliance.name = alliance.name;
            newAlliance.color = alliance.color;
            newAlliance.neutral = alliance.neutral;
            returnList.Add(newAlliance);
        }

        return returnList;
    }

    /// <summary>
    /// For example, with a campaign loaded, autoSaveTurn on, turn 5 and endOfTurn true, the result
    /// is "[C] S - T 5 E" followed by the extension, where each letter is the matching localised
    /// text.
    /// </summary>
    public static string GetAutoSaveName(bool endOfTurn)
    {
        string returnString = string.Empty;
        
        //Add the campaign scenario name, if it exists
        if (App.game.campaign != null)
        {
            // The campaign name is added only when a campaign object exists, as a bracketed
            // prefix.
            returnString += "[" + Localisation.campaignDict.Get("name") + "] ";
        }

        if (Settings.autoSaveTurn)
        {
            returnString += Localisation.GetLocalScenarioText("scenario_name") + " - " + Localisation.GetLocalText("editor_turn") + " " + App.game.scenario.state.turn;
        }
        else
        {
            returnString += Localisation.GetLocalText("auto_save_filename");
        }

        if (endOfTurn)
        {
            returnString += " " + Localisation.GetLocalText("auto_save_turn_filename");
        }

        // The extension is appended last with no separator, so it must include its own dot if one
        // is wanted.
        returnString += App.extensionSave;

        return returnString;
    }
}
