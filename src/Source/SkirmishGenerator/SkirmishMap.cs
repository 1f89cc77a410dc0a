/*
 * Sets up a single-player skirmish scenario on a randomly generated map, then fills it with
 * briefings, objectives and triggers. Construction creates four default alliances, each with one
 * faction: alliance 0 holds no-man's-land, alliance 1 the impassable faction, alliance 2 the human
 * player and alliance 3 an AI side. AddAlliance, RemoveAlliance, BuildTeamsFromArray and SetSize
 * then shape the setup. Launch makes the game current and loads the game scene, and Build
 * generates the map and derives everything else from its capture points. Much of the code assumes
 * an alliance's id equals its list index, and that every alliance from index 2 up is a playing
 * side with a team.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkirmishMap
{
    public Game game;
    public RandomMap randomMap;
    /// <summary>
    /// Index into sizeDimensions and resourceMultipliers; SetSize keeps it in 0..3.
    /// </summary>
    private int size = 1;

    public Date date;
    public int daysPerTurn;
    /// <summary>
    /// Base side length in hexes for each size index; SetSize stretches it by the map's aspect
    /// ratio.
    /// </summary>
    private int[] sizeDimensions = new int[] { 30, 40, 50, 60 };
    /// <summary>
    /// Resource multiplier for each size index, parallel to sizeDimensions.
    /// </summary>
    private float[] resourceMultipliers = new float[] { 0.5f, 1f, 1.33f, 2.8f };

    /// <summary>
    /// Start hex for each alliance, by alliance index; allocated in Launch and read by
    /// CreateBriefing.
    /// </summary>
    public Hex[] bases;

    /// <summary>
    /// Winning score: the score triggers test points_&lt;team&gt; against controlPointCap - 1 (29)
    /// and then set it to 30.
    /// </summary>
    const int controlPointCap = 30;
    /// <summary>
    /// Distance from the cap for the imminent-victory popup, whose tested value is 30 - 10 - 1 =
    /// 19.
    /// </summary>
    const int controlPointWarning = 10;
    const int controlPointTurnIncrement = 1;
    /// <summary>
    /// Income per secondary capture point, paid at setup to a starting owner's factions and changed
    /// by the captured and lost triggers.
    /// </summary>
    const int capPointIncome = 20;

    /// <summary>
    /// Running ids for triggers and effects; CreateTriggers continues from their current values, so
    /// each trigger and effect gets its own id.
    /// </summary>
    public int triggerId;
    public int effectId;
    /// <summary>
    /// Drawn once per Initialise from Unity's random generator over the int range.
    /// </summary>
    public int seed;

    /// <summary>
    /// Creates a fresh Game for the skirmish.
    /// </summary>
    public SkirmishMap(RandomMap randomMap)
    {
        game = new Game();
        Initialise(randomMap, game);
    }

    /// <summary>
    /// Uses a caller-supplied Game, whose scenario Initialise replaces.
    /// </summary>
    public SkirmishMap(RandomMap randomMap, Game game)
    {
        Initialise(randomMap, game);
    }

    void Initialise(RandomMap randomMap, Game game)
    {
        this.game = game;
        game.gameType = App.gameTypes.SP;

        // Back-links the scenario to this map so it can be reached from the game.
        game.scenario = new Scenario();
        game.scenario.skirmishMap = this;
        game.scenario.useUpkeep = true;
        seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);

        game.scenario.turnLimit = 40;

        // Indexes 0 to 3 below assume CreateDefaultAlliances returns at least four alliances;
        // index 2 is the human player and becomes both the starting and the current alliance.
        game.scenario.alliances = FilesNew.CreateDefaultAlliances();
        game.scenario.alliances[0].control = AllianceControl.type.ai;
        game.scenario.alliances[1].control = AllianceControl.type.ai;
        game.scenario.alliances[2].control = AllianceControl.type.human;
        game.scenario.alliances[3].control = AllianceControl.type.ai;

        game.scenario.playerAlliance = game.scenario.alliances[2];
        game.scenario.startingAlliance = game.scenario.playerAlliance;
        game.scenario.state.currentAlliance = game.scenario.playerAlliance;

        // One faction per default alliance, in alliance order, each taking the next faction id
        // from the scenario.
        Faction faction;
        faction = new Faction(game.scenario.AssignNextFactionId(), App.noMansLand);
        faction.SetAlliance(game.scenario.alliances[0]);
        game.scenario.factions.Add(faction);

        faction = new Faction(game.scenario.AssignNextFactionId(), App.GetFactionTypeByName("impassable"));
        faction.SetAlliance(game.scenario.alliances[1]);
        game.scenario.factions.Add(faction);

        faction = new Faction(game.scenario.AssignNextFactionId(), App.noMansLand);
        faction.SetAlliance(game.scenario.alliances[2]);
        game.scenario.factions.Add(faction);

        faction = new Faction(game.scenario.AssignNextFactionId(), App.noMansLand);
        faction.SetAlliance(game.scenario.alliances[3]);
        game.scenario.factions.Add(faction);

        game.scenario.state.climate = App.defaultClimate;

        SetRandomMap(randomMap);
    }

    /// <summary>
    /// A null map is ignored, keeping the previous map and size; otherwise the size resets to index
    /// 1 (base 40 hexes).
    /// </summary>
    public void SetRandomMap(RandomMap randomMap)
    {
        if (randomMap != null)
        {
            this.randomMap = randomMap;
            SetSize(1);
        }
    }

    /// <summary>
    /// Shifts every later alliance down one slot and renumbers its id to the new index, then drops
    /// the duplicated last slot, so id stays equal to index. Example: with ids 0..5, removing 3
    /// moves 4 into slot 3 (id 3) and 5 into slot 4 (id 4), then removes slot 5. A player on the
    /// removed alliance is detached from it.
    /// </summary>
    public void RemoveAlliance(Alliance alliance)
    {
        for (int a = alliance.id; a < game.scenario.alliances.Count - 1; a++)
        {
            game.scenario.alliances[a] = game.scenario.alliances[a + 1];
            game.scenario.alliances[a].id = a;
        }
        if (alliance.player != null)
        {
            alliance.player.SetAlliance(null);
        }
        game.scenario.alliances.RemoveAt(game.scenario.alliances.Count - 1);
    }

    /// <summary>
    /// Appends an AI alliance whose id is the current count, so id equals index, and gives it one
    /// no-man's-land faction like the default alliances.
    /// </summary>
    public Alliance AddAlliance()
    {
        Alliance alliance = new Alliance();
        alliance.id = game.scenario.alliances.Count;
        alliance.control = AllianceControl.type.ai;
        game.scenario.alliances.Add(alliance);

        Faction faction = new Faction(game.scenario.AssignNextFactionId(), App.noMansLand);
        faction.SetAlliance(alliance);
        game.scenario.factions.Add(faction);

        return alliance;
    }

    /// <summary>
    /// Wraps any index into 0..3, negatives included: 5 becomes 1, and -1 % 4 = -1 becomes 3. Width
    /// is base * sqrt(aspect) and height base / sqrt(aspect), so width/height follows the aspect
    /// ratio and the area stays near base squared. Example: index 1 (40) with aspect 2 gives width
    /// round(56.57) = 57 and height round(28.28) = 28. Needs randomMap set, since it reads its
    /// aspect ratio.
    /// </summary>
    public void SetSize(int size)
    {
        this.size = size % sizeDimensions.Length;
        if (this.size < 0)
        {
            this.size += sizeDimensions.Length;
        }

        game.scenario.mapHexWidth = Mathf.RoundToInt(sizeDimensions[this.size] * (randomMap.aspectRatio/Mathf.Sqrt(randomMap.aspectRatio)));
        game.scenario.mapHexHeight = Mathf.RoundToInt(sizeDimensions[this.size]/Mathf.Sqrt(randomMap.aspectRatio));
    }

    public int GetSize()
    {
        return size;
    }

    /// <summary>
    /// Indexes the table directly, without wrapping, so size must be 0..3.
    /// </summary>
    public int GetDimensions(int size)
    {
        return sizeDimensions[size];
    }

    public float GetResourceMultiplier()
    {
        return GetResourceMultiplier(size);
    }

    /// <summary>
    /// Like GetDimensions, takes an unwrapped index in 0..3.
    /// </summary>
    public float GetResourceMultiplier(int size)
    {
        return resourceMultipliers[size];
    }

    /// <summary>
    /// Makes this game current in App, sizes the bases array to the alliance count at this moment
    /// and loads the Game scene, so the alliance count must be final before Launch.
    /// </summary>
    public void Launch()
    {
        App.game = game;
        game.scenario.skirmishMap = this;
        this.bases = new Hex[game.scenario.alliances.Count];

        GeneralUI.InitLoading(true);
        App.mode = App.modes.scenario;
        Application.LoadLevel("Game");
    }

    /// <summary>
    /// Builds the playable scenario in a set order. Every hex starts owned by no-man's-land before
    /// randomMap.Generate runs. Alliances are named and given friends and foes before unit plates
    /// are built in a second pass. Briefing, objectives and triggers follow generation because they
    /// read the capture points, and triggers come last because they index the objective lists that
    /// CreateObjectives fills. The map is created at the end.
    /// </summary>
    public void Build()
    {
        game.version = App.version;
        foreach (Faction faction in game.scenario.factions)
        {
            faction.stats = new FactionStats(faction);
        }
        game.scenario.state.deployPhase = true;
        game.scenario.sharedFlags = true;
        int width = game.scenario.mapHexWidth;
        int height = game.scenario.mapHexHeight;

        game.scenario.map = new Map(width, height);
        game.scenario.map.Init();
        Hexes.Init(width, height);
        Faction noMansLand = game.scenario.GetFactionByType(App.noMansLand);
        for (int a = 0; a < game.scenario.hexes.Length; a++)
        {
            game.scenario.hexes[a].state.faction = noMansLand;
        }
        foreach (Alliance alliance in game.scenario.alliances)
        {
            if (alliance.factions.Count > 0)
            {
                alliance.name = alliance.factions[0].factionType.name;
            }
            else
            {
                alliance.name = "Alliance " + alliance.id;
            }
            alliance.SetFriendsAndFoes(game);
        }

        foreach (Alliance alliance in game.scenario.alliances)
        {
            alliance.BuildUnitPlates();
        }

        randomMap.Generate(this);
        Localisation.CreateSkirmishDictionary(game);

        CreateBriefing();
        CreateObjectives();
        CreateTriggers();

        game.scenario.map.Create();
    }

    /// <summary>
    /// Picks the first primary capture point (victoryPoint 1) and the first secondary one
    /// (victoryPoint 2) whose hex starts in alliance 0. The break runs only on a point that matches
    /// neither branch after both are found. Each playing alliance (index 2 up) gets pages 0, 1, 2,
    /// 3, or 0, 1, 3 when there is no secondary point, so list positions and page numbers then
    /// differ: position 2 holds page 3 and points at the base.
    /// </summary>
    void CreateBriefing()
    {
        CapturePoint primaryVP = null;
        CapturePoint secondaryVP = null;

        foreach (CapturePoint capturePoint in game.scenario.capturePoints)
        {
            if (primaryVP == null && capturePoint.victoryPoint == 1)
            {
                primaryVP = capturePoint;
            }
            else if (secondaryVP == null && capturePoint.victoryPoint == 2 && capturePoint.hex.state.faction.alliance.id == 0)
            {
                secondaryVP = capturePoint;
            }
            else if (primaryVP != null && secondaryVP != null)
            {
                break;
            }
        }

        for (int a = 2; a < game.scenario.alliances.Count; a++)
        {
            Alliance alliance = game.scenario.alliances[a];
            for(int page = 0; page < 4; page++)
            {
                if (page != 2 || secondaryVP != null)
                {
                    // The avatar is the first commander type that lists this alliance's first
                    // faction type, so each playing alliance needs at least one faction.
                    int avatar = FindFactionAvatar(alliance.factions[0]);
                    alliance.briefing.Add(new BriefingPage(page, avatar, null));
                }
            }
            alliance.briefing[0].hexes = new List<Hex>() { bases[a] };
            if (primaryVP != null)
            {
                alliance.briefing[1].hexes = new List<Hex>() { primaryVP.hex };
            }
            else
            {
                Debug.Log("ERROR: Random Map has no primary VP!");
            }
            if (secondaryVP != null)
            {
                alliance.briefing[2].hexes = new List<Hex>() { secondaryVP.hex };
                alliance.briefing[3].hexes = new List<Hex>() { bases[a] };
            }
            else
            {
                alliance.briefing[2].hexes = new List<Hex>() { bases[a] };
            }
        }
    }

    /// <summary>
    /// Gives each playing alliance, in objectives, a type-0 objective over all primary capture
    /// points, one type-1 objective per opposing team in team order, and a type-2 objective last.
    /// Because o is one counter for every alliance, objective ids are unique across alliances.
    /// Example: an alliance in team 0 of three teams gets [type 0, vs team 1, vs team 2, type 2].
    /// CreateTriggers relies on this layout: [0], then [1..] by opposing team, then the last entry.
    /// </summary>
    void CreateObjectives()
    {
        int o = 1;
        for (int a = 2; a < game.scenario.alliances.Count; a++)
        {
            Alliance alliance = game.scenario.alliances[a];
            Objective newObjective;

            newObjective = new Objective(o, alliance, 0, true);
            o++;
            newObjective.color = alliance.color;
            alliance.objectives.Add(newObjective);

            foreach (CapturePoint capturePoint in game.scenario.capturePoints)
            {
                if (capturePoint.victoryPoint == 1)
                {
                  newObjective.hexes.Add(capturePoint.hex);
                }
            }

            int t = 1;
            foreach (Team team in game.scenario.teams)
            {
                string teamString = string.Empty;
                if (team.alliances.Count > 1)
                {
                    teamString = " (" + Localisation.GetLocalText("team") + " " + t + ")";
                    t++;
                }

                // An opposing team with a single alliance lends that alliance's colour to the
                // objective.
                if (team != alliance.team)
                {
                    newObjective = new Objective(o, alliance, 1, true);
                    o++;
                    alliance.objectives.Add(newObjective);
                    if (team.alliances.Count == 1)
                    {
                        newObjective.color = team.alliances[0].color;
                    }
                }
            }

            newObjective = new Objective(o, alliance, 2, true);
            o++;
            alliance.objectives.Add(newObjective);

            // One optional objective in objectives2 covers every secondary capture point and is
            // made only when at least one exists, which is what lets CreateTriggers read
            // objectives2[0] when secondaryVPCount > 0.
            newObjective = null;
            List<Hex> hexes = new List<Hex>();
            foreach (CapturePoint capturePoint in game.scenario.capturePoints)
            {
                if(capturePoint.victoryPoint == 2)
                {
                    if (newObjective == null)
                    {
                        newObjective = new Objective(o, alliance, 0, false);
                        o++;
                        alliance.objectives2.Add(newObjective);
                    }
                    hexes.Add(capturePoint.hex);
                }
            }

            if (newObjective != null)
            {
                newObjective.hexes = hexes;
            }
        }
    }

    /// <summary>
    /// Fills a root folder with triggers built from teams, alliances and capture points: score
    /// victory, turn-limit victory, loss of all VPs, per-point scoring and income, a secondary-VP
    /// counter and two score popups.
    /// </summary>
    void CreateTriggers()
    {
        TriggerFolder folder = new TriggerFolder(0, "_root");
        game.scenario.folders.Add(folder);

        // Per alliance id, how many opposing-team objectives have been linked so far. Teams are
        // walked in the same order as in CreateObjectives, so the nth team an alliance is not in
        // maps to objectives[n]. Example: for an alliance in team 1 of teams 0, 1, 2, team 0 gives
        // objectives[1] and team 2 gives objectives[2].
        int[] objectiveCheck = new int[game.scenario.alliances.Count];
        Trigger trigger;
        foreach (Team team in game.scenario.teams)
        {
            
            trigger = new Trigger(triggerId, folder);
            triggerId++;
            GameTriggers.AddToFolder(trigger, folder);
            trigger.name = "Victory: Score T" + team.id;
            trigger.triggerEvent = TriggerEvent.roundPlayerStart;
            for (int a = 2; a < game.scenario.alliances.Count; a++)
            {
                Alliance alliance = game.scenario.alliances[a];
                if (alliance.team == team)
                {
                    // Members of the scoring team get their first objective tied to the condition
                    // and status 1 set on all their objectives, then the team's points are set to
                    // controlPointCap.
                    trigger.AddCondition(new TC_ScenarioVariable(new List<int> { 2, controlPointCap - 1 }, new List<string> { "points_" + team.id })).objective = alliance.objectives[0];
                    for (int o = 0; o < alliance.objectives.Count; o++)
                    {
                        trigger.AddEffect(new TE_ObjectiveStatus(effectId, new List<int> { alliance.id, 0, alliance.objectives[o].id, 1 }));
                        effectId++;
                    }
                    trigger.AddEffect(new TE_ScenarioVariable(effectId, new List<int> { controlPointCap, 0 }, new List<string> { "points_" + team.id }));
                    effectId++;
                }
                else
                {
                    // Other alliances get status 2 on every objective instead.
                    objectiveCheck[alliance.id]++;
                    trigger.AddCondition(new TC_ScenarioVariable(new List<int> { 2, controlPointCap - 1 }, new List<string> { "points_" + team.id })).objective = alliance.objectives[objectiveCheck[alliance.id]];
                    for (int o = 0; o < alliance.objectives.Count; o++)
                    {
                        trigger.AddEffect(new TE_ObjectiveStatus(effectId, new List<int> { alliance.id, 0, alliance.objectives[o].id, 2 }));
                        effectId++;
                    }
                    trigger.AddEffect(new TE_ScenarioVariable(effectId, new List<int> { controlPointCap, 0 }, new List<string> { "points_" + team.id }));
                    effectId++;
                }
            }
            game.scenario.triggers.Add(trigger);
        }

        // Turn-limit victory: compares this team's points with each other team's points and gives
        // status 1 on every objective of every alliance in the team.
        foreach (Team team in game.scenario.teams)
        {
            trigger = new Trigger(triggerId, folder);
            triggerId++;
            GameTriggers.AddToFolder(trigger, folder);
            trigger.name = "Victory: Turn Limit T" + team.id;
            trigger.triggerEvent = TriggerEvent.roundPlayerStart;
            trigger.AddCondition(new TC_CheckTurn(new List<int> { -1, 0, 0 }));
            for (int a = 0; a < game.scenario.teams.Count; a++)
            {
                Team team2 = game.scenario.teams[a];
                if (team2 != team)
                {                    
                    trigger.AddCondition(new TC_ScenarioVariable(new List<int> { 2, 0 }, new List<string> { "points_" + team.id, "points_" + team2.id }));
                }
            }
            
            for (int a = 0; a < team.alliances.Count; a++)
            {
                Alliance alliance = team.alliances[a];
                for (int o = 0; o < alliance.objectives.Count; o++)
                {
                    trigger.AddEffect(new TE_ObjectiveStatus(effectId, new List<int> { alliance.id, 0, alliance.objectives[o].id, 1 }));
                    effectId++;
                }
            }
            
            game.scenario.triggers.Add(trigger);
        }

        // Fires on hex capture and ties each alliance's last objective, the type-2 one that
        // CreateObjectives adds last, to a VP count for the team, with status 0 as the effect.
        foreach (Team team in game.scenario.teams)
        {
            trigger = new Trigger(triggerId, folder);
            triggerId++;
            GameTriggers.AddToFolder(trigger, folder);
            trigger.name = "Defeat: Lost all VPs T" + team.id;
            trigger.triggerEvent = TriggerEvent.hexCapture;
            foreach (Alliance alliance in team.alliances)
            {
                Objective alliancePrimaryObjective = alliance.objectives[alliance.objectives.Count-1];
                trigger.AddCondition(new TC_VPCount(new List<int>() { team.id, -1, -1, 0, 0 })).objective = alliancePrimaryObjective ;
                trigger.AddEffect(new TE_ObjectiveStatus(effectId, new List<int>() { alliance.id, 0, alliancePrimaryObjective.id, 0 }));
                effectId++;
            }
            game.scenario.triggers.Add(trigger);
        }

        // Counts secondary capture points for the counter triggers further down.
        int secondaryVPCount = 0;
        foreach (CapturePoint capturePoint in game.scenario.capturePoints)
        {
            if(capturePoint.victoryPoint == 1)
            {
                // One repeating trigger per team and primary point: when the team holds the hex at
                // a round start, it changes points_<team>, which feeds the score and turn-limit
                // triggers above.
                foreach (Team team in game.scenario.teams)
                {
                    trigger = new Trigger(triggerId, folder);
                    triggerId++;
                    GameTriggers.AddToFolder(trigger, folder);
                    trigger.name = "Victory Point: T" + team.id;
                    trigger.frequency = -1;
                    trigger.triggerEvent = TriggerEvent.roundPlayerStart;
                    trigger.AddCondition(new TC_CheckTurn(new List<int>() { 0, 2, 1 }));
                    trigger.AddCondition(new TC_HexOwnership(new List<int>() { capturePoint.hex.id, team.id, -1, -1 }));
                    trigger.AddEffect(new TE_ScenarioVariable(effectId, new List<int>() { 1, 1 }, new List<string>() { "points_" + team.id }));
                    effectId++;
                    game.scenario.triggers.Add(trigger);
                }
            }
            if (capturePoint.victoryPoint == 2)
            {
                secondaryVPCount++;
                // Each team gets a captured/lost pair per secondary point. If the team owns the
                // hex at start, only the lost trigger is active and the team's factions are paid
                // capPointIncome now; otherwise only the captured trigger is active. The team null
                // check covers hexes owned by alliances that have no team.
                foreach (Team team in game.scenario.teams)
                {
                    Trigger capturedTrigger = new Trigger(triggerId, folder);
                    triggerId++;
                    GameTriggers.AddToFolder(capturedTrigger, folder);
                    capturedTrigger.name = "Resource Point Captured: T" + team.id;
                    capturedTrigger.frequency = -1;
                    capturedTrigger.triggerEvent = TriggerEvent.hexCapture;
                    Trigger lostTrigger = new Trigger(triggerId, folder);
                    triggerId++;
                    GameTriggers.AddToFolder(lostTrigger, folder);
                    lostTrigger.name = "Resource Point Lost: T" + team.id;
                    lostTrigger.frequency = -1;
                    lostTrigger.triggerEvent = TriggerEvent.hexCapture;
                    capturedTrigger.AddCondition(new TC_HexOwnership(new List<int>() { capturePoint.hex.id, team.id, -1, -1, 1 }));
                    lostTrigger.AddCondition(new TC_HexOwnership(new List<int>() { capturePoint.hex.id, team.id, -1, -1, 0 }));

                    if (capturePoint.hex.state.faction.alliance.team != null && capturePoint.hex.state.faction.alliance.team.id == team.id)
                    {
                        capturedTrigger.active = false;
                        lostTrigger.active = true;
                        foreach (Alliance alliance in team.alliances)
                        {
                            // Pays into App.game, so Launch must have set it to this game before
                            // Build.
                            alliance.factions[0].AddIncome(capPointIncome, App.game.actualGameState);
                        }
                    }
                    else
                    {
                        capturedTrigger.active = true;
                        lostTrigger.active = false;
                    }

                    // Both triggers change the income of each alliance's first faction by
                    // capPointIncome, passing 1 in the captured trigger and 2 in the lost one.
                    foreach (Alliance alliance in team.alliances)
                    {
                        capturedTrigger.AddEffect(new TE_Income(effectId, new List<int>() { alliance.factions[0].id, 1, capPointIncome, capturePoint.hex.id, -1 }));
                        effectId++;
                        lostTrigger.AddEffect(new TE_Income(effectId, new List<int>() { alliance.factions[0].id, 2, capPointIncome, capturePoint.hex.id, -1 }));
                        effectId++;
                    }
                    // The captured trigger gives its partner state 1 and itself state 0, and the
                    // lost trigger does the reverse, matching the active flags set above.
                    for (int a = 0; a < game.scenario.teams.Count; a++)
                    {
                        capturedTrigger.AddEffect(new TE_TriggerState(effectId, new List<int>() { lostTrigger.id, 1 }));
                        effectId++;
                        lostTrigger.AddEffect(new TE_TriggerState(effectId, new List<int>() { capturedTrigger.id, 1 }));
                        effectId++;
                    }

                    capturedTrigger.AddEffect(new TE_TriggerState(effectId, new List<int>() { capturedTrigger.id, 0 }));
                    effectId++;
                    lostTrigger.AddEffect(new TE_TriggerState(effectId, new List<int>() { lostTrigger.id, 0 }));
                    effectId++;

                    game.scenario.triggers.Add(capturedTrigger);
                    game.scenario.triggers.Add(lostTrigger);
                }
            }
        }

        // Made only when some secondary point exists, which is also when objectives2[0] exists; it
        // passes the total secondary count, links the alliance's optional objective and has no
        // effects.
        if (secondaryVPCount > 0)
        {
            for (int a = 2; a < game.scenario.alliances.Count; a++)
            {
                Alliance alliance = game.scenario.alliances[a];

                trigger = new Trigger(triggerId, folder);
                triggerId++;
                GameTriggers.AddToFolder(trigger, folder);
                trigger.name = "Secondary VP Counter A" + alliance.id;
                trigger.frequency = -1;
                trigger.triggerEvent = TriggerEvent.hexCapture;
                Objective allianceSecondaryObjective = alliance.objectives2[0];
                trigger.AddCondition(new TC_VPCount(new List<int>() { -1, alliance.id, 0, 0, secondaryVPCount })).objective = allianceSecondaryObjective;
                game.scenario.triggers.Add(trigger);
            }
        }

        // Halfway popup: tests points_<team> against controlPointCap / 2 - 1 = 14. The team's own
        // alliances get the own-points text and all others the enemy text, so every playing
        // alliance must have a team.
        foreach (Team team in game.scenario.teams)
        {
            trigger = new Trigger(triggerId, folder);
            triggerId++;
            GameTriggers.AddToFolder(trigger, folder);
            trigger.name = "Event: Halfway Victory T" + team.id;
            trigger.triggerEvent = TriggerEvent.roundPlayerStart;
            trigger.AddCondition(new TC_ScenarioVariable(new List<int> { 2, controlPointCap/2 - 1 }, new List<string> { "points_" + team.id }));
            for (int a = 2; a < game.scenario.alliances.Count; a++)
            {
                if (game.scenario.alliances[a].team.id == team.id)
                {
                    trigger.AddEffect(new TE_EventPopup(effectId, new List<int>() { -1, -1, game.scenario.alliances[a].id, -1 }, new List<string>() { "special", "skirmish_event_own_points_halfway", "event_skirmish_halfway_own_points" }));
                    effectId++;
                }
                else
                {
                    trigger.AddEffect(new TE_EventPopup(effectId, new List<int>() { -1, -1, game.scenario.alliances[a].id, -1 }, new List<string>() { "special", "skirmish_event_enemy_points_halfway", "event_skirmish_halfway_enemy_points" }));
                    effectId++;
                }
            }
            game.scenario.triggers.Add(trigger);
        }

        // Same split of popups, tested against controlPointCap - controlPointWarning - 1 = 19.
        foreach (Team team in game.scenario.teams)
        {
            trigger = new Trigger(triggerId, folder);
            triggerId++;
            GameTriggers.AddToFolder(trigger, folder);
            trigger.name = "Event: Imminent Victory T" + team.id;
            trigger.triggerEvent = TriggerEvent.roundPlayerStart;
            trigger.AddCondition(new TC_ScenarioVariable(new List<int> { 2, controlPointCap - controlPointWarning - 1 }, new List<string> { "points_" + team.id }));
            for (int a = 2; a < game.scenario.alliances.Count; a++)
            {
                if (game.scenario.alliances[a].team.id == team.id)
                {
                    trigger.AddEffect(new TE_EventPopup(effectId, new List<int>() { -1, -1, game.scenario.alliances[a].id, -1 }, new List<string>() { "special", "skirmish_event_own_points_warning", "event_skirmish_warning_own_points" }));
                    effectId++;
                }
                else
                {
                    trigger.AddEffect(new TE_EventPopup(effectId, new List<int>() { -1, -1, game.scenario.alliances[a].id, -1 }, new List<string>() { "special", "skirmish_event_enemy_points_warning", "event_skirmish_warning_enemy_points" }));
                    effectId++;
                }
            }
            game.scenario.triggers.Add(trigger);
        }
    }

    /// <summary>
    /// Returns the id of the first commander type, in App.commanderTypes order, whose faction types
    /// include this faction's type, or 0 if none does.
    /// </summary>
    int FindFactionAvatar(Faction faction)
    {
        foreach (CommanderType commanderType in App.commanderTypes)
        {
            foreach (FactionType factionType in commanderType.factionTypes)
            {
                if (faction.factionType.id == factionType.id)
                {
                    return commanderType.id;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Alliance 2 always starts team 0. Each teamLinks[i] puts alliance i + 3 into alliance i + 2's
    /// team; otherwise that alliance opens a new team with the next id, which for alliances 4 and 5
    /// happens only if they exist. Example: links {false, true, false} with five alliances give
    /// team 0 {2} and team 1 {3, 4}. Needs at least three link flags and alliance 3.
    /// </summary>
    public void BuildTeamsFromArray(bool[] teamLinks)
    {
        Team team = new Team(0);
        team.AddAlliance(game.scenario.GetAllianceById(2));
        game.scenario.teams.Add(team);

        int t = 1;

        if (teamLinks[0])
        {
            game.scenario.teams[0].AddAlliance(game.scenario.GetAllianceById(3));
        }
        else
        {
            team = new Team(t);
            team.AddAlliance(game.scenario.GetAllianceById(3));
            game.scenario.teams.Add(team);
            t++;
        }

        if (teamLinks[1])
        {
            game.scenario.GetAllianceById(3).team.AddAlliance(game.scenario.GetAllianceById(4));
        }
        else if(game.scenario.alliances.Count > 4)
        {
            team = new Team(t);
            team.AddAlliance(game.scenario.GetAllianceById(4));
            game.scenario.teams.Add(team);
            t++;
        }

        if (teamLinks[2])
        {
            game.scenario.GetAllianceById(4).team.AddAlliance(game.scenario.GetAllianceById(5));
        }
        else if (game.scenario.alliances.Count > 5)
        {
            team = new Team(t);
            team.AddAlliance(game.scenario.GetAllianceById(5));
            game.scenario.teams.Add(team);
            t++;
        }
    }
}
