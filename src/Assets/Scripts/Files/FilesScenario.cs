using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class FilesScenario
{
  public static void Read(Game game, Stream stream, long position, long length = 0)
  {
    Scenario scenario = game.scenario;
    if (scenario == null) return;
    BinaryReader reader = new BinaryReader(stream);
    stream.Position = position;
    GameState gameState = game.actualGameState;
    if (scenario.skirmishMap == null) Localisation.LoadScenario((game.fileName == scenario.fileName ? game.GetPath() : scenario.GetFullPath()) + scenario.fileName + "/");

    // Scenario
    if (Files.CompareVersions(game.version, "1.8.4") == "newer") reader.ReadString(); // file name, already in the header
    if (Files.CompareVersions(game.version, "2.1.0") == "newer") reader.ReadString(); // description, read from the scenario texts
    if (Files.CompareVersions(game.version, "3.0.5") == "newer") scenario.turnLimit = reader.ReadInt32();
    float day = reader.ReadInt32();
    int month = reader.ReadInt32();
    int year = reader.ReadInt32();
    if (scenario.state.date == null) scenario.state.date = new Date(day, month, year);
    if (Files.CompareVersions(game.version, "1.8.5") == "newer") scenario.state.turn = reader.ReadInt32();
    scenario.playToLimit = reader.ReadBoolean();
    scenario.outcome = reader.ReadSByte();
    scenario.daysPerTurn = reader.ReadInt32();
    if (Files.CompareVersions(game.version, "1.3.7") == "older") reader.ReadInt32();

    // Alliances
    foreach (Alliance alliance in scenario.alliances)
    {
      alliance.resources = reader.ReadInt32();
      alliance.income = reader.ReadInt32();
      alliance.facing = reader.ReadInt32();
      if (Files.CompareVersions(game.version, "0.5.5") == "newer" && Files.CompareVersions(game.version, "2.7.9") == "older")
      {
        int n = reader.ReadInt32();
        for (int i = 0; i < n; i++) reader.ReadInt32();
      }
      alliance.offMapAirSupply = reader.ReadByte();
    }

    // Factions
    int numFactions = reader.ReadInt32();
    for (int i = 0; i < numFactions; i++)
    {
      Faction faction = scenario.GetFactionById(reader.ReadInt32());
      faction.state.resources = reader.ReadInt32();
      faction.state.income = reader.ReadInt32();
      for (int j = 0; j < faction.state.command.Count; j++) faction.state.command[j] = reader.ReadInt32();
      faction.coreFunds = reader.ReadInt32();
      if (Files.CompareVersions(game.version, "1.2.5") == "newer") faction.auxInvestements = reader.ReadInt32();
      if (Files.CompareVersions(game.version, "2.2.7") == "newer") faction.canPurchase = reader.ReadBoolean();
      if (Files.CompareVersions(game.version, "2.4.0") == "newer") faction.specialisationPoints = reader.ReadInt32();
      if (Files.CompareVersions(game.version, "2.7.8") == "newer")
      {
        faction.specialisations.Clear();
        int n = reader.ReadInt32();
        for (int j = 0; j < n; j++)
        {
          Specialisation specialisation = new Specialisation(faction, GameSpecialisations.GetSpecialisationTypeById(reader.ReadInt32()));
          specialisation.id = reader.ReadInt32();
          reader.ReadInt32(); // faction
          if (specialisation.type == null) faction.specialisations.Remove(specialisation);
        }
      }
      faction.stats = new FactionStats(faction);
      if (Files.CompareVersions(game.version, "1.3.8") == "newer") faction.stats.Load(reader, game.version);
    }

    // Scenario settings
    scenario.focusedField = reader.ReadByte();
    scenario.sharedFlags = reader.ReadBoolean();
    if (Files.CompareVersions(game.version, "1.4.2") == "newer") scenario.useUpkeep = reader.ReadBoolean();
    if (Files.CompareVersions(game.version, "1.7.0") == "newer") scenario.noFoW = reader.ReadBoolean();

    // Map
    int width = reader.ReadInt32();
    int height = reader.ReadInt32();
    reader.ReadInt32(); // number of hexes
    if (Files.CompareVersions(game.version, "1.9.7") == "newer") reader.ReadInt32();
    scenario.mapHexWidth = width;
    scenario.mapHexHeight = height;
    scenario.map = new Map(width, height);
    scenario.map.Init();
    Hexes.Init(width, height);

    for (int x = 0; x < width; x++)
    {
      for (int y = 0; y < height; y++)
      {
        Hex hex = Map.GetHex(x, y);
        TerrainType terrainType = App.GetTerrainTypeById(reader.ReadInt32());
        hex.SetTerrainType(terrainType, reader.ReadInt32());
        hex.riverType = reader.ReadInt32();
        for (int i = 0; i < hex.rivers.Length; i++) hex.rivers[i] = reader.ReadBoolean();
        hex.roadType = reader.ReadInt32();
        for (int i = 0; i < hex.roads.Length; i++) hex.roads[i] = reader.ReadBoolean();
        hex.railType = reader.ReadInt32();
        for (int i = 0; i < hex.rails.Length; i++) hex.rails[i] = reader.ReadBoolean();
        if (Files.CompareVersions(game.version, "5.9.9") == "newer")
        {
          if (reader.ReadInt32() != -1)
          {
            Pathfinding.hasEscarpments = true;
            hex.escarpments = new bool[6];
            for (int i = 0; i < 6; i++) hex.escarpments[i] = reader.ReadBoolean();
          }
        }
        hex.wallType = reader.ReadInt32();
        int walls = reader.ReadInt32();
        for (int i = 0; i < hex.walls.Length; i++) hex.walls[i] = (walls & (1 << i)) != 0;

        int numDecorations = reader.ReadInt32();
        for (int i = 0; i < numDecorations; i++)
        {
          Decoration decoration = new Decoration();
          decoration.type = App.GetDecorationTypeById(reader.ReadInt32());
          decoration.variation = reader.ReadInt32();
          if (decoration.type != null) hex.decorations.Add(decoration);
        }

        int numConstructions = reader.ReadInt32();
        for (int i = 0; i < numConstructions; i++)
        {
          Construction construction = new Construction();
          construction.hex = hex;
          construction.type = GameConstructions.GetConstructionTypeById(reader.ReadInt32());
          construction.variation = reader.ReadInt32();
          construction.position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
          construction.angle = reader.ReadSingle();
          construction.SetState(gameState).strength = reader.ReadInt32();
          hex.state.constructions.Add(construction);
        }

        hex.production = (byte)reader.ReadInt32();
        hex.SetState(gameState).entrenchment = reader.ReadInt32();
        if (Files.CompareVersions(game.version, "5.0.8") == "newer")
          hex.SetState(gameState).previousFaction = scenario.GetFactionById(reader.ReadInt32());
        hex.SetState(gameState).captureTime = reader.ReadByte();
        hex.SetState(gameState).faction = scenario.GetFactionById(reader.ReadInt32());
        hex.SetState(gameState).strength = reader.ReadInt32();
        if (Files.CompareVersions(game.version, "5.0.8") != "newer") hex.SetState(gameState).previousFaction = hex.state.faction;
      }
    }

    for (int i = 0; i < scenario.hexes.Length; i++)
    {
      Hex hex = scenario.hexes[i];
      hex.customName = reader.ReadString();
      hex.originalFaction = scenario.GetFactionById(reader.ReadInt32());
      hex.SetState(gameState).wasAbandoned = reader.ReadBoolean();
    }

    // Scenario state
    scenario.SetState(gameState).weather = reader.ReadByte();
    scenario.SetState(gameState).night = reader.ReadBoolean();
    scenario.SetState(gameState).deployPhase = reader.ReadBoolean();
    scenario.SetState(gameState).currentUnitId = reader.ReadInt32();
    int climateId = reader.ReadInt32();
    if (climateId != -1) scenario.SetState(gameState).climate = App.GetClimateById(climateId);
    int defaultTerrainId = reader.ReadInt32();
    if (defaultTerrainId != -1) scenario.defaultTerrain = App.GetTerrainTypeById(defaultTerrainId);
    scenario.ambient = reader.ReadByte();
    scenario.giveWin = reader.ReadBoolean();
    scenario.currentFactionId = reader.ReadInt32();
    scenario.currentTriggerId = reader.ReadInt32();
    scenario.currentObjectiveId = reader.ReadInt32();
    scenario.currentEffectId = reader.ReadInt32();
    scenario.currentFolderId = reader.ReadInt32();
    foreach (Faction faction in scenario.factions)
    {
      faction.specialisationPointsIncrement = reader.ReadInt32();
      faction.canSpecialise = reader.ReadBoolean();
    }

    // Capture points
    int count = reader.ReadInt32();
    for (int i = 0; i < count; i++)
    {
      Hex hex = Map.GetHexById(reader.ReadInt32());
      GameCapturePoints.Add(hex, reader.ReadInt32());
    }

    // Deploy points
    scenario.deployPoints.Clear();
    count = reader.ReadInt32();
    for (int i = 0; i < count; i++)
    {
      DeployPoint deployPoint = new DeployPoint();
      deployPoint.hex = Map.GetHexById(reader.ReadInt32());
      deployPoint.hex.deployPoint = deployPoint;
      int n = reader.ReadInt32();
      for (int j = 0; j < n; j++) deployPoint.alliances.Add(scenario.GetAllianceById(reader.ReadInt32()));
      n = reader.ReadInt32();
      if (n != -1)
      {
        deployPoint.factions = new List<Faction>();
        for (int j = 0; j < n; j++) deployPoint.factions.Add(scenario.GetFactionById(reader.ReadInt32()));
      }
      n = reader.ReadInt32();
      if (n != -1)
      {
        deployPoint.categories = new List<UnitCategory>();
        for (int j = 0; j < n; j++) deployPoint.categories.Add(App.GetUnitCategoryById(reader.ReadInt32()));
      }
      n = reader.ReadInt32();
      for (int j = 0; j < n; j++) deployPoint.cores.Add(reader.ReadInt32());
      deployPoint.availableFrom = reader.ReadInt32();
      deployPoint.availableUntil = reader.ReadInt32();
      scenario.deployPoints.Add(deployPoint);
    }

    // Exit points
    scenario.exitPoints.Clear();
    count = reader.ReadInt32();
    for (int i = 0; i < count; i++)
    {
      Hex hex = Map.GetHexById(reader.ReadInt32());
      bool allowRedeploy = reader.ReadBoolean();
      bool[] categories = new bool[reader.ReadInt32()];
      for (int j = 0; j < categories.Length; j++) categories[j] = reader.ReadBoolean();
      List<Alliance> alliances = new List<Alliance>();
      int n = reader.ReadInt32();
      for (int j = 0; j < n; j++) alliances.Add(scenario.GetAllianceById(reader.ReadInt32()));
      scenario.exitPoints.Add(new ExitPoint(hex, alliances, allowRedeploy, categories));
    }

    // Briefings and objectives
    Dictionary<int, Objective> objectives = new Dictionary<int, Objective>();
    foreach (Alliance alliance in scenario.alliances)
    {
      alliance.briefing.Clear();
      count = reader.ReadInt32();
      for (int i = 0; i < count; i++)
      {
        BriefingPage page = new BriefingPage();
        page.id = reader.ReadInt32();
        page.text = reader.ReadString();
        page.avatar = reader.ReadInt32();
        page.skirmishTextId = reader.ReadInt32();
        page.hexes = ReadHexes(reader);
        alliance.briefing.Add(page);
      }
      alliance.objectives = ReadObjectives(reader, alliance, objectives);
      alliance.objectives2 = ReadObjectives(reader, alliance, objectives);
    }

    // Trigger folders
    scenario.folders.Clear();
    Dictionary<int, TriggerFolder> folders = new Dictionary<int, TriggerFolder>();
    List<int> parentIds = new List<int>();
    count = reader.ReadInt32();
    for (int i = 0; i < count; i++)
    {
      TriggerFolder folder = new TriggerFolder(reader.ReadInt32(), reader.ReadString());
      folder.active = reader.ReadBoolean();
      parentIds.Add(reader.ReadInt32());
      folders[folder.id] = folder;
      scenario.folders.Add(folder);
    }
    for (int i = 0; i < scenario.folders.Count; i++)
    {
      if (parentIds[i] != -1) GameTriggers.AddToFolder(scenario.folders[i], folders[parentIds[i]]);
    }

    // Triggers
    scenario.triggers.Clear();
    count = reader.ReadInt32();
    for (int i = 0; i < count; i++)
    {
      Trigger trigger = new Trigger(reader.ReadInt32());
      trigger.name = reader.ReadString();
      GameTriggers.AddToFolder(trigger, folders[reader.ReadInt32()]);
      trigger.active = reader.ReadBoolean();
      trigger.executed = reader.ReadBoolean();
      trigger.frequency = reader.ReadInt32();
      trigger.triggerEvent = reader.ReadInt32();
      int n = reader.ReadInt32();
      for (int j = 0; j < n; j++)
      {
        TriggerCondition condition = trigger.AddCondition(reader.ReadInt32());
        condition.ints = ReadInts(reader);
        condition.strings = ReadStrings(reader);
        int objectiveId = reader.ReadInt32();
        if (objectiveId != -1) condition.objective = objectives[objectiveId];
      }
      n = reader.ReadInt32();
      for (int j = 0; j < n; j++)
      {
        int effectId = reader.ReadInt32();
        TriggerEffect effect = trigger.AddEffect(effectId, reader.ReadInt32());
        effect.ignoreAITurn = reader.ReadBoolean();
        effect.ints = ReadInts(reader);
        effect.strings = ReadStrings(reader);
      }
      scenario.triggers.Add(trigger);
    }

    // Variables
    scenario.variablesScenario.Clear();
    count = reader.ReadInt32();
    for (int i = 0; i < count; i++)
    {
      string name = reader.ReadString();
      scenario.variablesScenario[name] = reader.ReadInt32();
    }

    // Line of sight and radar of a saved game
    if (stream.Position < position + length)
    {
      foreach (Hex hex in scenario.hexes)
      {
        for (int i = 0; i < scenario.alliances.Count; i++)
        {
          hex.SetState(gameState).visibility[i] = reader.ReadInt32();
          hex.SetState(gameState).radar[i] = reader.ReadInt32();
        }
      }
    }

    scenario.map.Create();
  }

  public static MemoryStream CreateStream()
  {
    MemoryStream result = new MemoryStream();
    BinaryWriter writer = new BinaryWriter(result);
    Scenario scenario = App.game.scenario;
    if (scenario == null) return result;

    // Scenario
    writer.Write(scenario.fileName);
    writer.Write(GeneralUI.emptyString);
    writer.Write(scenario.turnLimit);
    writer.Write((int)scenario.state.date.dayFloat);
    writer.Write(scenario.state.date.month);
    writer.Write(scenario.state.date.year);
    writer.Write(scenario.state.turn);
    writer.Write(scenario.playToLimit);
    writer.Write((sbyte)scenario.outcome);
    writer.Write(scenario.daysPerTurn);

    // Alliances
    foreach (Alliance alliance in scenario.alliances)
    {
      writer.Write(alliance.resources);
      writer.Write(alliance.income);
      writer.Write(alliance.facing);
      writer.Write(alliance.offMapAirSupply);
    }

    // Factions
    writer.Write(scenario.factions.Count);
    foreach (Faction faction in scenario.factions)
    {
      writer.Write(faction.id);
      writer.Write(faction.state.resources);
      writer.Write(faction.state.income);
      for (int j = 0; j < faction.state.command.Count; j++) writer.Write(faction.state.command[j]);
      writer.Write(faction.coreFunds);
      writer.Write(faction.auxInvestements);
      writer.Write(faction.canPurchase);
      writer.Write(faction.specialisationPoints);
      writer.Write(faction.specialisations.Count);
      foreach (Specialisation specialisation in faction.specialisations)
      {
        writer.Write(specialisation.type.id);
        writer.Write(specialisation.id);
        writer.Write(faction.id);
      }
      if (faction.stats == null) faction.stats = new FactionStats(faction);
      faction.stats.Save(writer);
    }

    // Scenario settings
    writer.Write(scenario.focusedField);
    writer.Write(scenario.sharedFlags);
    writer.Write(scenario.useUpkeep);
    writer.Write(scenario.noFoW);

    // Map
    int width = scenario.mapHexWidth;
    int height = scenario.mapHexHeight;
    writer.Write(width);
    writer.Write(height);
    writer.Write(scenario.hexes.Length);
    writer.Write(0);
    for (int x = 0; x < width; x++)
    {
      for (int y = 0; y < height; y++)
      {
        Hex hex = Map.GetHex(x, y);
        writer.Write(hex.GetBaseTerrainType().id);
        writer.Write(hex.variation);
        writer.Write(hex.riverType);
        for (int i = 0; i < hex.rivers.Length; i++) writer.Write(hex.rivers[i]);
        writer.Write(hex.roadType);
        for (int i = 0; i < hex.roads.Length; i++) writer.Write(hex.roads[i]);
        writer.Write(hex.railType);
        for (int i = 0; i < hex.rails.Length; i++) writer.Write(hex.rails[i]);
        if (hex.escarpments == null) writer.Write(-1);
        else
        {
          writer.Write(hex.escarpments.Length);
          for (int i = 0; i < 6; i++) writer.Write(hex.escarpments[i]);
        }
        writer.Write(hex.wallType);
        int walls = 0;
        for (int i = 0; i < hex.walls.Length; i++) if (hex.walls[i]) walls |= 1 << i;
        writer.Write(walls);

        writer.Write(hex.decorations.Count);
        foreach (Decoration decoration in hex.decorations)
        {
          writer.Write(decoration.type.id);
          writer.Write(decoration.variation);
        }

        writer.Write(hex.state.constructions.Count);
        foreach (Construction construction in hex.state.constructions)
        {
          writer.Write(construction.type.id);
          writer.Write(construction.variation);
          writer.Write(construction.position.x);
          writer.Write(construction.position.y);
          writer.Write(construction.position.z);
          writer.Write(construction.angle);
          writer.Write(construction.state.strength);
        }

        writer.Write((int)hex.production);
        writer.Write(hex.state.entrenchment);
        writer.Write(hex.state.previousFaction.id);
        writer.Write((byte)hex.state.captureTime);
        writer.Write(hex.state.faction.id);
        writer.Write(hex.state.strength);
      }
    }

    for (int i = 0; i < scenario.hexes.Length; i++)
    {
      Hex hex = scenario.hexes[i];
      writer.Write(hex.customName);
      if (hex.originalFaction != null) writer.Write(hex.originalFaction.id);
      else writer.Write(scenario.factions[0].id);
      writer.Write(hex.state.wasAbandoned);
    }

    // Scenario state
    writer.Write(scenario.state.weather);
    writer.Write(scenario.state.night);
    writer.Write(scenario.state.deployPhase);
    writer.Write(scenario.state.currentUnitId);
    if (scenario.state.climate != null) writer.Write(scenario.state.climate.id);
    else writer.Write(-1);
    if (scenario.defaultTerrain != null) writer.Write(scenario.defaultTerrain.id);
    else writer.Write(-1);
    writer.Write(scenario.ambient);
    writer.Write(scenario.giveWin);
    writer.Write(scenario.currentFactionId);
    writer.Write(scenario.currentTriggerId);
    writer.Write(scenario.currentObjectiveId);
    writer.Write(scenario.currentEffectId);
    writer.Write(scenario.currentFolderId);
    foreach (Faction faction in scenario.factions)
    {
      writer.Write(faction.specialisationPointsIncrement);
      writer.Write(faction.canSpecialise);
    }

    // Capture points
    writer.Write(scenario.capturePoints.Count);
    foreach (CapturePoint capturePoint in scenario.capturePoints)
    {
      writer.Write(capturePoint.hex.id);
      writer.Write(capturePoint.victoryPoint);
    }

    // Deploy points
    writer.Write(scenario.deployPoints.Count);
    foreach (DeployPoint deployPoint in scenario.deployPoints)
    {
      writer.Write(deployPoint.hex.id);
      writer.Write(deployPoint.alliances.Count);
      foreach (Alliance alliance in deployPoint.alliances) writer.Write(alliance.id);
      if (deployPoint.factions == null) writer.Write(-1);
      else
      {
        writer.Write(deployPoint.factions.Count);
        foreach (Faction faction in deployPoint.factions) writer.Write(faction.id);
      }
      if (deployPoint.categories == null) writer.Write(-1);
      else
      {
        writer.Write(deployPoint.categories.Count);
        foreach (UnitCategory category in deployPoint.categories) writer.Write(category.id);
      }
      writer.Write(deployPoint.cores.Count);
      foreach (int core in deployPoint.cores) writer.Write(core);
      writer.Write(deployPoint.availableFrom);
      writer.Write(deployPoint.availableUntil);
    }

    // Exit points
    writer.Write(scenario.exitPoints.Count);
    foreach (ExitPoint exitPoint in scenario.exitPoints)
    {
      writer.Write(exitPoint.hex.id);
      writer.Write(exitPoint.allowRedeploy);
      writer.Write(exitPoint.categories.Length);
      foreach (bool category in exitPoint.categories) writer.Write(category);
      writer.Write(exitPoint.alliances.Count);
      foreach (Alliance alliance in exitPoint.alliances) writer.Write(alliance.id);
    }

    // Briefings and objectives
    foreach (Alliance alliance in scenario.alliances)
    {
      writer.Write(alliance.briefing.Count);
      foreach (BriefingPage page in alliance.briefing)
      {
        writer.Write(page.id);
        writer.Write(page.text ?? GeneralUI.emptyString);
        writer.Write(page.avatar);
        writer.Write(page.skirmishTextId);
        WriteHexes(writer, page.hexes);
      }
      WriteObjectives(writer, alliance.objectives);
      WriteObjectives(writer, alliance.objectives2);
    }

    // Trigger folders
    writer.Write(scenario.folders.Count);
    foreach (TriggerFolder folder in scenario.folders)
    {
      writer.Write(folder.id);
      writer.Write(folder.name);
      writer.Write(folder.active);
      if (folder.parent != null) writer.Write(folder.parent.id);
      else writer.Write(-1);
    }

    // Triggers
    writer.Write(scenario.triggers.Count);
    foreach (Trigger trigger in scenario.triggers)
    {
      writer.Write(trigger.id);
      writer.Write(trigger.name ?? GeneralUI.emptyString);
      writer.Write(trigger.folder.id);
      writer.Write(trigger.active);
      writer.Write(trigger.executed);
      writer.Write(trigger.frequency);
      writer.Write(trigger.triggerEvent);
      writer.Write(trigger.conditions.Count);
      foreach (TriggerCondition condition in trigger.conditions)
      {
        writer.Write(condition.type);
        WriteInts(writer, condition.ints);
        WriteStrings(writer, condition.strings);
        if (condition.objective != null) writer.Write(condition.objective.id);
        else writer.Write(-1);
      }
      writer.Write(trigger.effects.Count);
      foreach (TriggerEffect effect in trigger.effects)
      {
        writer.Write(effect.id);
        writer.Write(effect.type);
        writer.Write(effect.ignoreAITurn);
        WriteInts(writer, effect.ints);
        WriteStrings(writer, effect.strings);
      }
    }

    // Variables
    writer.Write(scenario.variablesScenario.Count);
    foreach (KeyValuePair<string, int> variable in scenario.variablesScenario)
    {
      writer.Write(variable.Key);
      writer.Write(variable.Value);
    }

    // Line of sight and radar
    foreach (Hex hex in scenario.hexes)
    {
      for (int i = 0; i < scenario.alliances.Count; i++)
      {
        writer.Write(hex.state.visibility[i]);
        writer.Write(hex.state.radar[i]);
      }
    }

    return result;
  }

  private static void WriteObjectives(BinaryWriter writer, List<Objective> objectives)
  {
    writer.Write(objectives.Count);
    foreach (Objective objective in objectives)
    {
      writer.Write(objective.id);
      writer.Write(objective.skirmishTextId);
      writer.Write(objective.text ?? GeneralUI.emptyString);
      writer.Write(objective.award ?? GeneralUI.emptyString);
      writer.Write(objective.primary);
      writer.Write(objective.active);
      writer.Write(objective.completed);
      writer.Write(objective.failed);
      writer.Write(objective.status);
      WriteInts(writer, objective.unitIDs);
      WriteHexes(writer, objective.hexes);
    }
  }

  private static List<Objective> ReadObjectives(BinaryReader reader, Alliance alliance, Dictionary<int, Objective> objectives)
  {
    List<Objective> list = new List<Objective>();
    int count = reader.ReadInt32();
    for (int i = 0; i < count; i++)
    {
      int id = reader.ReadInt32();
      int skirmishTextId = reader.ReadInt32();
      string text = reader.ReadString();
      string award = reader.ReadString();
      Objective objective = new Objective(id, alliance, skirmishTextId, text, award, reader.ReadBoolean());
      objective.active = reader.ReadBoolean();
      objective.completed = reader.ReadBoolean();
      objective.failed = reader.ReadBoolean();
      objective.status = reader.ReadInt32();
      objective.unitIDs = ReadInts(reader);
      objective.hexes = ReadHexes(reader);
      objectives[id] = objective;
      list.Add(objective);
    }
    return list;
  }

  private static void WriteHexes(BinaryWriter writer, List<Hex> hexes)
  {
    writer.Write(hexes.Count);
    foreach (Hex hex in hexes) writer.Write(hex.id);
  }

  private static List<Hex> ReadHexes(BinaryReader reader)
  {
    List<Hex> hexes = new List<Hex>();
    int count = reader.ReadInt32();
    for (int i = 0; i < count; i++) hexes.Add(Map.GetHexById(reader.ReadInt32()));
    return hexes;
  }

  private static void WriteInts(BinaryWriter writer, List<int> ints)
  {
    writer.Write(ints.Count);
    foreach (int value in ints) writer.Write(value);
  }

  private static List<int> ReadInts(BinaryReader reader)
  {
    List<int> ints = new List<int>();
    int count = reader.ReadInt32();
    for (int i = 0; i < count; i++) ints.Add(reader.ReadInt32());
    return ints;
  }

  private static void WriteStrings(BinaryWriter writer, List<string> strings)
  {
    writer.Write(strings.Count);
    foreach (string value in strings) writer.Write(value ?? GeneralUI.emptyString);
  }

  private static List<string> ReadStrings(BinaryReader reader)
  {
    List<string> strings = new List<string>();
    int count = reader.ReadInt32();
    for (int i = 0; i < count; i++) strings.Add(reader.ReadString());
    return strings;
  }
}
