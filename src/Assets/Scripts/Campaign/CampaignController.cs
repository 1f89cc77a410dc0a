/*
 * Sets up the campaign map scene from the campaign held in App.game, then turns the campaign's
 * state into visuals and keeps that state up to date. Start loads the campaign definition and any
 * saved game, settles the current branch, creates the editor actions and arrow manager, loads the
 * flag and core textures, and builds the map decorations and text. After that it closes the loaded
 * game stream and shows the UI. Other code calls BuildBranchVisuals, BuildScenarioVisuals and
 * SetTerritoryOverlays to redraw markers and territory masks, all under the scene folders these
 * methods also clear. Both App.campaignController and the campaign object are shared state: many
 * methods read and write campaign.branch, branchId, scenarioId and currentDate. CampaignCoreImport
 * at the end only groups a core with its resources and campaign names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using UnityEngine;

/// <summary>
/// Scene controller for both campaign play and the campaign editor. It registers itself as
/// App.campaignController in LinkUI so other code, and its own flag lookup, can reach it.
/// </summary>
public class CampaignController: MonoBehaviour
{
    private Campaign campaign;
    private CampaignDefinition definition;

    /// <summary>
    /// Set once in Start, before LinkUI, because LinkUI picks the editor UI or the play UI from
    /// this value.
    /// </summary>
    private bool isEditor;

    public GameObject scenarioMarker;
    public GameObject arrowMarker;
    public GameObject variableMarker;
    public GameObject coreMarker;
    public GameObject flagMarker;
    public GameObject campaignMapObject;

    /// <summary>
    /// Public list that nothing in this class adds to or reads from.
    /// </summary>
    public List<CampaignVariableMarker> variableMarkers = new List<CampaignVariableMarker>();

    /// <summary>
    /// Filled in Start in the order of campaign.factions and read in BuildScenarioVisuals by
    /// faction.index, so a faction's index must match its position in that list.
    /// </summary>
    public List<Texture2D> flagTextures = new List<Texture2D>();

    public GameObject territoryOverlay;
    public Shader territoryShader;
    public Texture2D territoryTexture;
    public Texture2D territoryMask1;
    public Texture2D territoryMask2;

    public Transform mapTextFolder;
    public Transform decorationsFolder;
    public Transform scenarioObjectsFolder;
    public Transform branchObjectsFolder;

    /// <summary>
    /// Prefab name to prefab. In the editor every decoration prefab is preloaded; in play mode only
    /// the ones the definition names are loaded, on demand.
    /// </summary>
    public Dictionary<string, GameObject> decorations = new Dictionary<string, GameObject>();

    public Font mapFont;

    /// <summary>
    /// Shader blend value written to every overlay material as _Transition. SetTerritoryOverlays
    /// sets it to 0 when there is a previous branch to blend from and to 1 when there is none.
    /// </summary>
    public float transition;

    public GameObject UI;
    public CampaignEditorActions actions;
    public ArrowPointerManager arrowPointers;

    void Awake()
    {
        // Runs before Start, so the loading screen closes as soon as the scene object wakes.
        GeneralUI.CloseLoading();
    }

    // Use this for initialization
    void Start()
    {
        // Must come before LinkUI, which branches on isEditor.
        isEditor = App.mode == App.modes.campaignEditor;

        LinkUI();

        campaign = App.game.campaign;

        // A campaign with a file name is loaded from disk with its localised text; one without a
        // file name starts as a new campaign.
        if (campaign.fileName != GeneralUI.emptyString)
        {
            Debug.Log("Load campaign definition " + campaign.mod);
            CampaignFiles.LoadIntoScene(App.game);

            Localisation.LoadCampaign("text_" + App.language, campaign.GetFullPath());
        }
        else
        {
            FilesNew.NewCampaign();
        }

        // A saved game that has not been loaded yet is loaded on top of the campaign, and the
        // campaign text is reloaded for it.
        if (App.game.fileName != GeneralUI.emptyString && !App.game.loaded)
        {
            Files.LoadIntoScene(App.game);

            Localisation.LoadCampaign("text_" + App.language, campaign.GetFullPath());
        }

        // Read only after loading, because loading can replace campaign.definition.
        definition = campaign.definition;

        if (campaign.UseImportedCore())
        {
            ImportCore(App.game.campaign.importedCore);
        }

        // Settles branch, scenario id and date before anything is drawn, and may auto-save after a
        // finished scenario.
        GetCurrentBranch();

        // Created before BuildCampaignVisuals, which places decorations and map text through these
        // actions.
        actions = new CampaignEditorActions(campaign);

        arrowPointers = new ArrowPointerManager();

        // load default faction flag textures
        foreach (Faction faction in campaign.factions)
        {
            flagTextures.Add(LoadAsset.LoadContentTexture("Graphics/Campaign/Flags/CampaignFlag_" + faction.factionType.name + ".png", true, false, true, 4));
        }

        // load core icons
        foreach (Core core in campaign.cores)
        {
            if (File.Exists(campaign.GetFullPath() + "core_" + core.name + ".png"))
            {
                // A core_<name>.png in the campaign folder takes precedence. Otherwise the core
                // gets the flag of its first faction, so each core needs at least one faction.
                core.icon = LoadAsset.LoadTexture(campaign.GetFullPath() + "core_" + core.name + ".png");
            }
            else
            {
                core.icon = LoadAsset.LoadContentTexture("Graphics/Campaign/Flags/CampaignFlag_" + core.factions[0].factionType.name + ".png", true, false, true, 4);
            }
        }

        if (isEditor)
        {
            // In the editor every decoration prefab is registered up front so all of them can be
            // placed, not only the ones already in the campaign.
            GameObject[] decorationFiles = Resources.LoadAll<GameObject>("Prefabs/Campaign/Decorations");

            foreach (GameObject decorationPrefab in decorationFiles)
            {
                decorations.Add(decorationPrefab.name, decorationPrefab);
            }
        }

        BuildCampaignVisuals();

        // campaign is fully loaded at this point, so close the extracted game data
        if (App.game.stream != null)
        {
            // Closed and set to null so later code sees that no stream is open.
            App.game.stream.Close();
            App.game.stream = null;
        }

        UI.SetActive(true);

        // Refreshes the unit queue only in play mode and only when it is already visible, so it
        // shows the state loaded above.
        if (App.mode == App.modes.campaign && GeneralUI.campaignUI.unitQueue.visible)
        {
            GeneralUI.campaignUI.unitQueue.Refresh(campaign.playerAlliance);
        }
    }

    /// <summary>
    /// Publishes this controller and hands GeneralUI the component that matches the mode:
    /// CampaignUI for play, CampaignEditorUI for the editor.
    /// </summary>
    private void LinkUI()
    {
        App.campaignController = this;

        if (!isEditor)
        {
            GeneralUI.SetCurrentUI(UI.GetComponent<CampaignUI>());
        }
        else
        {
            GeneralUI.SetCurrentUI(UI.GetComponent<CampaignEditorUI>());
        }

    }

    /// <summary>
    /// Applies the campaign-wide visuals that do not depend on the branch: map texture, decorations
    /// and map text. It also resolves localised text for variables and, in the editor, for branch
    /// events.
    /// </summary>
    private void BuildCampaignVisuals()
    {
        // Without a map.png the map object keeps whatever texture its material already has.
        if (File.Exists(campaign.GetFullPath() + "map.png")) // load map for this campaign
        {
            campaignMapObject.GetComponent<Renderer>().material.mainTexture = LoadAsset.LoadTexture(campaign.GetFullPath() + "map.png");
        }

        foreach (CampaignDecoration decoration in campaign.definition.decorations)
        {
            // Prefabs the editor did not preload are loaded by name and cached in the dictionary,
            // so each name is loaded only once.
            if (!decorations.ContainsKey(decoration.name))
            {
                decorations.Add(decoration.name, Resources.Load<GameObject>("Prefabs/Campaign/Decorations/" + decoration.name));
            }
            actions.PlaceDecoration(decoration);
        }

        foreach (CampaignMapText mapText in campaign.definition.campaignMapText)
        {
            mapText.text = Localisation.GetLocalCampaignText("maptext_" + mapText.id); // just replace the id by the actual text
            actions.PlaceMapText(mapText);
        }

        // Each tooltip key is built from the variable name with noCapsSpaces applied plus its
        // value. For example, a name Foo Bar with value 2 would use tooltip_ followed by the
        // converted name and _2, whatever noCapsSpaces returns for it.
        foreach (CampaignVariable variable in campaign.definition.variables)
        {
            // convert internal names to display text
            variable.tooltip = Localisation.GetLocalCampaignText("tooltip_" + Localisation.noCapsSpaces(variable.name) + "_" + variable.value);
        }

        // Event text is only needed for editing. Its keys use the branch id and the event's
        // position in the list, e.g. event_3_0_title for the first event of branch 3.
        if (isEditor)
        {
            foreach (CampaignBranch branch in campaign.definition.branches)
            {
                if (branch.events != null)
                {
                    for (int e = 0; e < branch.events.Count; e++)
                    {
                        CampaignEvent ev = branch.events[e];
                        ev.title = Localisation.GetLocalCampaignText("event_" + branch.id + "_" + e + "_title");
                        ev.text = Localisation.GetLocalCampaignText("event_" + branch.id + "_" + e + "_text");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws one marker per scenario of the branch, shows the first scenario's details, places a
    /// marker for each active variable and sets the territory overlay for the branch.
    /// </summary>
    public void BuildBranchVisuals(CampaignBranch branch)
    {
        if (branch.scenarios != null)
        {
            foreach (CampaignScenario scenario in branch.scenarios)
            {
                scenario.gameObject = Instantiate(scenarioMarker, new Vector3(scenario.position.x, 0, scenario.position.y), Quaternion.identity);
                scenario.gameObject.transform.parent = branchObjectsFolder;
            }

            // set first scenario as standard visuals
            BuildScenarioVisuals(branch.scenarios[0], false);
        }

        // Each active variable gets the next value of a counter that starts at 30 and rises by 10.
        // Three active variables receive 30, 40 and 50, and inactive ones use no value.
        int index = 30;
        foreach (CampaignVariable variable in definition.variables)
        {
            Debug.Log(variable.name);
            if (variable.IsActive(campaign))
            {
                Debug.Log(branch.name);
                actions.PlaceVariableMarker(variable, index);
                index += 10;
            }
        }

        SetTerritoryOverlays(branch);
    }

    /// <summary>
    /// Rebuilds the core, flag and arrow objects for one scenario in scenarioObjectsFolder.
    /// clearAll also wipes the branch markers and leaves only this scenario's marker, for showing a
    /// single scenario on its own.
    /// </summary>
    public void BuildScenarioVisuals(CampaignScenario scenario, bool clearAll)
    {
        // Scenario objects are always cleared first, so repeated calls do not stack markers.
        ClearScenarioObjects();

        if (clearAll)
        {
            ClearBranchObjects();
            
            scenario.gameObject = Instantiate(scenarioMarker, new Vector3(scenario.position.x, 0, scenario.position.y), Quaternion.identity);
            scenario.gameObject.transform.parent = branchObjectsFolder;
        }

        // The title and description are read from the scenario's language file the first time
        // only. After that the loaded text is reused.
        if (scenario.title == null)
        {
            TextObject scenarioDict = new TextObject(campaign.GetFullPath() + "Scenarios/" + scenario.fileName + "/text_" + App.language + ".txt");
            scenario.title = scenarioDict.Get("scenario_name");
            scenario.descr = scenarioDict.Get("scenario_descr");
        }

        foreach (CampaignScenarioCore scenarioCore in scenario.cores)
        {
            GameObject core = Instantiate(coreMarker, scenarioCore.position, Quaternion.identity);
            core.transform.Find("icon").GetComponent<Renderer>().material.mainTexture = scenarioCore.core.icon;
            core.transform.parent = scenarioObjectsFolder;

            // A core gets links in both directions: the data keeps its marker, and the marker's
            // CampaignGameObject points back at the data. Flags below get only the link from
            // marker to data.
            scenarioCore.gameObject = core;
            CampaignGameObject campaignGameObject = core.AddComponent<CampaignGameObject>();
            campaignGameObject.campaignObject = scenarioCore;
        }

        foreach (CampaignScenarioFlag scenarioFlag in scenario.flags)
        {
            GameObject flag = Instantiate(flagMarker, scenarioFlag.position, Quaternion.identity);
            // Flag texture chosen by the faction's index into the list filled in Start.
            flag.transform.Find("icon").GetComponent<Renderer>().material.mainTexture = App.campaignController.flagTextures[scenarioFlag.faction.index];
            flag.transform.parent = scenarioObjectsFolder;

            CampaignGameObject campaignGameObject = flag.AddComponent<CampaignGameObject>();
            campaignGameObject.campaignObject = scenarioFlag;
        }

        foreach (CampaignScenarioArrow scenarioArrow in scenario.arrows)
        {
            GameObject arrow = arrowPointers.Draw(scenarioArrow.position, scenarioArrow.destination, scenarioArrow.color, 0.25f, 0.23f, 0.5f);
            arrow.transform.parent = scenarioObjectsFolder;

            scenarioArrow.gameObject = arrow;

            // Only the editor adds a mesh collider, so arrows can be picked there.
            if (isEditor)
            {
                arrow.GetComponent<ArrowMarker>().AddMeshCollider();
            }

            CampaignGameObject campaignGameObject = arrow.AddComponent<CampaignGameObject>();
            campaignGameObject.campaignObject = scenarioArrow;
        }

        // deepcheck mod
        if (App.mod != null)
        {
            DeepCheck(scenario);
        }
    }
    
    /// <summary>
    /// Compares the active mod and the loaded text against a fixed set of strings. It stops early
    /// when there is no campaign dictionary or no scenario, and calls App.SpinningAroundAndAround
    /// once if any check matches. The checks run in order and stop at the first match. They look at
    /// the mod description and name, at values in the main text dictionary, at the main terrain
    /// text, at the campaign name and description, and at the scenario name, always in lower case
    /// except for the dictionary values.
    /// </summary>
    private void DeepCheck(CampaignScenario scenario)
    {
        if (Localisation.campaignDict == null || scenario == null)
        {
            return;
        }

        bool isSpinning = false;

        if (App.mod.description.ToLower().Contains("forbidden person"))
        {
            isSpinning = true;
        }
        else if (App.mod.name.ToLower().Contains("real sandstorm"))
        {
            isSpinning = true;
        }
        else if (App.mod.name.ToLower().Contains("oob realism"))
        {
            isSpinning = true;
        }
        else if (Localisation.mainDict.textDict.ContainsValue("M109A3GA1") || Localisation.mainDict.textDict.ContainsValue("JaPa Jaguar 2") || Localisation.mainDict.textDict.ContainsValue("Leopard 1A3") || Localisation.mainDict.textDict.ContainsValue("Haubitze 2S1") || Localisation.mainDict.textDict.ContainsValue("55AM2P") || Localisation.mainDict.textDict.ContainsValue("375E") || Localisation.mainDict.textDict.ContainsValue("Chinook") || Localisation.mainDict.textDict.ContainsValue("ZBD-04") || Localisation.mainDict.textDict.ContainsValue("Akatsiya") || Localisation.mainDict.textDict.ContainsValue("Gwosdika ") || Localisation.mainDict.textDict.ContainsValue("Linebacker") || Localisation.mainDict.textDict.ContainsValue("Obice da 210/22 mod35") || Localisation.mainDict.textDict.ContainsValue("SdKfz 251/6 Radio") || Localisation.mainDict.textDict.ContainsValue("Panzerbefehlswagen I"))
        {
            isSpinning = true;
        }
        else if (Localisation.mainDict.Get("terrain_scorched").ToLower().Contains("vine"))
        {
            isSpinning = true;
        }
        else if (Localisation.campaignDict.Get("name").ToLower().Contains("china-rising-"))
        {
            isSpinning = true;
        }
        else if (Localisation.campaignDict.Get("description").ToLower().Contains("ihre historischen korpstruppen"))
        {
            isSpinning = true;
        }
        else if (Localisation.campaignDict.Get("description").ToLower().Contains("your historical"))
        {
            isSpinning = true;
        }
        else if (scenario.name.ToLower().Contains("panzerschlacht um mersa el brega"))
        {
            isSpinning = true;
        }
        else if (scenario.name.ToLower().Contains("battle of mersa el brega"))
        {
            isSpinning = true;
        }
        else if (scenario.name.ToLower().Contains("border war at khabarovsk"))
        {
            isSpinning = true;
        }
        else if (scenario.name.ToLower().Contains("grenzkrieg um khabarovsk"))
        {
            isSpinning = true;
        }

        if (isSpinning)
        {
            App.SpinningAroundAndAround();
        }
    }

    /// <summary>
    /// Uses DestroyImmediate because Unity's Destroy waits until the end of the frame. With
    /// Destroy, childCount would not drop and this loop would never end. A null folder is skipped.
    /// </summary>
    public void ClearBranchObjects()
    {
        if (branchObjectsFolder != null)
        {
            while (branchObjectsFolder.childCount > 0)
            {
                GameObject.DestroyImmediate(branchObjectsFolder.GetChild(0).gameObject);
            }
        }
    }

    /// <summary>
    /// Same immediate-destroy loop as ClearBranchObjects, for the objects of the current scenario.
    /// </summary>
    public void ClearScenarioObjects()
    {
        if (scenarioObjectsFolder != null)
        {
            while (scenarioObjectsFolder.childCount > 0)
            {
                GameObject.DestroyImmediate(scenarioObjectsFolder.GetChild(0).gameObject);
            }
        }
    }

    /// <summary>
    /// Loads the imported core file from the docs folder, or from the mod folder when a mod is
    /// active. Its resources are then credited to the matching factions in the actual game state.
    /// </summary>
    public void ImportCore(ImportableCore import)
    {
        string content = App.docsFolder;
        if (App.mod != null)
        {
            content = App.mod.folder;
        }

        // import core details
        CoreFiles.Load(content + "Cores/" + import.file + App.extensionCore, App.game, false);

        // import received resources
        if (import.importDefinition.resources != null)
        {
            foreach (KeyValuePair<Faction, int> kvp in import.importDefinition.resources)
            {
                // Resources go only to factions that belong to the player core. Entries for other
                // factions are ignored.
                if (campaign.GetPlayerCore().factions.Contains(kvp.Key))
                {
                    kvp.Key.AddResources(kvp.Value, App.game.actualGameState);
                }
            }
        }
    }

    public void SetTerritoryOverlays(CampaignBranch branch)
    {
        SetTerritoryOverlays(branch, null);
    }

    /// <summary>
    /// Builds one overlay material per alliance that blends an old territory mask into a new one.
    /// With a previous branch the blend starts from that branch's masks at transition 0. Without
    /// one, old and new masks come from the same branch and transition is 1.
    /// </summary>
    public void SetTerritoryOverlays(CampaignBranch branch, CampaignBranch previousBranch)
    {
        Material[] materials = new Material[campaign.alliances.Count];
        territoryOverlay.GetComponent<Renderer>().materials = materials;
        
        if (previousBranch != null)
        {
            transition = 0f;
        }
        else
        {
            transition = 1f;
        }

        for (int a = 0; a < campaign.alliances.Count; a++)
        {
            if (previousBranch != null)
            {
                territoryOverlay.GetComponent<Renderer>().materials[a].SetFloat("_Transition", transition);
            }
        }

        string masterFolder = App.contentFolder;
        // Masks come from the mod folder only if the mod really contains this campaign's folder.
        // Otherwise they come from the content folder.
        if (App.mod != null && Directory.Exists(App.mod.folder + "Campaigns/" + campaign.fileName))
        {
            masterFolder = App.mod.folder;
        }

        // branch visuals
        for (int a = 0; a < campaign.alliances.Count; a++)
        {
            materials[a] = new Material(territoryShader);
            Material mat = materials[a];

            // Replaces the shader passed to the Material constructor with one looked up by name.
            mat.shader = Shader.Find("SELLEREN/CampaignOverlay");

            mat.SetTexture("_MainTex", territoryTexture);
            mat.color = campaign.GetAllianceById(a).color;
            // Tiles the territory texture 20 times in each direction over the overlay.
            mat.SetTextureScale("_MainTex", new Vector2(20, 20));

            string defMask = string.Empty;
            if (previousBranch != null)
            {
                defMask = masterFolder + "Campaigns/" + campaign.fileName + "/mask" + previousBranch.id + "_" + a + ".tga";
            }
            else
            {
                defMask = masterFolder + "Campaigns/" + campaign.fileName + "/mask" + branch.id + "_" + a + ".tga";
            }

            string outcomeMask = string.Empty;
            // Non-negative branch ids use mask<branchId>_<alliance>.tga. Negative ones use an
            // outcome mask named from the negated campaign.branchId. For example, branchId -2 with
            // alliance 0 gives mask_outcome_2_0.tga.
            if (branch.id >= 0)
            {
                outcomeMask = masterFolder + "Campaigns/" + campaign.fileName + "/mask" + branch.id + "_" + a + ".tga";
            }
            else
            {
                outcomeMask = masterFolder + "Campaigns/" + campaign.fileName + "/mask_outcome_" + (-campaign.branchId) + "_" + a + ".tga";
            }

            // Both masks must exist for the alliance to be drawn. Otherwise its material becomes
            // fully transparent with no shadow.
            if (File.Exists(defMask) && File.Exists(outcomeMask))
            {
                territoryOverlay.GetComponent<Renderer>().enabled = true;

                mat.SetFloat("_Transition", transition);
                mat.SetTexture("_MaskOld", LoadAsset.LoadTexture(defMask));
                mat.SetTexture("_MaskNew", LoadAsset.LoadTexture(outcomeMask));
            }
            else
            {
                mat.color = new Color(0f, 0f, 0f, 0f);
                mat.SetFloat("_ShadowIntensity", 0f);
            }
        }

        // The array filled above is assigned again, so the renderer uses the finished materials
        // and not the empty ones set at the start.
        territoryOverlay.GetComponent<Renderer>().materials = materials;
    }

    /// <summary>
    /// Removes a unit and refunds part of its cost. A purchased unit returns its full first cost.
    /// Any other unit returns half of that cost scaled by strength, with integer division: cost 200
    /// at strength 50 gives 200 * 50 / 100 / 2 = 50.
    /// </summary>
    public void DisbandUnit(Unit unit)
    {
        GameState gameState = App.game.actualGameState;

        if (unit.IsPurchased(gameState))
        {
            unit.faction.AddResources(unit.State(gameState).originalType.stats.costs[0], gameState);
        }
        else
        {
            unit.faction.AddResources((unit.State(gameState).originalType.stats.costs[0] * unit.State(gameState).strength / 100) / 2, gameState);

            // A deployed unit also gives back its command cost to its faction's pool for the
            // unit's category.
            if (unit.IsDeployed(gameState))
            {
                unit.faction.SetState(gameState).command[unit.State(gameState).unitType.category.id] += unit.GetCommandCost(gameState);
            }
        }

        // Any commander is detached before the unit dies, so the commander stays available.
        if (unit.State(gameState).commander != null)
        {
            GameCommanders.DetachCommander(unit.State(gameState).commander, gameState);
        }

        unit.Die(gameState);

        UnitHistory history = unit.history;
        // add disbanded history
        List<string> values = new List<string>();
        // The history entry is ordered as: the word disbanded, visual strength, an empty value,
        // then the current campaign date.
        values.Add("disbanded");
        values.Add(unit.GetVisualStrength(App.game.actualGameState).ToString());
        values.Add(string.Empty);
        values.Add(campaign.currentDate.ToString());
        history.AddHistory(values);

        GeneralUI.campaignUI.unitQueue.Refresh(campaign.playerAlliance);
    }

    /// <summary>
    /// Grants one-off content rewards for the built-in campaigns, and only when no mod is active
    /// and the content is available. init covers rewards at campaign start, and wiking covers one
    /// granted once the player faction has the waffen_ss effect.
    /// </summary>
    public void CheckSpecialUnlocks(string check)
    {
        if (check == "init")
        {
            // special case: award content units if the campaign does not hold them yet
            if (ContentManager.IsContentAvailable("HeroesOfNormandie") && App.mod == null && campaign.fileName == "1Japan1941") // japan: add a zundapp motorcycle
            {
                bool contains = false;
                // Scans the existing units so the motorcycle is granted only once, even when init
                // runs again.
                foreach (Unit unit in campaign.units)
                {
                    if (unit.state.unitType.name == "zundapp_motorcycle")
                    {
                        contains = true;
                        break;
                    }
                }

                if (!contains)
                {
                    App.game.CreateUnit(campaign.playerAlliance.factions[0], App.GetUnitTypeByName("zundapp_motorcycle"), null, 1, 0, new ActualGameState(), true);
                    GeneralUI.popupDialog.Show(new Dialog("event_zundapp_title", "event_zundapp_text", "icon_zundapp", null, null, 1));
                }
            }

            // These two rewards have no duplicate check. They depend on the campaign still being
            // on its starting branch.
            if (ContentManager.IsContentAvailable("Commando") && App.mod == null && campaign.fileName == "2Allies1941" && campaign.IsStartingBranch()) // commando allies: add aussie commandos
            {
                App.game.CreateUnit(campaign.playerAlliance.factions[0], App.GetUnitTypeByName("australian_commandos_41"), null, 1, 0, new ActualGameState(), true);
                GeneralUI.popupDialog.Show(new Dialog("event_commando_title", "event_commando_text", "icon_commando", null, null, 1));
            }

            if (ContentManager.IsContentAvailable("Flak") && App.mod == null && campaign.fileName == "7Blitzkrieg" && campaign.IsStartingBranch()) // flak axis: add a 20mm
            {
                App.game.CreateUnit(campaign.playerAlliance.factions[0], App.GetUnitTypeByName("20mm_flak_38"), null, 1, 0, new ActualGameState(), true);
                GeneralUI.popupDialog.Show(new Dialog("event_flak_title", "event_flak_text", "icon_flak", null, null, 1));
            }

            // Saito is added only when the campaign has no commander of type 50 yet, which also
            // keeps him unique.
            if (ContentManager.IsContentAvailable("Saito") && App.mod == null && campaign.fileName == "1Japan1941" && campaign.GetCommanderByType(App.GetCommanderTypeById(50)) == null) // adds saito to the start of campaign 1
            {
                Commander commander = new Commander(App.GetCommanderTypeById(50), campaign.GetFactionByName("japan"));
                // Gives the commander an id that is unique among the campaign's commanders before
                // it joins the list.
                GameCommanders.AssignUniqueId(commander, campaign.commanders);
                campaign.commanders.Add(commander);

                GeneralUI.popupDialog.Show(new Dialog("event_saito_title", "event_saito_text", "icon_saito", null, null, 1));
            }
        }
        else if (check == "wiking")
        {
            if (ContentManager.IsContentAvailable("Wiking") && App.mod == null && campaign.fileName == "7Blitzkrieg" && GameSpecialisations.HasFactionSpecialisationEffect(campaign.playerAlliance.factions[0], GameSpecialisations.effects.waffen_ss)) // wiking: add ss_wiking when waffenss first become available
            {
                bool contains = false;
                foreach (Unit unit in campaign.units)
                {
                    if (unit.state.unitType.name == "ss_wiking")
                    {
                        contains = true;
                        break;
                    }
                }

                if (!contains)
                {
                    App.game.CreateUnit(campaign.GetFactionByName("waffenss"), App.GetUnitTypeByName("ss_wiking"), null, 1, 0, new ActualGameState(), true);
                    GeneralUI.popupDialog.Show(new Dialog("event_wiking_title", "event_wiking_text", "icon_wiking", null, null, 1));
                }
            }
        }
    }

    /// <summary>
    /// Decides the current branch. Returning from a finished scenario, it works out which scenario
    /// that was, awards its specialisation points, moves to the next branch, sets the date and
    /// auto-saves. On a fresh campaign with no branch it takes the starting branch and, in play
    /// mode, applies the starting specialisations and date.
    /// </summary>
    private void GetCurrentBranch()
    {
        if (App.game.scenario != null)
        {
            // A scenario id of -1 means it is unknown. It is found by matching the finished
            // scenario's file name within the current branch. If nothing matches, it stays -1.
            if (campaign.scenarioId == -1)
            {
                CampaignBranch branch = definition.GetBranchById(campaign.branchId);
                foreach (CampaignScenario scenario in branch.scenarios)
                {
                    if (scenario.fileName == App.game.scenario.fileName)
                    {
                        campaign.scenarioId = scenario.id;
                        break;
                    }
                }
            }

            CampaignScenario campaignScenario = definition.GetScenarioById(campaign.scenarioId);

            if (campaignScenario.specPointsAward != null)
            {
                foreach (KeyValuePair<Faction, int> kvp in campaignScenario.specPointsAward)
                {
                    kvp.Key.specialisationPoints += kvp.Value;
                    // The award raises both the spendable points and the increment total.
                    kvp.Key.specialisationPointsIncrement += kvp.Value;
                }
            }

            // A next branch named by the scenario takes precedence. If that name is unknown, or no
            // name is given, the scenario's result for the achieved outcome decides.
            if (!string.IsNullOrEmpty(App.game.scenario.nextBranch))
            {
                campaign.branch = campaign.definition.GetBranchByName(App.game.scenario.nextBranch);

                if (campaign.branch == null)
                {
                    campaign.branch = campaignScenario.result[App.game.scenario.outcome];
                }
            }
            else
            {
                campaign.branch = campaignScenario.result[App.game.scenario.outcome];
            }
            
            campaign.branchId = campaign.branch.id;

            // Must run before App.game.scenario is cleared, because GetCurrentDate may fall back
            // to that scenario's date.
            GetCurrentDate();

            // Cleared so a later run of this method does not process the same finished scenario
            // again.
            App.game.scenario = null; // the finished scenario has been processed

            AutoSave();
        }
        else if (campaign.branch == null)
        {
            campaign.branch = definition.startingBranch;
            campaign.branchId = campaign.branch.id;

            if (App.mode == App.modes.campaign)
            {
                // Starting specialisations are applied unless the campaign uses an imported core
                // whose version is not older than 0.0.3.
                if (!campaign.UseImportedCore() || Files.CompareVersions(campaign.importedVersion, "0.0.3") == "older") // specialisation version fix
                {
                    if (definition.startingSpecPoints != null)
                    {
                        foreach (KeyValuePair<Faction, int> kvp in definition.startingSpecPoints)
                        {
                            // Starting points replace the current value rather than adding to it.
                            kvp.Key.specialisationPoints = kvp.Value;
                        }
                    }

                    if (definition.acquiredSpecTypes != null)
                    {
                        foreach (KeyValuePair<Faction, List<SpecialisationType>> kvp in definition.acquiredSpecTypes)
                        {
                            foreach (SpecialisationType specType in kvp.Value)
                            {
                                GameSpecialisations.Unlock(kvp.Key, specType, true);
                            }
                        }
                    }
                }

                campaign.currentDate = campaign.startDate;
            }
        }
    }

    /// <summary>
    /// A branch date with a non-zero day wins. Otherwise the date comes from the header of the
    /// branch's first scenario, or failing that from the finished scenario. Dates are copied so
    /// later changes do not alter the source.
    /// </summary>
    private void GetCurrentDate()
    {
        if (campaign.branch.date.day != 0)
        {
            campaign.currentDate = campaign.branch.date;
        }
        else
        {
            Scenario scenario = GetCurrentScenario();

            if (scenario != null && scenario.state != null && scenario.state.date != null)
            {
                campaign.currentDate = scenario.state.date.Copy();
            }
            else
            {
                campaign.currentDate = App.game.scenario.state.date.Copy();
            }
        }
    }

    /// <summary>
    /// Loads only the header of the branch's first scenario from the campaign's Scenarios folder.
    /// It returns that scenario only if the file version is newer than 5.0.3, and null otherwise or
    /// when the branch has no first scenario.
    /// </summary>
    private Scenario GetCurrentScenario()
    {
        if (campaign.branch == null || campaign.branch.scenarios == null || campaign.branch.scenarios[0] == null)
        {
            return null;
        }

        Game gameObject = new Game();
        gameObject.fileName = campaign.branch.scenarios[0].fileName;
        gameObject.filePath = "Campaigns/" + campaign.fileName + "/Scenarios/";
        gameObject.rootPath = Campaign.GetDefaultRoot(campaign.official);
        gameObject.fileType = Game.types.scenario;
        gameObject.official = campaign.official;
        Files.LoadHeader(gameObject);

        if (Files.CompareVersions(gameObject.version, "5.0.3") == "newer")
        {
            return gameObject.scenario;
        }
        else
        {
            return null;
        }
    }

    private void AutoSave()
    {
        string folder = App.docsFolder;
        if (App.mod != null)
        {
            folder = App.mod.folder;
        }

        // The file name is the localised campaign name in square brackets, then the localised
        // auto-save name and the save extension. Each campaign therefore keeps one auto-save that
        // is overwritten.
        string fileName = "[" + Localisation.GetLocalCampaignText("name") + "] " + Localisation.GetLocalText("auto_save_campaign_filename") + App.extensionSave;

        // Saved under SaveGames in the mod folder when a mod is active, otherwise in the docs
        // folder.
        Files.SaveToDisk(fileName, folder + "SaveGames/", Files.types.campaign);
    }
}

/// <summary>
/// Holds a core together with its name, the campaigns listed for it and per-faction resource
/// amounts. The constructor stores each argument unchanged.
/// </summary>
public class CampaignCoreImport
{
    public string coreName;
    public string[] campaigns;
    public Core core;
    public Dictionary<Faction, int> resources;

    public CampaignCoreImport(string name, string[] campaigns, Core core, Dictionary<Faction, int> resources)
    {
        this.coreName = name;
        this.resources = resources;
        this.campaigns = campaigns;
        this.core = core;
    }
}
