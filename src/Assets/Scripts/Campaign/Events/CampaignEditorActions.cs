/*
 *  Methods (add, remove, edit campaign definition elements)
 *  Used to let the editor and visual event manager share code 
 * 
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Works on one Campaign. The Add methods record a new element in the definition or campaign lists.
/// The Place methods build the matching scene object and attach a CampaignGameObject that points
/// back at the data record.
/// </summary>
public class CampaignEditorActions
{
    // class variables
    #region class variables
    CampaignDefinition definition;

    Campaign campaign;
    #endregion // class variables

    public CampaignEditorActions(Campaign campaign)
    {
        this.campaign = campaign;
        definition = campaign.definition;
    }

    #region definition methods

    /// <summary>
    /// Only the prefab's name is stored. PlaceDecoration later looks the prefab up by that name in
    /// campaignController.decorations, so the name must be a key there.
    /// </summary>
    public CampaignDecoration AddDecoration(GameObject prefab, Vector3 position, Vector3 scale, Quaternion rotation)
    {
        CampaignDecoration dec = new CampaignDecoration(prefab.name, position, rotation, scale);
        definition.decorations.Add(dec);

        PlaceDecoration(dec);

        return dec;
    }

    /// <summary>
    /// Builds only the scene object and adds nothing to the definition, so on its own it just draws
    /// a decoration record that already exists.
    /// </summary>
    public void PlaceDecoration(CampaignDecoration obj)
    {
        GameObject gameObject = GameObject.Instantiate(App.campaignController.decorations[obj.name], obj.position, obj.rotation) as GameObject;
        gameObject.transform.localScale = obj.scale;

        // Links the scene object back to its data record; the other Place methods do the same.
        CampaignGameObject campaignObject = gameObject.AddComponent<CampaignGameObject>();
        campaignObject.campaignObject = obj;

        // Map text in PlaceMapText uses this same layer 13.
        gameObject.layer = 13; // decoration
        gameObject.transform.parent = App.campaignController.decorationsFolder.transform;
    }

    /// <summary>
    /// flagTextures is kept in step with campaign.factions, so a faction's flag is
    /// flagTextures[faction.index]. PlaceScenarioFlag reads it that way.
    /// </summary>
    public Faction AddFaction(FactionType factionType, Alliance alliance)
    {
        Faction faction = campaign.AddFaction(factionType, alliance);
        faction.index = campaign.factions.IndexOf(faction);

        App.campaignController.flagTextures.Add(LoadAsset.LoadContentTexture("Graphics/Campaign/Flags/CampaignFlag_" + faction.factionType.name + ".png", true, false, true, 4));

        return faction;
    }

    /// <summary>
    /// The index is looked up before any removal, so the same position can be removed from both
    /// factions and flagTextures. If the faction is not in the list, IndexOf returns -1 and
    /// RemoveAt throws.
    /// </summary>
    public void RemoveFaction(Faction faction)
    {
        faction.alliance.factions.Remove(faction);

        int factionIndex = campaign.factions.IndexOf(faction);

        campaign.factions.RemoveAt(factionIndex);
        App.campaignController.flagTextures.RemoveAt(factionIndex);

        // The three per-faction maps are each set back to null once their last entry goes, rather
        // than left as empty dictionaries.
        if (campaign.definition.acquiredSpecTypes != null)
        {
            if (campaign.definition.acquiredSpecTypes.ContainsKey(faction))
            {
                campaign.definition.acquiredSpecTypes.Remove(faction);

                if (campaign.definition.acquiredSpecTypes.Count == 0)
                {
                    campaign.definition.acquiredSpecTypes = null;
                }
            }
        }

        if (campaign.definition.hiddenSpecTypes != null)
        {
            if (campaign.definition.hiddenSpecTypes.ContainsKey(faction))
            {
                campaign.definition.hiddenSpecTypes.Remove(faction);

                if (campaign.definition.hiddenSpecTypes.Count == 0)
                {
                    campaign.definition.hiddenSpecTypes = null;
                }
            }
        }

        if (campaign.definition.startingSpecPoints != null)
        {
            if (campaign.definition.startingSpecPoints.ContainsKey(faction))
            {
                campaign.definition.startingSpecPoints.Remove(faction);

                if (campaign.definition.startingSpecPoints.Count == 0)
                {
                    campaign.definition.startingSpecPoints = null;
                }
            }
        }

        // Removes every occurrence, not just the first. The j-- re-checks the slot that shifted
        // down: for [A, F, F, B], removing F at 1 moves the second F to 1, and j is back at 1 on
        // the next pass.
        for (int i = 0; i < campaign.cores.Count; i++)
        {
            for (int j = 0; j < campaign.cores[i].factions.Count; j++)
            {
                if (campaign.cores[i].factions[j] == faction)
                {
                    campaign.cores[i].factions.RemoveAt(j);
                    j--;
                }
            }
        }

        // Renumbers the remaining factions to match their new positions; for example, after
        // removing index 1 the faction at 3 becomes 2. This keeps flagTextures[faction.index]
        // pointing at the right texture.
        for (int i = 0; i < campaign.factions.Count; i++)
        {
            Faction faction2 = campaign.factions[i];
            faction2.index = i;
        }

        // The UI is told only after the data is consistent again.
        GeneralUI.campaignEditorUI.OnFactionRemoved(faction);
    }

    /// <summary>
    /// The id starts at 0 while the displayed number is id + 1, so id 0 is named "&lt;local
    /// scenario&gt; 1". All five results default to branches[0], so at least one branch must exist.
    /// </summary>
    public CampaignScenario AddScenario()
    {
        string scenarioName = Localisation.GetLocalText("scenario") + " " + (definition.currentScenarioId + 1);
        CampaignScenario scenario = new CampaignScenario(definition.currentScenarioId, scenarioName);
        scenario.result = new CampaignBranch[] { definition.branches[0], definition.branches[0], definition.branches[0], definition.branches[0], definition.branches[0] };
        definition.scenarios.Add(scenario);
        // The counter goes up only after use and never comes down here, so ids are not reused.
        definition.currentScenarioId++;

        return scenario;
    }

    /// <summary>
    /// Map coordinates (x, y) become world (x, 0, y), so map y is world z. scenario.gameObject must
    /// already exist.
    /// </summary>
    public void SetScenarioLocation(CampaignScenario scenario, float x, float y)
    {
        scenario.position = new Vector2(x, y);
        scenario.gameObject.transform.position = new Vector3(x, 0, y);
    }

    public CampaignBranch AddBranch()
    {
        CampaignBranch branch = new CampaignBranch(definition.currentBranchId);
        definition.branches.Add(branch);
        definition.currentBranchId++;

        return branch;
    }

    /// <summary>
    /// The core's id and name number both come from currentCoreId, and the core is stored in
    /// campaign.cores rather than in the definition.
    /// </summary>
    public Core AddCore()
    {
        Core core = new Core(Localisation.GetLocalText("core") + " " + (definition.currentCoreId + 1));
        core.id = definition.currentCoreId;
        campaign.cores.Add(core);
        definition.currentCoreId++;

        return core;
    }

    public void RemoveCore(Core core)
    {
        campaign.cores.Remove(core);
    }

    /// <summary>
    /// A scenario keeps at most one marker per core: any existing one is destroyed and removed
    /// first. The break right after Remove is needed because the foreach would throw if it kept
    /// going over a changed list.
    /// </summary>
    public void AddScenarioCore(CampaignScenario scenario, Core core, float x, float y)
    {
        foreach (CampaignScenarioCore c in scenario.cores)
        {
            if (c.core == core)
            {
                GameObject.Destroy(c.gameObject);
                scenario.cores.Remove(c);
                break;
            }
        }

        CampaignScenarioCore scenarioCore = PlaceScenarioCore(scenario, core, x, y);
        
        scenario.cores.Add(scenarioCore);
    }

    /// <summary>
    /// Returns the marker without adding it to scenario.cores; AddScenarioCore does that.
    /// </summary>
    public CampaignScenarioCore PlaceScenarioCore(CampaignScenario scenario, Core c, float x, float y)
    {
        CampaignScenarioCore scenarioCore = new CampaignScenarioCore();
        scenarioCore.position = new Vector3(x, 0, y);
        scenarioCore.core = c;

        GameObject gameObject = GameObject.Instantiate(App.campaignController.flagMarker, new Vector3(x, 0, y), Quaternion.identity) as GameObject;
        gameObject.name = "CoreMarker";
        // The marker prefab needs a child named "icon" with a Renderer. Reading .material gives
        // this renderer its own material instance, so other markers keep their icons.
        gameObject.transform.Find("icon").GetComponent<Renderer>().material.mainTexture = scenarioCore.core.icon;
        gameObject.transform.parent = App.campaignController.scenarioObjectsFolder;

        scenarioCore.gameObject = gameObject;

        CampaignGameObject campaignObject = gameObject.AddComponent<CampaignGameObject>();
        campaignObject.campaignObject = scenarioCore;

        return scenarioCore;
    }

    /// <summary>
    /// Unlike AddScenarioCore, nothing already present is replaced, so one faction can have several
    /// flags in a scenario.
    /// </summary>
    public void AddScenarioFlag(CampaignScenario scenario, Faction faction, float x, float y)
    {
        CampaignScenarioFlag scenarioFlag = PlaceScenarioFlag(scenario, faction, x, y);

        scenario.flags.Add(scenarioFlag);
    }

    public CampaignScenarioFlag PlaceScenarioFlag(CampaignScenario scenario, Faction faction, float x, float y)
    {
        CampaignScenarioFlag scenarioFlag = new CampaignScenarioFlag();
        scenarioFlag.position = new Vector3(x, 0, y);
        scenarioFlag.faction = faction;

        GameObject gameObject = GameObject.Instantiate(App.campaignController.flagMarker, new Vector3(x, 0, y), Quaternion.identity) as GameObject;
        gameObject.name = "FlagMarker";
        // Depends on faction.index being current, which RemoveFaction's renumbering maintains.
        gameObject.transform.Find("icon").GetComponent<Renderer>().material.mainTexture = App.campaignController.flagTextures[faction.index];
        gameObject.transform.parent = App.campaignController.scenarioObjectsFolder;

        CampaignGameObject campaignObject = gameObject.AddComponent<CampaignGameObject>();
        campaignObject.campaignObject = scenarioFlag;

        return scenarioFlag;
    }

    /// <summary>
    /// Color is a struct, so the arrow keeps the alliance colour it had at creation, and later
    /// alliance colour changes do not reach it.
    /// </summary>
    public CampaignScenarioArrow AddScenarioArrow(CampaignScenario scenario, Alliance alliance, Vector3 start, Vector3 dest)
    {
        CampaignScenarioArrow scenarioArrow = new CampaignScenarioArrow();
        scenarioArrow.position = start;
        scenarioArrow.destination = dest;
        scenarioArrow.color = alliance.color;

        PlaceScenarioArrow(scenarioArrow);

        scenario.arrows.Add(scenarioArrow);

        return scenarioArrow;
    }

    /// <summary>
    /// Reuses the arrow's existing object, so PlaceScenarioArrow must already have set
    /// arrow.gameObject, and that object must carry an ArrowMarker.
    /// </summary>
    public void UpdateScenarioArrow(CampaignScenarioArrow arrow, Vector3 start, Vector3 dest)
    {
        arrow.position = start;
        arrow.destination = dest;

        GameObject gameObject = arrow.gameObject;
        ArrowMarker arrowMarker = gameObject.GetComponent<ArrowMarker>();
        arrowMarker.BuildInstant(start, dest);
        arrowMarker.AddMeshCollider();
    }

    public void PlaceScenarioArrow(CampaignScenarioArrow arrow)
    {
        GameObject gameObject = App.campaignController.arrowPointers.Draw(arrow.position, arrow.destination, arrow.color, 0.25f, 0.23f, 0.5f);
        gameObject.transform.parent = App.campaignController.scenarioObjectsFolder;

        CampaignGameObject campaignObject = gameObject.AddComponent<CampaignGameObject>();
        campaignObject.campaignObject = arrow;

        arrow.gameObject = gameObject;
    }

    /// <summary>
    /// Defaults to the first alliance, so at least one must exist. No marker is placed here;
    /// SetVariableLocation and PlaceVariableMarker handle that.
    /// </summary>
    public CampaignVariable AddVariable()
    {
        CampaignVariable variable = new CampaignVariable();
        variable.name = Localisation.GetLocalText("ceditor_campaign_variable");
        variable.alliance = campaign.alliances[0];

        definition.variables.Add(variable);

        return variable;
    }

    /// <summary>
    /// Changes only the data; the marker does not move until PlaceVariableMarker runs again.
    /// </summary>
    public void SetVariableLocation(CampaignVariable variable, float x, float y)
    {
        variable.position = new Vector3(x, 0, y);
    }

    /// <summary>
    /// Replacing rather than adding keeps one marker per variable: the old object is destroyed and
    /// its entry removed from variableMarkers before the new one is built. The break after Remove
    /// avoids changing the list mid-loop.
    /// </summary>
    public void PlaceVariableMarker(CampaignVariable variable, float height)
    {
        if (variable.gameObject != null)
        {
            GameObject.Destroy(variable.gameObject);
            variable.gameObject = null;

            foreach (CampaignVariableMarker m in App.campaignController.variableMarkers)
            {
                if (m.variable == variable)
                {
                    App.campaignController.variableMarkers.Remove(m);
                    break;
                }
            }
        }


        CampaignVariableMarker marker = new CampaignVariableMarker(variable);

        GameObject gameObject = GameObject.Instantiate(App.campaignController.variableMarker, variable.position, Quaternion.Euler(20, Random.Range(40, -50), 0)) as GameObject;
        Transform ball = gameObject.transform.Find("Ball");
        ball.GetComponent<Renderer>().material.color = marker.variable.alliance.color;
        
        // Taken before the height offset is applied, so it is the ball's screen point with the pin
        // at variable.position, which is also pinAnim.finalPosition. It uses wherever Camera.main
        // is at this moment.
        marker.hotspot = Camera.main.WorldToScreenPoint(ball.position);

        CampaignPinAnim pinAnim = gameObject.GetComponent<CampaignPinAnim>();
        pinAnim.finalPosition = marker.variable.position;
        gameObject.transform.position += new Vector3(0, height, 0);

        variable.gameObject = gameObject;
        App.campaignController.variableMarkers.Add(marker);
    }

    /// <summary>
    /// Removes only the scene objects and the marker list; the variables stay in the definition.
    /// </summary>
    public void RemoveAllVariableMarkers()
    {
        foreach (CampaignVariableMarker marker in App.campaignController.variableMarkers)
        {
            if (marker.variable.gameObject != null)
            {
                GameObject.Destroy(marker.variable.gameObject);
                marker.variable.gameObject = null;
            }
        }

        App.campaignController.variableMarkers.Clear();
    }

    /// <summary>
    /// The text is stored both on the record and in localisation under "maptext_" + id (id 4 gives
    /// "maptext_4"). 90° on X lays the text flat on the map, and the given angle turns it about the
    /// vertical axis.
    /// </summary>
    public CampaignMapText AddMapText(string text, float x, float y, int size, float rotation)
    {
        CampaignMapText mapText = new CampaignMapText();
        mapText.id = definition.currentTextId; // need to store ID number for referencing translations
        mapText.position = new Vector3(x, 0, y);
        mapText.rotation = Quaternion.Euler(90, rotation, 0);
        mapText.fontSize = size;
        mapText.text = text;
        definition.currentTextId++;

        definition.campaignMapText.Add(mapText);

        Localisation.SetCampaignText("maptext_" + mapText.id, text);

        return mapText;
    }

    /// <summary>
    /// The shown text comes from localisation under the record's id, not from mapText.text, so it
    /// is whatever is currently stored under that key.
    /// </summary>
    public void PlaceMapText(CampaignMapText mapText)
    {
        GameObject gameObject = new GameObject("MapText");
        gameObject.AddComponent<MeshRenderer>();
        TextMesh mesh = gameObject.AddComponent<TextMesh>();
        mesh.font = App.campaignController.mapFont;
        mesh.text = Localisation.GetLocalCampaignText("maptext_" + mapText.id);
        mesh.anchor = TextAnchor.MiddleCenter;
        mesh.alignment = TextAlignment.Center;
        mesh.fontSize = mapText.fontSize;
        mesh.characterSize = 0.1f;
        gameObject.transform.position = mapText.position;
        gameObject.transform.rotation = mapText.rotation;
        gameObject.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        gameObject.GetComponent<Renderer>().receiveShadows = false;
        // sharedMaterial here is the font's own material, so the colour and shader set next apply
        // to every renderer that uses mapFont.material, not just this one.
        gameObject.GetComponent<Renderer>().sharedMaterial = App.campaignController.mapFont.material;
        gameObject.GetComponent<Renderer>().sharedMaterial.color = new Color(0, 0, 0, 0.7f);
        gameObject.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("GGG/CampaignText");

        CampaignGameObject campaignObject = gameObject.AddComponent<CampaignGameObject>();
        campaignObject.campaignObject = mapText;

        // campaignObject.transform is the same transform as gameObject's.
        campaignObject.transform.parent = App.campaignController.mapTextFolder.transform;

        // Added after the text mesh is set up, so its automatic size fits the rendered text.
        gameObject.AddComponent<BoxCollider>();
        gameObject.layer = 13; // campaign map text
    }
    #endregion
}
