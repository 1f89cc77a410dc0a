/*
 * Parses a line-based data.cmp campaign and its language text file into a throwaway Campaign and
 * CampaignDefinition, then writes that campaign with CampaignFiles.SaveToDisk and writes a new
 * campaign text file. Section headers either switch the mode field or start inner loops that
 * consume lines until the next header, a blank line or an end tag. After [BRANCHES], every
 * remaining line is scenario data. Branch scenario names and variable branch ranges wait in local
 * dictionaries until the objects they refer to exist. For saving, App.game and
 * Localisation.campaignDict are swapped out and then restored, and succes reports whether the
 * whole run finished without an exception.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CampaignFilesCMP
{

    /// <summary>
    /// Stays false unless the constructor reaches its last step. Any exception during parsing or
    /// saving is caught and logged and leaves it false, so callers check it after construction.
    /// </summary>
    public bool succes;
    private modes mode;
    /// <summary>
    /// Only alliances and scenarios are tested later to route plain lines. The other values are set
    /// when their section starts, while that section's own inner loop reads its lines. The field
    /// starts at start, the enum's default value.
    /// </summary>
    private enum modes { start, alliances, text, objects, variables, specialisation, cores, branches, scenarios }

    public CampaignFilesCMP(string fileName, string pathName)
    {
        try
        {
            Debug.Log("Attempt to convert CMP to CMZ: " + pathName + fileName);
            // pathName and fileName are joined with no separator, so pathName must already end
            // with one. The campaign folder holds data.cmp and text_<language>.txt.
            FileStream fileStream = new FileStream(pathName + fileName + "/data.cmp", FileMode.Open);
            StreamReader reader = new StreamReader(fileStream);
            Campaign dummyCampaign = new Campaign(fileName, false);
            dummyCampaign.definition = new CampaignDefinition();
            CampaignDefinition def = dummyCampaign.definition;
            // Variables, branches and scenarios are created through these editor actions on the
            // dummy campaign, and branches are later read back by position from def.branches.
            CampaignEditorActions campaignEditorActions = new CampaignEditorActions(dummyCampaign);
            CampaignScenario currentScenario = null;
            CampaignBranch currentResultBranch = null;
            // [BRANCHES] names scenarios before they exist, so each branch keeps its raw names
            // here until a scenario header with a matching name is read.
            Dictionary<CampaignBranch,List<string>> branchScenarios = new Dictionary<CampaignBranch, List<string>>();
            // Holds each variable's start and end branch numbers from [variables]. The branches
            // are attached when [BRANCHES] reaches the end number.
            Dictionary<CampaignVariable, int[]> variableBranchData = new Dictionary<CampaignVariable, int[]>();

            TextObject text = new TextObject();
            text.LoadText(pathName + fileName + "/text_" + App.language + ".txt");

            // Collects the text written to the new text file: name, description, renumbered map
            // text entries and core names.
            TextObject campaignDict = new TextObject();
            campaignDict.Add("name", text.Get("name"));
            campaignDict.Add("description", text.Get("description"));

            // Alliance id of the player, 0 unless a player line sets it. Alliances are marked as
            // AI while they are read, so the player line must come before the alliance lines.
            int playerAI = 0;
            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine();
                // Blank lines are skipped here, but inside the section loops below a blank line
                // ends the section.
                if (line != string.Empty)
                {
                    // A later <specs> block sets this back to false.
                    if (line == "noSpecialisations")
                    {
                        def.noSpecialisations = true;
                        continue;
                    }

                    // The line right after the header is read at once, and the text after its '='
                    // is the content name. A name that is not found only logs a warning.
                    if (line == "[CONTENT]")
                    {
                        string line2 = reader.ReadLine();
                        string[] lineArray = line2.Split("="[0]);
                        def.content = ContentManager.GetContentByName(lineArray[1].Trim());
                        if (def.content != null) 
                        {
                            Debug.Log("Campaign content requirement: " + def.content.name);
                        }
                        else
                        {
                            Debug.Log("Warning: Campaign content requirement does not exist");
                        }
                        continue;
                    }

                    // Alliances
                    if (line == "[ALLIANCE]")
                    {
                        mode = modes.alliances;
                        continue;
                    }

                    // Stays active until another section sets a new mode. The keyword tests below
                    // are separate ifs, so each line is checked against all of them.
                    if (mode == modes.alliances)
                    {
                        if (line.Substring(0, 4) == "date")
                        {
                            string[] lineArray = line.Split("="[0]);
                            string[] dateArray = lineArray[1].Split("/"[0]);
                            // The three date fields are taken in file order, as in "1/1/1936", and
                            // the first is parsed as a float.
                            dummyCampaign.startDate = new Date(float.Parse(dateArray[0].Trim()), int.Parse(dateArray[1].Trim()), int.Parse(dateArray[2].Trim()));
                        }
                        if (line.Substring(0, 3) == "end")
                        {
                            string[] lineArray = line.Split("="[0]);
                            string[] dateArray = lineArray[1].Split("/"[0]);
                            dummyCampaign.endDate = new Date(float.Parse(dateArray[0].Trim()), int.Parse(dateArray[1].Trim()), int.Parse(dateArray[2].Trim()));
                        }

                        if (line.Substring(0, 6) == "player")
                        {
                            string[] lineArray = line.Split("="[0]);
                            playerAI = int.Parse(lineArray[1]);
                        }

                        if (line.StartsWith("alliance"))
                        {
                            string[] lineArray = line.Split("="[0]);
                            string[] factionArray = lineArray[1].Split(","[0]);
                            // The id is the text between "alliance" and '='. For "alliance2 = ger,
                            // ita", lineArray[0] is "alliance2 ", whose trimmed length is 9, so
                            // Substring(8, 1) gives "2".
                            int allianceId = int.Parse(lineArray[0].Substring(8, lineArray[0].Trim().Length - 8));
                            Alliance alliance = new Alliance(allianceId);
                            dummyCampaign.alliances.Add(alliance);

                            // Every alliance except the player's becomes AI. The player's alliance
                            // keeps the control that Alliance gives it on construction.
                            if (alliance.id != playerAI)
                            {
                                alliance.control = AllianceControl.type.ai;
                            }

                            foreach (string faction in factionArray)
                            {
                                // A faction is created on first mention, with its id equal to the
                                // number of factions so far, so ids follow the order of first
                                // appearance.
                                Faction f = dummyCampaign.GetFactionByName(faction.Trim());
                                if (f == null)
                                {
                                    f = new Faction(dummyCampaign.factions.Count, App.GetFactionTypeByName(faction.Trim()));
                                    dummyCampaign.factions.Add(f);
                                }
                                f.SetAlliance(alliance);
                            }
                        }

                        if (line.StartsWith("color"))
                        {
                            string[] lineArray = line.Split("="[0]);
                            // "color2=255,128,0" gives alliance 2 the colour (1, about 0.502, 0)
                            // with alpha 1. The alliance line must come first, because
                            // GetAllianceById looks the alliance up.
                            int allianceId = int.Parse(lineArray[0].Substring(5, lineArray[0].Trim().Length - 5));
                            string[] colorArray = lineArray[1].Split(","[0]);
                            dummyCampaign.GetAllianceById(allianceId).color = new Color(float.Parse(colorArray[0]) / 255, float.Parse(colorArray[1]) / 255, float.Parse(colorArray[2]) / 255, 1);
                        }

                        // Matching is by substring, so any value mentioning land, naval or air
                        // sets index 0, 1 or 2. Flags are only ever set here, never cleared.
                        if (line.StartsWith("lock") || line.StartsWith("disabledCategories"))
                        {
                            string[] lineArray = line.Split("="[0]);
                            if (lineArray[1].Contains("land"))
                            {
                                dummyCampaign.disabledCategories[0] = true;
                            }
                            if (lineArray[1].Contains("naval"))
                            {
                                dummyCampaign.disabledCategories[1] = true;
                            }
                            if (lineArray[1].Contains("air"))
                            {
                                dummyCampaign.disabledCategories[2] = true;
                            }
                        }

                        if (line.StartsWith("disabledUnits"))
                        {
                            string[] lineArray = line.Split("="[0]);
                            string[] unitArray = lineArray[1].Split(","[0]);
                            // Each such line replaces the whole list. Names are lowercased and
                            // unknown ones are dropped, so the list can be shorter than the line.
                            dummyCampaign.disabledUnitTypes = new List<UnitType>(unitArray.Length);
                            for (int i = 0; i < unitArray.Length; i++)
                            {
                                UnitType unitType = App.GetUnitTypeByName(unitArray[i].Trim().ToLower());
                                if (unitType != null)
                                {
                                    dummyCampaign.disabledUnitTypes.Add(unitType);
                                }
                            }
                        }

                        if (line.StartsWith("skin"))
                        {
                            string[] lineArray = line.Split("="[0]);
                            string[] unitArray = lineArray[1].Split(","[0]);
                            for (int i = 0; i < unitArray.Length; i++)
                            {
                                string[] unitName = unitArray[i].Split(" "[0]);
                            }
                        }

                        
                    }

                    //[text]
                    if (line.Trim().ToLower() == "[text]")
                    {
                        // The section checks run as consecutive ifs in a fixed order. A header
                        // that ends the previous section's loop is handled in the same pass only
                        // if its check comes later in that order; otherwise that header line is
                        // passed over.
                        mode = modes.text;
                        line = reader.ReadLine();
                        // Map text lines run until a blank line or one starting with '['. That
                        // stopping line stays in line and is tested by the checks below.
                        while (line.Length > 0 && line[0].ToString() != "[")
                        {
                            // Format "key = x,z,angle,size". The text is fetched under "maptext_"
                            // + key but stored under a new numeric id: key "rhine" with
                            // currentTextId 3 becomes "maptext_3".
                            string[] lineArray = line.Split("="[0]);

                            string[] data = lineArray[1].Split(","[0]);
                            string txt = text.Get("maptext_" + lineArray[0].Trim());

                            CampaignMapText mapText = new CampaignMapText();
                            mapText.id = def.currentTextId;
                            mapText.position = new Vector3(float.Parse(data[0]), 0, float.Parse(data[1]));
                            // Tilted 90 degrees about X, with the file's angle as the Y rotation.
                            // The position puts y at 0 and uses the second value as z.
                            mapText.rotation = Quaternion.Euler(90, float.Parse(data[2]), 0);
                            mapText.fontSize = int.Parse(data[3]);
                            mapText.text = txt;
                            def.currentTextId++;

                            def.campaignMapText.Add(mapText);
                            campaignDict.Add("maptext_" + mapText.id, txt);
                            line = reader.ReadLine();
                        }
                    }
                    // End text

                    //[objects]
                    if (line == "[OBJECTS]")
                    {
                        // Lines starting with "//" and blank lines are skipped. Only a line
                        // starting with '[' ends this section.
                        mode = modes.objects;
                        line = reader.ReadLine();
                        while (!line.StartsWith("["))
                        {
                            //(object = pos rot scale)
                            if (line.StartsWith("//") || line.Length == 0)
                            {
                                line = reader.ReadLine();
                                continue;
                            }

                            // Format "name = x,y,z rx,ry,rz sx,sy,sz". Lines that do not split
                            // into exactly two parts on '=' are ignored, and the rotation is read
                            // as Euler angles in degrees.
                            var sd = line.Split("="[0]);
                            if (sd.Length == 2)
                            {
                                var thisObject = sd[1].Trim().Split(" "[0]);
                                string[] pos = thisObject[0].Split(","[0]);
                                Vector3 position = new Vector3(float.Parse(pos[0]), float.Parse(pos[1]), float.Parse(pos[2]));
                                string[] rot = thisObject[1].Split(","[0]);
                                Vector3 rotation = new Vector3(float.Parse(rot[0]), float.Parse(rot[1]), float.Parse(rot[2]));
                                string[] sca = thisObject[2].Split(","[0]);
                                Vector3 scale = new Vector3(float.Parse(sca[0]), float.Parse(sca[1]), float.Parse(sca[2]));
                                CampaignDecoration d = new CampaignDecoration(sd[0].Trim(), position, Quaternion.Euler(rotation), Vector3.one);
                                def.decorations.Add(d);
                            }
                            line = reader.ReadLine();
                        }
                    }
                    // End objects

                    //[variables]
                    if (line.Trim().ToLower() == "[variables]")
                    {
                        // Ends on a blank line, '[' or '<', so a <specs> block may follow
                        // directly.
                        mode = modes.variables;
                        line = reader.ReadLine();
                        while (line.Length > 0 && line[0].ToString() != "[" && line[0].ToString() != "<")
                        {
                            if (line.Substring(0, 2) != "//")
                            {
                                // Format "name = start end value x,z tooltipKey r,g,b". start and
                                // end are branch numbers and value is the initial value.
                                string[] nameData = line.Split("="[0]);
                                string[] data = nameData[1].Trim().Split(" "[0]);

                                int start = int.Parse(data[0].Trim());
                                int end = int.Parse(data[1].Trim());
                                string variableName = nameData[0].Trim(); 

                                CampaignVariable variable = campaignEditorActions.AddVariable();
                                variable.name = variableName;
                                variable.value = int.Parse(data[2].Trim());
                                variable.tooltip = text.Get(data[4].Trim());
                                variableBranchData.Add(variable, new int[2]);
                                variableBranchData[variable][0] = int.Parse(data[0].Trim());
                                variableBranchData[variable][1] = int.Parse(data[1].Trim());

                                string[] posData = data[3].Trim().Split(","[0]);
                                variable.position = new Vector3(float.Parse(posData[0]), 0, float.Parse(posData[1]));

                                string[] colorData = data[5].Trim().Split(","[0]);
                                // Components are divided by 255 as floats, as alliance colours
                                // are, so the same integer triple gives exactly equal floats in
                                // the comparison below.
                                Color color = new Color
                                (
                                    int.Parse(colorData[0]) / 255f,
                                    int.Parse(colorData[1]) / 255f,
                                    int.Parse(colorData[2]) / 255f
                                );

                                // Defaults to the first alliance, so [ALLIANCE] must have defined
                                // at least one. The first alliance whose colour matches exactly
                                // replaces the default.
                                variable.alliance = dummyCampaign.alliances[0];
                                foreach (Alliance alliance in dummyCampaign.alliances)
                                {
                                    if (color.r == alliance.color.r && color.g == alliance.color.g && color.b == alliance.color.b)
                                    {
                                        variable.alliance = alliance;
                                        break;
                                    }
                                }
                            }
                            line = reader.ReadLine();
                        }
                    }
                    // End variables

                    //[cores]
                    if (line == "[CORES]")
                    {
                        mode = modes.cores;
                        line = reader.ReadLine();
                        // Ends on a blank line or '['. An importable line can only refer to cores
                        // defined above it, because the import core is looked up by name at once.
                        while (line.Length > 0 && line[0].ToString() != "[")
                        {//pol_core=pol-pol,pol-ger,pol-rus_hun_it_a,pol-fr
 

                            if (line.StartsWith("importable"))
                            {//importable = rus_core, campaign1,c2, rus 100; capai 0.5

                                if (def.importableCores == null)
                                {
                                    def.importableCores = new List<CampaignCoreImport>();
                                }

                                // Substring(11) drops the first 11 characters, which is
                                // "importable=" when written without spaces. The fields are the
                                // core name, one source campaign, the import core name and
                                // optional "faction amount; faction amount" resources.
                                string[] lineArray = line.Substring(11).Split(","[0]);
                                string coreName = lineArray[0].Trim();
                                string[] importCampaigns =new string[] { lineArray[1].Trim() };
                                Core importCore = dummyCampaign.GetCoreByName(lineArray[2].Trim());
                                Dictionary<Faction, int> resources = null;

                                if (lineArray.Length>3)
                                {
                                    string[] resourceData = lineArray[3].Trim().Split(";"[0]);
                                    // Unknown factions are skipped, and the dictionary stays null
                                    // if none match. A faction listed twice makes Dictionary.Add
                                    // throw, which ends the conversion.
                                    foreach (string resource in resourceData)
                                    {
                                        string[] data = resource.Trim().Split(" "[0]);
                                        Faction faction = dummyCampaign.GetFactionByName(data[0].Trim());
                                        if (faction != null)
                                        {
                                            if (resources == null)
                                            {
                                                resources = new Dictionary<Faction, int>();
                                            }

                                            resources.Add(faction, int.Parse(data[1]));
                                        }
                                    }
                                }
                                CampaignCoreImport campaignCoreImport = new CampaignCoreImport(coreName, importCampaigns, importCore, resources);
                                def.importableCores.Add(campaignCoreImport);
                            }
                            else
                            {//pol_core=pol-pol,pol-ger
                                string[] lineArray = line.Split("="[0]);
                                string coreName = lineArray[0].Trim();
                                // Stores the core's display text under "core_" + name for the new
                                // text file.
                                campaignDict.Add("core_" + coreName, text.Get("core_" + coreName));
                                // A core seen earlier is reused and gains more factions. A new
                                // core gets an id equal to the current core count.
                                Core core = dummyCampaign.GetCoreByName(coreName);
                                if (core == null)
                                {
                                    core = new Core();
                                    core.id = dummyCampaign.cores.Count;
                                    core.name = coreName;
                                    dummyCampaign.cores.Add(core);
                                }

                                core.campaign = dummyCampaign.fileName;
                                core.official = dummyCampaign.official;
                                if (App.mod != null)
                                {
                                    core.mod = App.mod.name;
                                }

                                string[] factionArray = lineArray[1].Split(","[0]);
                                // Names are lowercased and added only if the core does not already
                                // hold them, so a faction repeated on the line is added once.
                                foreach (string faction in factionArray)
                                {
                                    if (core.GetFactionByName(faction.Trim().ToLower()) == null)
                                    {
                                        Debug.Log("Add new core faction from CMP");
                                        core.factions.Add(dummyCampaign.GetFactionByName(faction.Trim().ToLower()));
                                    }
                                }
                            }
                            line = reader.ReadLine();
                        }
                    }
                    // End cores

                    if (line == "<specs>")
                    {
                        // Reads its own lines until "</specs>" or the end of the file. The
                        // continue after the loop skips the remaining checks for the closing line.
                        mode = modes.specialisation;
                        def.noSpecialisations = false;
                        while (!reader.EndOfStream)
                        {
                            line = reader.ReadLine();

                            if (line.Trim() == "</specs>")
                            {
                                break;
                            }

                            string[] lineArray = line.Split("="[0]);
                            if (lineArray[0].Trim() == "start")
                            {//start = 1/1/1936
                                string[] dataArray = lineArray[1].Split("/"[0]);
                                def.specStartDate = new Date(float.Parse(dataArray[0].Trim()), int.Parse(dataArray[1].Trim()), int.Parse(dataArray[2].Trim()));
                                continue;
                            }

                            if (lineArray[0].Trim() == "points")
                            {//points = 20
                                // Every faction in every core gets the same starting points, so
                                // [CORES] must come before <specs>. A faction held by two cores
                                // would repeat a key and make Dictionary.Add throw.
                                int points = int.Parse(lineArray[1]);
                                def.startingSpecPoints = new Dictionary<Faction, int>();
                                foreach (Core core in dummyCampaign.cores)
                                {
                                    foreach (Faction faction in core.factions)
                                    {
                                        def.startingSpecPoints.Add(faction, points);
                                    }
                                }
                                continue;
                            }

                            
                            if (lineArray[0].Trim() == "available")
                            {
                                if (def.hiddenSpecTypes == null)
                                    def.hiddenSpecTypes = new Dictionary<Faction, List<SpecialisationType>>();
                                // Format "available = faction spec,spec", where the faction is the
                                // text before the first space. The list starts as every
                                // specialisation type for the faction's type, and the listed ones
                                // are then removed. For example, "available = jap jap_doc,shin_a"
                                // hides every type jap can use except jap_doc and shin_a.
                                Faction faction = dummyCampaign.GetFactionByName(lineArray[1].Trim().Substring(0, lineArray[1].Trim().IndexOf(" ")));
                                // Assigning here replaces any list an earlier hidden or available
                                // line built for this faction.
                                def.hiddenSpecTypes[faction] = new List<SpecialisationType>();
                                foreach (SpecialisationType specType in App.specialisationTypes)
                                {
                                    if (specType.factionTypes.Contains(faction.factionType))
                                    {
                                        def.hiddenSpecTypes[faction].Add(specType);
                                    }
                                }
                                string[] lockArray = lineArray[1].Trim().Substring(lineArray[1].Trim().IndexOf(" ")).Split(","[0]);//jap_doc shin_a
                                foreach (string has in lockArray)
                                {
                                    SpecialisationType has_s = GameSpecialisations.GetSpecialisationTypeByName(has.Trim().ToLower());//jap_doc
                                    if (has_s != null && def.hiddenSpecTypes[faction].Contains(has_s))
                                    {
                                        def.hiddenSpecTypes[faction].Remove(has_s);
                                    }
                                }
                                continue;
                            }

                            
                            if (lineArray[0].Trim() == "hidden")
                            {
                                if (def.hiddenSpecTypes == null)
                                    def.hiddenSpecTypes = new Dictionary<Faction, List<SpecialisationType>>();
                                // Format "hidden = spec faction, spec faction". Pairs with an
                                // unknown spec or faction are skipped, and the others are appended
                                // to that faction's list.
                                string[] hiddenArray = lineArray[1].Split(","[0]);
                                foreach (string hiddenString in hiddenArray)
                                {
                                    string[] data = hiddenString.Trim().Split(" "[0]);
                                    SpecialisationType specType = GameSpecialisations.GetSpecialisationTypeByName(data[0].Trim().ToLower());
                                    Faction faction = dummyCampaign.GetFactionByName(data[1].ToLower());
                                    if (specType != null && faction != null)
                                    {
                                        if (!def.hiddenSpecTypes.ContainsKey(faction))
                                        {
                                            def.hiddenSpecTypes.Add(faction, new List<SpecialisationType>());
                                        }
                                        def.hiddenSpecTypes[faction].Add(specType);
                                    }
                                }
                                continue;
                            }

                            
                            if (lineArray[0].Trim() == "acquired")
                            {
                                if (def.acquiredSpecTypes == null)
                                    def.acquiredSpecTypes = new Dictionary<Faction, List<SpecialisationType>>();
                                // Uses the same "spec faction" pair format as hidden and builds
                                // the acquired list for each faction.
                                string[] hiddenArray = lineArray[1].Split(","[0]);
                                foreach (string hiddenString in hiddenArray)
                                {
                                    string[] data = hiddenString.Trim().Split(" "[0]);
                                    SpecialisationType specType = GameSpecialisations.GetSpecialisationTypeByName(data[0].Trim().ToLower());
                                    Faction faction = dummyCampaign.GetFactionByName(data[1].ToLower());
                                    if (!def.acquiredSpecTypes.ContainsKey(faction))
                                    {
                                        def.acquiredSpecTypes.Add(faction, new List<SpecialisationType>());
                                    }
                                    def.acquiredSpecTypes[faction].Add(specType);
                                }
                                continue;
                            }

                        }
                        continue;
                    }

                    //[branch]
                    if (line.Trim() == "[BRANCHES]")
                    {//no special case for numbered branches, like 0-13
                        // Format "n=scenario,scenario". n becomes the branch id, and the names are
                        // kept until the scenario headers below are read.
                        mode = modes.branches;
                        line = reader.ReadLine();
                        while (line.Length > 0 && line[0].ToString() != "[")
                        {//1=prince_cab,joan_mon,brando_osterman,cartouche_spa,wittelsbach_osterman
                            string[] lineArray = line.Split("="[0]);

                            CampaignBranch branch = campaignEditorActions.AddBranch();
                            int branchNumber = int.Parse(lineArray[0].Trim());
                            branch.id = branchNumber;
                            // Keeps currentBranchId one above the highest branch id read so far.
                            if (branch.id >= def.currentBranchId)
                            {
                                def.currentBranchId = branch.id + 1;
                            }
                            // Display names count from 1: "0=..." gives "Branch 1".
                            branch.name = "Branch " + (branchNumber + 1);
                            branch.scenarios = new List<CampaignScenario>();
                            branchScenarios.Add(branch, new List<string>());

                            lineArray = lineArray[1].Split(","[0]);
                            for (int i = 0; i < lineArray.Length; i++)
                            {
                                    branchScenarios[branch].Add(lineArray[i].Trim());
                            }
                            

                            //assign to variables if necessary
                            foreach (KeyValuePair<CampaignVariable, int[]> kvp in variableBranchData)
                            {
                                // A variable is attached when its end branch is read, taking
                                // def.branches from index start to index end inclusive. Indexing
                                // by position assumes the branches are listed as 0, 1, 2 and so
                                // on, in order. For example, start 1 and end 3 attaches
                                // def.branches[1] to [3] on the line "3=...".
                                if (kvp.Value[1] == branchNumber)
                                {
                                    int start = kvp.Value[0];
                                    for (int i = start; i <= branchNumber; i++)
                                    {
                                        kvp.Key.branches.Add(def.branches[i]);
                                    }
                                }
                            }

                            line = reader.ReadLine();
                        }

                        // From here to the end of the file the mode stays scenarios, so every
                        // later line is scenario data.
                        mode = modes.scenarios;
                    }
                    // End branch

                    //scenarios
                    if (mode == modes.scenarios && line.Length > 0)
                    {
                        // A "[Name]" line starts a scenario named NAME, which is added to every
                        // branch listing that name, ignoring case. currentResultBranch becomes the
                        // last matching branch enumerated, or null if none matches.
                        if (line[0].ToString() == "[")
                        {
                            currentScenario = campaignEditorActions.AddScenario();
                            currentScenario.name = line.Substring(1, line.Length - 2).ToUpper();
                            currentResultBranch = null;
                            foreach (KeyValuePair<CampaignBranch, List<string>> kvp in branchScenarios)
                            {
                                foreach (string scenarioString in kvp.Value)
                                {
                                    if (scenarioString.ToLower() == currentScenario.name.ToLower())
                                    {
                                        kvp.Key.scenarios.Add(currentScenario);
                                        currentResultBranch = kvp.Key;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Key lines that come before any scenario header are ignored.
                            if (currentScenario != null)
                            {
                                string[] lineArray = line.Split("="[0]);
                                if (lineArray[0].Trim() == "location")
                                {
                                    lineArray = lineArray[1].Trim().Split(","[0]);
                                    float x = float.Parse(lineArray[0]);
                                    float y = float.Parse(lineArray[1]);
                                    // Stored as Vector2(x, y), unlike cores, flags and arrows,
                                    // which use (x, 0, y).
                                    currentScenario.position = new Vector2(x, y);
                                }
                                else if (lineArray[0].Trim() == "scenario")
                                {
                                    // Scenario files are looked for under
                                    // Campaigns/<campaign>/Scenarios/ in the content folder, and
                                    // every converted scenario is marked official.
                                    currentScenario.fileName = lineArray[1].Trim();
                                    currentScenario.rootPath = App.contentFolder;
                                    currentScenario.filePath = "Campaigns/" + dummyCampaign.fileName + "/Scenarios/"; 
                                    currentScenario.official = true;
                                }
                                else if (lineArray[0].Trim() == "date")
                                {
                                    string[] data = lineArray[1].Split("/"[0]);
                                    // Sets the campaign's current date, so the last scenario with
                                    // a date line decides it.
                                    dummyCampaign.currentDate = new Date(float.Parse(data[0].Trim()), int.Parse(data[1].Trim()), int.Parse(data[2].Trim()));
                                }
                                else if (lineArray[0].Trim() == "specs")
                                {
                                    string[] data = lineArray[1].Split(","[0]);
                                    Faction faction = dummyCampaign.GetFactionByName(data[0].Trim().ToLower());
                                    if (currentScenario.specPointsAward == null)
                                    {
                                        currentScenario.specPointsAward = new Dictionary<Faction, int>();
                                    }
                                    // Format "specs = faction, points". A second specs line for
                                    // the same faction in one scenario makes Add throw.
                                    currentScenario.specPointsAward.Add(faction, int.Parse(data[1]));
                                }
                                else if (lineArray[0].Trim() == "core")
                                {
                                    // Format "core = name x,y", with the position placed on the
                                    // ground plane as (x, 0, y).
                                    lineArray = lineArray[1].Trim().Split(" "[0]);
                                    string coreName = lineArray[0];
                                    lineArray = lineArray[1].Trim().Split(","[0]);
                                    float x = float.Parse(lineArray[0]);
                                    float y = float.Parse(lineArray[1]);
                                    CampaignScenarioCore scenarioCore = new CampaignScenarioCore();
                                    scenarioCore.position = new Vector3(x, 0, y);
                                    scenarioCore.core = dummyCampaign.GetCoreByName(coreName);
                                    currentScenario.cores.Add(scenarioCore);
                                }
                                else if (lineArray[0].Trim() == "flag")
                                {
                                    lineArray = lineArray[1].Trim().Split(" "[0]);
                                    Faction f = dummyCampaign.GetFactionByName(lineArray[0].Trim());
                                    // An unknown faction logs an error, and continue moves on to
                                    // the next line of the file, dropping this flag.
                                    if (f == null)
                                    {
                                        Debug.Log("ERROR: No faction of type '" + lineArray[0].Trim() + "' has been defined for this campaign");
                                        continue;
                                    }
                                    lineArray = lineArray[1].Trim().Split(","[0]);
                                    float x = float.Parse(lineArray[0]);
                                    float y = float.Parse(lineArray[1]);
                                    CampaignScenarioFlag scenarioFlag = new CampaignScenarioFlag();
                                    scenarioFlag.position = new Vector3(x, 0, y);
                                    scenarioFlag.faction = f;
                                    currentScenario.flags.Add(scenarioFlag);
                                }
                                else if (lineArray[0].Trim() == "arrow")
                                {
                                    // Format "arrow = r,g,b ox,oy dx,dy", with colour values from
                                    // 0 to 255 and points on the ground plane.
                                    lineArray = lineArray[1].Trim().Split(" "[0]);
                                    string[] colorArray = lineArray[0].Trim().Split(","[0]);
                                    string[] origin = lineArray[1].Trim().Split(","[0]);
                                    float ox = float.Parse(origin[0]);
                                    float oy = float.Parse(origin[1]);
                                    string[] dest = lineArray[2].Trim().Split(","[0]);
                                    float dx = float.Parse(dest[0]);
                                    float dy = float.Parse(dest[1]);
                                    CampaignScenarioArrow scenarioArrow = new CampaignScenarioArrow();
                                    scenarioArrow.position = new Vector3(ox,0,oy);
                                    scenarioArrow.destination = new Vector3(dx, 0, dy);
                                    scenarioArrow.color = new Color(float.Parse(colorArray[0])/255, float.Parse(colorArray[1]) / 255, float.Parse(colorArray[2]) / 255);
                                    currentScenario.arrows.Add(scenarioArrow);
                                }
                                else if(lineArray[0].Trim() == "event")
                                {
                                    // Format "event = titleKey,textKey,imageKey", each resolved
                                    // through the text file. The event goes to the branch that
                                    // holds this scenario and is dropped if no branch does.
                                    lineArray = lineArray[1].Trim().Split(","[0]);
                                    if (currentResultBranch != null)
                                    {
                                        CampaignEvent campaignEvent = new CampaignEvent();
                                        campaignEvent.title = text.Get(lineArray[0].Trim());
                                        campaignEvent.text = text.Get(lineArray[1].Trim());
                                        campaignEvent.image = text.Get(lineArray[2].Trim());
                                        currentResultBranch.AddEvent(campaignEvent);
                                    }
                                    
                                }
                                else if (lineArray[0].Trim() == "value")
                                {
                                    currentScenario.coreValue = int.Parse(lineArray[1]);
                                }
                                else if (lineArray[0].Trim() == "result")
                                {
                                    string[] data = lineArray[1].Trim().Split(","[0]);
                                    // Exactly the first five comma-separated entries are read.
                                    // Non-negative entries are branch ids, and negative entries
                                    // name outcome branches.
                                    for (int i = 0; i < 5; i++)
                                    {
                                        int resultBranchID = int.Parse(data[i]);
                                        if (resultBranchID >= 0)
                                        {
                                            currentScenario.result[i] = def.GetBranchById(resultBranchID);
                                            if (currentScenario.result[i] == null)
                                            {
                                                // An unknown id logs an error and falls back to the
                                                // first branch.
                                                Debug.Log("ERROR: result '" + resultBranchID + "' not found on " + currentScenario.name);
                                                currentScenario.result[i] = def.branches[0];
                                            }
                                        }
                                        else
                                        {
                                            // Each negative value maps to one shared branch, found
                                            // by name. For example, -2 reuses or creates "Outcome
                                            // -2", whose single event uses the keys
                                            // outcome_2_title, outcome_2_text and outcome_2.
                                            CampaignBranch newBranch = null;
                                            foreach (CampaignBranch branch in def.branches)
                                            {
                                                if (branch.name == "Outcome " + resultBranchID)
                                                {
                                                    newBranch = branch;
                                                }
                                            }
                                            if (newBranch == null)
                                            {
                                                newBranch = campaignEditorActions.AddBranch();
                                                newBranch.name = "Outcome " + resultBranchID;
                                                CampaignEvent campaignEvent = new CampaignEvent();
                                                campaignEvent.title = text.Get("outcome_" + Mathf.Abs(resultBranchID) + "_title");
                                                campaignEvent.text = text.Get("outcome_" + Mathf.Abs(resultBranchID) + "_text");
                                                campaignEvent.image = text.Get("outcome_" + Mathf.Abs(resultBranchID));
                                                newBranch.events = new List<CampaignEvent>();
                                                newBranch.events.Add(campaignEvent);
                                            }
                                            currentScenario.result[i] = newBranch;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // End scenarios
                }
            }
            reader.Close();


            // The player alliance must exist and hold a faction, and [BRANCHES] must have at least
            // one line; otherwise these lookups throw and the conversion fails.
            dummyCampaign.playerAlliance = dummyCampaign.GetAllianceById(playerAI);
            dummyCampaign.mainFaction = dummyCampaign.playerAlliance.factions[0];
            def.startingBranch = def.branches[0];
            // The section writers, such as CampaignFilesCores.Write, read App.game.campaign, so a
            // temporary game holds the converted campaign. The previous game is put back at the
            // end.
            Game tempGame = App.game;
            App.game = new Game();
            App.game.campaign = dummyCampaign;

            CampaignFiles.SaveToDisk(fileName, pathName);

            //Backup text file
            string sourceTextFile = pathName + fileName + "/text_" + App.language + ".txt";
            // The existing text file is copied to backup_text_<language>.txt, replacing any older
            // backup, before the new text is saved.
            if (File.Exists(sourceTextFile))
            {
                string backupFile = pathName + fileName + "/backup_text_" + App.language + ".txt";
                if (File.Exists(backupFile))
                {
                    File.Delete(backupFile);
                }
                File.Copy(sourceTextFile, backupFile);
            }
            
            //Save new text file
            TextObject tempDict = Localisation.campaignDict;
            Localisation.campaignDict = campaignDict;
            SaveCampaignText.Save(pathName + fileName);

            Localisation.campaignDict = tempDict;
            App.game = tempGame;

            Debug.Log("Successfully converted CMP to CMZ." + pathName + fileName);
            succes = true;
        }
        catch (System.Exception ex)
        {
            
            // Every exception from parsing or saving lands here, so succes stays false.
            Debug.Log("Failed to convert CMP to CMZ. Error: " + ex);
        }
    }

    



}
