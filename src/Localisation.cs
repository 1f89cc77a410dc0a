/*
 * Keeps three static text dictionaries: main interface strings, the current scenario's texts and
 * the current campaign's texts. Each lookup returns the key itself when the key is absent.
 * LoadLanguage rebuilds the main dictionary from the base file, any numbered extra files and the
 * mod file. It then reloads the scenario and campaign dictionaries from the folders remembered by
 * LoadScenario and LoadCampaign, and refreshes dependent interface texts. GetLocalText and its
 * setters read mainDict, so LoadLanguage must have run first. SaveCampaignText writes the campaign
 * texts back out as "key = value" lines, flattening line breaks to "|".
 */
using System;
using UnityEngine;
using System.Text;
using System.IO;

public class Localisation
{
    /// <summary>
    /// Folder prefix of the last loaded scenario, stays empty until LoadScenario runs. "text_" is
    /// appended directly to it, so it must end with a separator.
    /// </summary>
    static string lastScenario = string.Empty;
    static string lastCampaign = string.Empty;
    public static TextObject mainDict;
    public static TextObject scenarioDict;
    public static TextObject campaignDict;

    public static void LoadLanguage(string language)
    {
        mainDict = new TextObject();
        string path = App.TryModPath("Language/" + language + ".txt");
        mainDict.LoadText(path);

        // Numbered extras are read after the base file, counting up from 0 and stopping at the
        // first missing number. For example, with _0 and _1 present and _2 missing, _3 is never
        // read.
        int n = 0;
        while(File.Exists(App.TryModPath("Language/" + language + "_" + n.ToString() + ".txt")))
        {
            path = App.TryModPath("Language/" + language + "_" + n.ToString() + ".txt");
            mainDict.LoadText(path);
            n += 1;
        }        

        if (App.mod != null)
        {           
            mainDict.LoadText(App.TryModPath("Language/" + language + "_mod.txt"));
        }

        // A language switch reloads the open scenario and campaign texts from their remembered
        // folders; nothing is reloaded before one was opened.
        if (lastScenario != string.Empty)
        {
            scenarioDict = new TextObject();
            scenarioDict.LoadText(lastScenario + "text_" + App.language + ".txt");
        }

        if (lastCampaign != string.Empty)
        {
            campaignDict = new TextObject();
            campaignDict.LoadText(lastCampaign + "text_" + App.language + ".txt");
        }

        //load Option panel strings
        GeneralUI.optionsPanel.LoadStrings();

        //update scenario texts
        if (GeneralUI.menuUI != null)
            GeneralUI.menuUI.singleplayerPanel.scenarioPanel.UpdateScenarios();

        //hotkeys text
        Hotkeys.Load();

        //update tooltip text length
        Tooltip.CalculateEffectTextLength();
    }

    public static void LoadScenario(string pathName)
    {
        // Remembered so that LoadLanguage can reload this scenario's texts in a new language.
        lastScenario = pathName;
        scenarioDict = new TextObject();

        scenarioDict.LoadText(lastScenario + "text_" + App.language + ".txt");
    }

    public static void LoadCampaign(string filename, string pathName)
    {
        // A null path means a built-in campaign. For example, filename "Intro" resolves to
        // contentFolder + "Campaigns/Intro/".
        if (pathName == null)
            pathName = App.contentFolder + "Campaigns/" + filename + "/";

        lastCampaign = pathName;
        campaignDict = new TextObject();
        campaignDict.LoadText(lastCampaign + "text_" + App.language + ".txt");
    }

    public static void NewScenario()
    {
        scenarioDict = new TextObject();
    }

    /// <summary>
    /// Seeds name and description with localized placeholders, so that lookups and SaveCampaignText
    /// find values for a campaign not yet edited.
    /// </summary>
    public static void NewCampaign()
    {
        campaignDict = new TextObject();
        campaignDict.Add("name", GetLocalText("new_campaign"));
        campaignDict.Add("description", GetLocalText("no_description"));
    }

    public static void CreateSkirmishDictionary(Game game)
    {
        scenarioDict = new TextObject();

        //first we load the location names
        scenarioDict.LoadText(game.scenario.skirmishMap.randomMap.GetFullPath() + "/text_" + App.language + ".txt");

        //then we generate hex names from the loaded location names
        for (int i = 0; i < game.scenario.hexes.Length; i++)
        {
            Hex hex = game.scenario.hexes[i];
            // Before this loop a hex's customName holds a location key, and hexes without one are
            // skipped. For example, "river" is looked up as "location_river"; the result replaces
            // customName and is also stored under "hex_" plus the hex id.
            if (hex.customName != String.Empty)
            {
                hex.customName = scenarioDict.Get("location_" + hex.customName);
                scenarioDict.Add("hex_" + hex.id, hex.customName);
            }
        }

        //also scenarioName hacky copy
        scenarioDict.Add("scenario_name", scenarioDict.Get("name"));
    }

    public static void LoadExtra(string filename, string pathName)
    {
        TextObject customDict = new TextObject();
        customDict.LoadText(filename, pathName);
    }

    /// <summary>
    /// Returning the key lets a missing translation show up visibly in the interface instead of
    /// failing.
    /// </summary>
    public static string GetLocalText(string key)
    {
        if (mainDict.ContainsKey(key))
            return mainDict.Get(key);
        else
            return key;
    }

