/*
 * Represents one side in a scenario: its colour, the materials generated from that colour, its
 * relationships to other alliances and its turn-order queries. ApplyColour and BuildUnitPlates
 * tint shared textures with color to build per-alliance materials, so color must be set before
 * either runs. SetFriendsAndFoes fills the ally and enemy arrays, which IsHostileToAlliance,
 * IsAlliedToAlliance, CanActivelyBeAttackedByAlliance, HasHumanOpponent and GetMaxUnitStrength
 * read, so it must run first. GetNextAlliance, IsLastAlliance and GetPositionInPhaseOrder treat
 * alliance ids as turn positions that wrap from the last id back to 0.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Alliance
{
    public string name;
    public int id;
    public bool neutral;
    public List<Faction> factions = new List<Faction>();
    public Team team;
    /// <summary>
    /// Grey until assigned; ApplyColour and BuildUnitPlates multiply textures by this value.
    /// </summary>
    public UnityEngine.Color color = Color.grey;
    public Material unitPlate;
    public Material unitPlateAlpha;
    public Material counterMaterial;
    public Material stratIconMaterial;
    /// <summary>
    /// Built by ApplyColour only when the emblem is tinted; otherwise it stays unassigned.
    /// </summary>
    private Texture2D emblem;
    public Material emblemMaterial;
    public Material capPointFlag;
    public Theme theme;
    public AllianceStats stats = new AllianceStats();

    // Naval Operations
    public int resources;
    public int income;

    // Air Operations
    public byte offMapAirSupply;
    public int facing;
    // Allied/Enemy Alliances
    public Alliance[] allies = new Alliance[0];
    public Alliance[] enemies = new Alliance[0];
    /// <summary>
    /// Indexed by alliance id, not by position in allies or enemies; these arrays stay empty until
    /// SetFriendsAndFoes sizes them to the scenario's alliance count, and until then the id lookups
    /// throw.
    /// </summary>
    public bool[] ally = new bool[0];
    public bool[] enemy = new bool[0];

    public int outcome = 2;
    public List<BriefingPage> briefing = new List<BriefingPage>();
    public List<Objective> objectives = new List<Objective>();
    public List<Objective> objectives2 = new List<Objective>();

    public byte[] outcomeMessageIDs = new byte[] {0, 1, 2, 3, 4};

	public AllianceControl.type control;
	public Player player;
		
	public Alliance() {}

	public Alliance(int id)
	{
		this.id = id;
	}

	public void ApplyColour(bool useEmblemColour)
    {
        int mipmaps;

        // emblem material
        if (useEmblemColour || App.game.scenario.skirmishMap != null)
        {

            Texture2D baseEmblem = LoadAsset.LoadContentTexture("Graphics/Emblems/emblem_coloured.tga", true, true, true, (int)GeneralUI.texResolution.emblem, false);
            emblem = new Texture2D(baseEmblem.width, baseEmblem.height);
            Texture2D colourMask = LoadAsset.LoadContentTexture("Graphics/Emblems/colour_mask.png", true, true, true, (int)GeneralUI.texResolution.emblem, false);
            // The mip count comes from the new emblem, and every level reads the base emblem and
            // the mask at the same pixel index, so both source textures must match in size and mip
            // levels.
            mipmaps = emblem.mipmapCount;
            for (int i = 0; i < mipmaps; i++)
            {
                Color[] colors = baseEmblem.GetPixels(i);
                Color[] mask = colourMask.GetPixels(i);
                for (int j = 0; j < colors.Length; j++)
                {
                    // The mask blends each channel between tinted and untouched: base 0.8, colour
                    // 0.5 and mask 0.5 give 0.8*0.5*0.5 + 0.8*0.5 = 0.6. Mask 1 gives full tint,
                    // mask 0 leaves the pixel as it was, and alpha is kept.
                    float rColor = colors[j].r * color.r * mask[j].r + colors[j].r * (1 - mask[j].r);
                    float gColor = colors[j].g * color.g * mask[j].g + colors[j].g * (1 - mask[j].g);
                    float bColor = colors[j].b * color.b * mask[j].b + colors[j].b * (1 - mask[j].b);
                    colors[j] = new Color(rColor, gColor, bColor, colors[j].a);
                }
                emblem.SetPixels(colors, i);
            }
            emblem.Compress(true);
            // update
            emblem.Apply(false, true);
            emblemMaterial = new Material(App.map.emblemsShader);
            emblemMaterial.mainTexture = emblem;

            // The sources are unloaded only after their pixels have been copied into the new
            // emblem.
            LoadAsset.Unload(baseEmblem);
            LoadAsset.Unload(colourMask);
        }

        // cap point flag material
        capPointFlag = new Material(Shader.Find("SELLEREN/VP Flag"));
        Texture2D capFlag = LoadAsset.LoadContentTexture("Graphics/Flags/capPointFlag_coloured.png", true, true, true, (int)GeneralUI.texResolution.capFlag, false);
        mipmaps = capFlag.mipmapCount;
        for (int i = 0; i < mipmaps; i++)
        {
            Color[] colors = capFlag.GetPixels(i);
            for (int j = 0; j < colors.Length; j++)
            {
                // Plain multiply with no mask, so a white pixel becomes exactly the alliance
                // colour. The loaded flag texture itself is changed, not a copy.
                float rColor = colors[j].r * color.r;
                float gColor = colors[j].g * color.g;
                float bColor = colors[j].b * color.b;
                colors[j] = new Color(rColor, gColor, bColor, colors[j].a);
            }
            capFlag.SetPixels(colors, i);
        }
        capFlag.Compress(true);
        // update
        capFlag.Apply(false, true);
        capPointFlag.mainTexture = capFlag;
    }

    public void ConsumeResources(int amount)
    {
        // Has no lower bound, so resources can drop below zero.
        resources -= amount;
    }

	/// <summary>
	/// True when the next id wraps back to the starting alliance. When the start id is 2, a next id
	/// of 0 or 1 also counts as last. Example: with 4 alliances and start 1, alliance 0 is last.
	/// </summary>
	public bool IsLastAlliance()
	{
		// is that last alliance
		if (GetNextAlliance().id == App.game.scenario.startingAlliance.id || (GetNextAlliance().id < 2 && App.game.scenario.startingAlliance.id == 2))
			return true;
		return false;
	}

    public bool IsPlayerAlliance()
    {
		if (App.mode == App.modes.campaign || App.mode == App.modes.campaignEditor) {
			return id == App.game.campaign.playerAlliance.id;
		} else {
            return id == App.game.scenario.playerAlliance.id;
		}
    }

    // find the next alliance, loops back to 0
    public Alliance GetNextAlliance()
    {
        // With 3 alliances, id 2 gives (2+1) % 3 = 0.
        return App.game.scenario.GetAllianceById((id + 1) % App.game.scenario.alliances.Count);
    }

	// find the next human alliance as per the phase order
	//  if current alliance is human, it must be the next one after
	//  otherwise loops from the 0 index
	public Alliance GetNextHumanAlliance(Scenario scenario)
	{
		// Before this alliance is reached, the first active human (player null or active) is kept
		// as a fallback, and this can be this alliance itself. After it, the first active human
		// found is returned. With 0 human, 1 self and 2 AI, nothing follows, so 0 is returned.
		bool get = false;
		Alliance alliance = null;
		for (int i = 0; i < scenario.alliances.Count; i++)
		{
			//skip alliances until current alliance is reached
			if (!get)
			{
				//if current index is human, get it
				if (alliance == null && scenario.alliances[i].control == AllianceControl.type.human)
                {
                    if (scenario.alliances[i].player == null || scenario.alliances[i].player.active)
                        alliance = scenario.alliances[i];

				}

				if (scenario.alliances[i].id == id) {
					get = true;
				}
			} else {
				//get the first human after the current
                if (scenario.alliances[i].control == AllianceControl.type.human)
                {
                    if (scenario.alliances[i].player == null || scenario.alliances[i].player.active)
                        return scenario.alliances[i];
                }
			}
		}
		return alliance;
	}

    // has current game knowledge of real stuff
	// an alliance can be untargetable if ally and only ally left
    public bool CanActivelyBeAttackedByAlliance(Alliance alliance)
	{
		// Alliance 0 is never a valid target, even when marked hostile.
		if (IsHostileToAlliance(alliance))
		{
			// alliance 0 is always neutral
			if (alliance.id == 0)
				return false;
			return true;
		}
		// is hostile is false if target is nearly ally
		return false;
	}

	public bool IsHostileToAlliance(Alliance alliance)
	{
		return enemy[alliance.id];
	}

    public bool IsAlliedToAlliance(Alliance alliance)
    {
        return ally[alliance.id];
    }

	public bool HasHumanOpponent()
	{
		// if true, attackers cannot be hidden from the player
		for (int i = 0; i < enemies.Length; i++)
		{
			// Only hostile alliances are checked, so a human ally returns false.
			if (enemies[i].control == AllianceControl.type.human)
				return true;
		}
		return false;
	}

    public Faction GetFactionByName(string factionName)
    {
        for (int i = 0; i < factions.Count; i++)
        {
            if (factions[i].factionType.name == factionName)
            {
                return factions[i];
            }
        }
        return null;
    }

    public void BuildUnitPlates()
    {
        // The old plate materials are destroyed so repeated calls do not leave orphaned materials.
        UnityEngine.Object.DestroyImmediate(unitPlate);
        UnityEngine.Object.DestroyImmediate(unitPlateAlpha);

        // Copies the shared texture so that tinting does not change the plate for other alliances.
        Texture2D plateBackground = UnityEngine.Object.Instantiate(GeneralUI.unitPlateTexture);
        Color[] plateBaseColours = plateBackground.GetPixels();
        Color[] plateColourMask = GeneralUI.unitPlateMask.GetPixels();
        // merge

        for (int i = 0; i < plateBackground.width; i++)
        {
            for (int j = 0; j < plateBackground.height; j++)
            {
                // The mask must have the same dimensions as the plate texture because both share
                // this index.
                int index = i * plateBackground.height + j;
                if (plateColourMask[index].a != 0)
                {
                    Color newMaskColor = new Color(color.r * plateColourMask[index].r, color.g * plateColourMask[index].g, color.b * plateColourMask[index].b, 1);
                    // Mask alpha blends toward the tinted mask colour: with alpha 0.25 the result
                    // is 75% base and 25% tint. Pixels with zero alpha are left unchanged.
                    plateBaseColours[index] = plateBaseColours[index] * (1 - plateColourMask[index].a) + newMaskColor * plateColourMask[index].a;
                }
            }
        }
        plateBackground.SetPixels(plateBaseColours, 0);
        plateBackground.Apply();
        // assign
        unitPlate = new Material(App.map.emblemsBgShader);
        unitPlate.name = "Unit Plate Alliance " + id;
        unitPlate.mainTexture = plateBackground;
        // Both plate materials share one texture and differ only in shader.
        unitPlateAlpha = new Material(App.map.emblemsBgAlphaShader);
        unitPlateAlpha.name = "Unit Plate Alpha Alliance " + id;
        unitPlateAlpha.mainTexture = plateBackground;

        // 3D map icons
        // strat icons
        stratIconMaterial = new Material(App.map.counterIcon);
        stratIconMaterial.color = color;

        // clone the prefab material, otherwise it get overwritten when any enviro stuff is loaded for the alliance colour
        counterMaterial = UnityEngine.Object.Instantiate(Resources.Load("Materials/CounterTop")) as Material;
        counterMaterial.color = color;
        counterMaterial.name = "Counter Base (Alliance " + id + ")";
    }

    public void SetFriendsAndFoes(Game game)
    {
        // The allies array is sized to the team, or to 1 for self alone. Enemies get all alliances
        // minus allies minus one. Example: with 5 alliances, neutral 0 and a two-member team,
        // allies = 2 and enemies = 5-2-1 = 2.
        int allyIndex = 0;
        // teams
        if (team != null)
        {
            allies = new Alliance[team.alliances.Count];
        }
        else
        {
            allies = new Alliance[1];
        }
        ally = new bool[game.scenario.alliances.Count];
        int enemyIndex = 0;

        if (neutral)
        {
            enemies = new Alliance[0];
        }
        else
        {
            enemies = new Alliance[game.scenario.alliances.Count - allies.Length - 1];
        }
        enemy = new bool[game.scenario.alliances.Count];

        foreach (Alliance alliance in game.scenario.alliances)
        {
            // Self is always listed as an ally, even when neutral.
            if (id == alliance.id)
            {
                ally[alliance.id] = true;
                allies[allyIndex] = alliance;
                allyIndex++;
            }
            else if (!neutral && !alliance.neutral)
            {
                if (team != null && alliance.team != null && team.id == alliance.team.id)
                {
                    ally[alliance.id] = true;
                    allies[allyIndex] = alliance;
                    allyIndex++;
                }
                // A teamless alliance is treated as an enemy by every other non-neutral alliance.
                if (alliance.team == null || team == null || team.id != alliance.team.id)
                {
                    enemy[alliance.id] = true;
                    enemies[enemyIndex] = alliance;
                    enemyIndex++;
                }
            }
        }
    }

	/// <summary>
	/// Counts steps from the starting alliance, wrapping around. With 4 alliances and start 2: id 3
	/// gives 1, id 0 gives 2 and id 1 gives 3.
	/// </summary>
	public int GetPositionInPhaseOrder(Scenario scenario) {
		if (id == scenario.startingAlliance.id)
			return 0;
		if (id > scenario.startingAlliance.id)
			return id - scenario.startingAlliance.id;
		return scenario.alliances.Count - scenario.startingAlliance.id + id;
	}

	public int GetMaxUnitStrength() {
		// Only AI alliances hostile to the player are scaled by difficulty; every other alliance
		// gets 100.
		if (control == AllianceControl.type.ai && IsHostileToAlliance(App.game.scenario.playerAlliance)) {
			return (int)(100 * App.unitStrengthMaxFactor[App.game.difficulty]);
		} else {
			return 100;
		}
	}

	public int GetMaxUnitStrengthCapped() {
		// A difficulty factor above 1, such as 1.2 giving 120, is clamped back to 100.
		return Mathf.Min(100, GetMaxUnitStrength());
	}
	public bool IsCurrentAlliance()
	{
		// Checks against the actual game state rather than any other state.
		return IsCurrentAlliance(App.game.actualGameState);
	}

	public bool IsCurrentAlliance(GameState gameState)
	{
		if (App.game.scenario.State(gameState).currentAlliance.id == id)
			return true;
		return false;
	}

}