    /// <summary>
    /// Only overwrites keys that already exist and silently ignores unknown keys, unlike the
    /// scenario and campaign setters, which add them.
    /// </summary>
    public static void SetLocalText(string key, string text)
    {
        if (mainDict.ContainsKey(key))
            mainDict.textDict[key] = text;
    }

    /// <summary>
    /// Replaces every "@" in the stored string itself. After the first call the placeholder is
    /// gone, so later calls change nothing unless the inserted text itself contained "@".
    /// </summary>
    public static void InsertParameter(string key, string text)
    {
        mainDict.textDict[key] = mainDict.textDict[key].Replace("@", text);
    }

    /// <summary>
    /// Turns a name into a key fragment: "Gold Reserve" becomes "gold_reserve".
    /// </summary>
    public static string noCapsSpaces(string text)
    {
        return text.Replace(" "[0], "_"[0]).ToLower();
    }

    public static string GetLocalScenarioText(string key)
    {
        if (scenarioDict.ContainsKey(key))
            return scenarioDict.Get(key);
        else
            return key;
    }

    /// <summary>
    /// Inserts or overwrites, so editor changes always end up in the scenario dictionary.
    /// </summary>
    public static void SetScenarioText(string key, string text)
    {
        if (scenarioDict.ContainsKey(key))
            scenarioDict.textDict[key] = text;
        else
            scenarioDict.Add(key, text);
    }

    public static string GetLocalCampaignText(string key)
    {
        if (campaignDict.ContainsKey(key))
            return campaignDict.Get(key);
        else
            return key;
    }

    public static void SetCampaignText(string key, string text)
    {
        if (campaignDict.ContainsKey(key))
            campaignDict.textDict[key] = text;
        else
            campaignDict.Add(key, text);
    }
}

public class SaveCampaignText
{
    public static void Save(string path)
    {
        // Overwrites the campaign's text file for the current language, writing UTF-8.
        StreamWriter writer = new StreamWriter(path + "/text_" + App.language + ".txt", false, Encoding.UTF8);

        ///NAME
        writer.WriteLine("// NAME");
        // Lookups fall back to the key, so a missing name is written as "name = name".
        string campaignName = Localisation.GetLocalCampaignText("name");
        writer.WriteLine("name = " + campaignName);
        writer.WriteLine(string.Empty);

        ///DESCRIPTION
        writer.WriteLine("// DESCRIPTION");
        string campaignDescription = Localisation.GetLocalCampaignText("description");
        // Multi-line values are flattened because each entry must fit on one "key = value" line.
        writer.WriteLine("description = " + LineBreakReplace(campaignDescription));
        writer.WriteLine(string.Empty);        

        ///CORE NAMES
        
        writer.WriteLine("// CORE NAMES");

        foreach (Core core in App.game.campaign.cores)
        {
            string coreName = Localisation.GetLocalCampaignText("core_" + core.name);
            writer.WriteLine("core_" + core.name + " = " + coreName);
        }

        writer.WriteLine(string.Empty);

        ///MAP NAMES

        writer.WriteLine("// MAP NAMES");

        foreach (CampaignMapText cmtext in App.game.campaign.definition.campaignMapText)
        {
            writer.WriteLine("maptext_" + cmtext.id + " = " + LineBreakReplace(cmtext.text));
        }

        writer.WriteLine(string.Empty);

        ///VARIABLES

        writer.WriteLine("// VARIABLES");

        foreach (CampaignVariable variable in App.game.campaign.definition.variables)
        {
            // Key example: variable "Gold Reserve" with value 3 gives "tooltip_gold_reserve_3".
            writer.WriteLine("tooltip_" + Localisation.noCapsSpaces(variable.name) + "_" + variable.value + " = " + variable.tooltip);
        }

        writer.WriteLine(string.Empty);

        ///CAMPAIGN EVENTS

        writer.WriteLine("// EVENTS");

        foreach (CampaignBranch branch in App.game.campaign.definition.branches)
        {
            // Branches without an event list contribute no lines.
            if (branch.events != null)
            {
                for (int i = 0; i < branch.events.Count; i++)
                {
                    // Keys combine branch id and event index. For example, branch 2, event 0 gives
                    // "event_2_0_title" and "event_2_0_text".
                    string titleName = "event_" + branch.id + "_" + i + "_title";
                    writer.WriteLine(titleName + " = " + branch.events[i].title);
                    string eventName = "event_" + branch.id + "_" + i + "_text";
                    writer.WriteLine(eventName + " = " + LineBreakReplace(branch.events[i].text));
                }
            }
        }

        // Closing flushes the buffered text to disk.
        writer.Close();
    }

    /// <summary>
    /// Each \r and \n becomes its own "|", so a Windows "\r\n" turns into "||".
    /// </summary>
    private static string LineBreakReplace(string text) //replace line breaks in text with |
    {
        text = text.Replace("\n", "|");
        text = text.Replace("\r", "|");
        return text;
    }

    /// <summary>
    /// Each \r and \n becomes a space, so "a\r\nb" gives "a  b".
    /// </summary>
    private static string LineBreakRemove(string text) //go back to line breaks
    {
        text = text.Replace("\n", " ");
        text = text.Replace("\r", " ");
        return text;
    }
}
