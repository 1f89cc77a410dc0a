using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class FilesCampaign
{
  public static void Read(Game game, Stream stream, long position)
  {
    BinaryReader reader = new BinaryReader(stream);
    stream.Position = position;

    if (game.campaign != null)
    {
      game.campaign.fileName = reader.ReadString(); 
      if (Files.CompareVersions(game.version, "2.0.4") == "older") reader.ReadString(); // game.campaign.path
      game.campaign.official = reader.ReadBoolean();
      if (Files.CompareVersions(game.version, "2.9.4") == "newer") game.campaign.previousDifficulty = reader.ReadByte();
      game.campaign.branchId = reader.ReadInt32();
      if (game.campaign.definition != null)
        game.campaign.branch = game.campaign.definition.GetBranchById(game.campaign.branchId);
      if (Files.CompareVersions(game.version, "5.0.4") == "newer") game.campaign.scenarioId = reader.ReadInt32();
      game.campaign.currentDate = new Date(reader.ReadSingle(), reader.ReadInt32(), reader.ReadInt32());

      int counter = reader.ReadInt32();   
      if (counter > 0) for (int i = 0; i < counter; i++)
      {
        int value = reader.ReadInt32();
        string name = reader.ReadString();
        if (!game.campaign.variables.ContainsKey(name)) game.campaign.variables.Add(name, 0);
        game.campaign.variables[name] = value;
      }

      if (Files.CompareVersions(game.version, "2.0.0") == "newer")
      {
        counter = reader.ReadInt32();
        for (int i = 0; i < counter; i++)
        {
          Alliance alliance = game.campaign.GetAllianceById(i);
          if (alliance == null)
          {
            alliance = new Alliance(i);
            game.campaign.alliances.Add(alliance);
          }
          alliance.resources = reader.ReadInt32();
          alliance.income = reader.ReadInt32();
        }
      }
      else
      {
        for (int i = 0; i < 6; i++) // for now hardcoded: constant number of alliances
        {
          Alliance alliance = new Alliance();
          alliance.id = i;
          game.campaign.alliances.Add(alliance);
        }
        int alliancesCount = reader.ReadInt32();
        game.campaign.alliances[2].resources = reader.ReadInt32(); // fire emblem was 3rd alliance, hence index "2" now
        game.campaign.alliances[2].income = reader.ReadInt32();
      }

      int playerAllianceId= reader.ReadInt32();
      game.campaign.playerAlliance = game.campaign.GetAllianceById(playerAllianceId); 

      if (Files.CompareVersions(game.version, "1.5.1") == "newer" && Files.CompareVersions(game.version, "2.0.1") == "older") // temp check middle of range
      {
        counter = reader.ReadInt32();
        for (int i = 0; i < counter; i++)
        {
          int factionId = reader.ReadInt32();
          Faction faction = game.campaign.GetFactionById(factionId);
          if (faction == null)
          {
            faction = new Faction(i, App.GetFactionTypeById(factionId));
            game.campaign.playerAlliance.factions.Add(faction);
          }
        }
      }

      counter = reader.ReadInt32();

      for (int i = 0; i < counter; i++)
      {
        Faction faction = null;  

        if (Files.CompareVersions(game.version, "2.0.0") == "newer")
        {
          int id = reader.ReadInt32();
          FactionType factionType = App.GetFactionTypeById(reader.ReadInt32());
          faction = game.campaign.GetFactionById(id);
          if (faction == null) faction = new Faction(id, factionType);
        }
        else 
        {
          faction = game.campaign.GetFactionById(i);
          if (faction == null) faction = new Faction(i, App.GetFactionTypeById(i));
        }      

        Alliance alliance = game.campaign.GetAllianceById(reader.ReadInt32());
        if (Files.CompareVersions(game.version, "5.0.0") == "newer" || App.game.scenario != null) 
          // by excluding scenarios before 5.0 the you only alter non-campaign factions for campaigns, because older campaign scenario faction data not used
          faction.SetAlliance(alliance); // in update from 0.5.6 we don't use saved alliance data for factions that a part of campaign, however they are not removed so they need an alliance here
        faction.state.resources = reader.ReadInt32();
        faction.state.income = reader.ReadInt32();
        
        for (int j = 0; j < faction.state.command.Count; j++) faction.state.command[j] = reader.ReadInt32();

        if (Files.CompareVersions(game.version, "2.4.0") == "newer")
          faction.specialisationPoints = reader.ReadInt32();

        if (Files.CompareVersions(game.version, "2.7.8") == "newer")
        {
          int specialisationsCount = reader.ReadInt32();
          for (int j = 0; j < specialisationsCount; j++)
          {
            Specialisation specialisation = new Specialisation();
            specialisation.id = reader.ReadInt32();
            specialisation.type = GameSpecialisations.GetSpecialisationTypeById(reader.ReadInt32());
            specialisation.faction = faction;
            if (!GameSpecialisations.HasFactionSpecialisationType(specialisation.faction, specialisation.type))
              faction.specialisations.Add(specialisation);
          }
        }

        if (Files.CompareVersions(game.version, "5.0.0") == "newer" || App.game.scenario != null) 
        {
          if (!game.campaign.factions.Contains(faction)) 
            game.campaign.factions.Add(faction);       
        }
      }

      if (Files.CompareVersions(game.version, "2.7.9") == "older")
      {
        int countOldSpecs = reader.ReadInt32();
        for (int j = 0; j < countOldSpecs; j++)
          GameSpecialisations.AddLegacySpecialisation(reader.ReadInt32(), game.campaign.playerAlliance);
      }

      if (Files.CompareVersions(game.version, "4.1.4") == "newer")
      {
        counter = reader.ReadInt32();
        for (int i = 0; i < counter; i++)
        {
          int id = reader.ReadInt32();
          string coreName = reader.ReadString();
          Core core = game.campaign.GetCoreByName(coreName);
          if (core == null)
          {
            core = new Core(coreName);
            core.id = id;
            game.campaign.cores.Add(core);
          }
          core.campaign = game.campaign.fileName;
          core.official = game.campaign.official;
          int factionsCount = reader.ReadInt32();
          for (int j = 0; j < factionsCount; j++)
          {
            Faction faction = game.campaign.GetFactionById(reader.ReadInt32());
            if (faction != null && !core.factions.Contains(faction)) core.factions.Add(faction);
          }
        }
      }
      else if (game.campaign.cores.Count == 0) // in case campaign has no cores yet we try to fix this to create them
      {
        Campaign campaign = new Campaign(game.campaign.fileName, game.campaign.official);
        CampaignFiles.LoadCampaign(campaign);
        int coreCount = campaign.cores.Count;
        for (int i = 0; i < coreCount; i++)
        {
          Core core = campaign.cores[i];
          for (int j = 0; j < core.factions.Count; j++) core.factions[j] = game.campaign.GetFactionByType(core.factions[j].factionType);
          game.campaign.cores.Add(core);
        }
      }
 
      if (Files.CompareVersions(game.version, "3.0.6") == "newer")
      {
        counter = reader.ReadInt32();
        for (int i = 0; i < counter; i++) game.campaign.disabledCategories[i] = reader.ReadBoolean();
      }

      ReadUnits(game, reader);
      ReadCommanders(game, reader);
      Localisation.LoadCampaign("text_" + App.language, game.campaign.GetFullPath());
    }
  }

  private static void ReadCommanders(Game game, BinaryReader reader)
  {
    int countCommmanders = reader.ReadInt32();
    for (int i = 0; i < countCommmanders; i++)
    {
      CommanderType commandertype = App.GetCommanderTypeById(reader.ReadInt32());
      if (commandertype == null) commandertype = App.commanderTypes[0];

      int factionId = reader.ReadInt32();
      Faction faction = null;
      if (Files.CompareVersions(game.version, "2.6.2") == "newer")
      {
        faction = game.campaign.GetFactionById(factionId); // new 2.6.2 save files use actual id's
      }
      else // legacy old save files: there we don't use id but factiontype id in code
      {
        faction = game.campaign.GetFactionByType(App.GetFactionTypeById(factionId));
      }

      Commander commander = new Commander(commandertype, faction);

      if (Files.CompareVersions(game.version, "1.0.2") == "newer") 
        commander.id = reader.ReadInt32();

      commander.state.time = reader.ReadInt32();
      if (Files.CompareVersions(game.version, "0.9.5") == "newer")
      {
        if (Files.CompareVersions(game.version, "1.2.6") == "newer")
        {
          commander.state.status = reader.ReadByte();
        }
        else
        {
          bool killed = reader.ReadBoolean();
          if (killed)
            commander.state.status = (byte)CommanderStatus.killed;
          else
            if (commander.state.time > 0) commander.state.status = (byte)CommanderStatus.wounded;
        }
      }

      int unitId = reader.ReadInt32();
      if (unitId != -1) 
      {
        commander.state.unit = App.game.campaign.GetUnitById(unitId);
        if (commander.state.unit != null) 
          commander.state.unit.state.commander = commander;
      }
      game.campaign.commanders.Add(commander);
    }

    foreach (Commander commander in game.campaign.commanders)
    {
      foreach (Commander otherCommander in game.campaign.commanders) // fix invalid id assignments that may have occured 
      {
        if (commander.id == otherCommander.id && commander.type.id != otherCommander.type.id) // strictly unit types to signal this error
        {
          GameCommanders.AssignUniqueId(otherCommander, game.campaign.commanders);
          UnityEngine.Debug.Log("FIX: [Campaign] assigned new id (" + otherCommander.id + " to commander " + otherCommander.type.name);
          break;
        }
      }
    }
  }

  private static void ReadUnits(Game game, BinaryReader reader)
  {
    int countUnits = reader.ReadInt32();

    Unit unit;
    UnitType unitType;
    Faction faction;
    int infantryUnits = 0;
    int vehicleUnits = 0;
    int supportUnits = 0;
    int iTotalUnits = 0;
    int totalExperience = 0;
    for (int i = 0; i < countUnits; i++)
    {
      int id = reader.ReadInt32();

      int factionId = reader.ReadInt32();
      faction = game.campaign.GetFactionById(factionId);
      unitType = App.GetUnitTypeById(reader.ReadInt32());

      if (faction == null) faction = game.campaign.playerAlliance.factions[0]; // for 0.5.x - 1.2.x save files where faction Id isn't saved
      if (faction.alliance != game.campaign.playerAlliance) faction = game.campaign.playerAlliance.factions[0]; // for campaigns 1.2.8 with unoptimised faction numbering of setups
      int x = reader.ReadInt32();
      int y = reader.ReadInt32();
      if (!game.campaign.GetPlayerCore().factions.Contains(faction))
      {
        Debug.Log("Legacy fix: Adding faction to core: " + faction.factionType.name);
        game.campaign.GetPlayerCore().factions.Add(faction);
      }
      unit = game.CreateUnit(id, faction, unitType, null, x, y, game.actualGameState, true);

      unit.state.strength = reader.ReadInt32();

      if (Files.CompareVersions(game.version, "1.0.6") == "newer") 
        unit.state.experience = reader.ReadInt32();

      if (Files.CompareVersions(game.version, "1.5.0") == "newer")
      {
        FilesUnitsV045.ReadHistory(game, unit, reader);
      }
      else                                                         // backwardcompatibility for 0.4.0 - 0.9.0
      {
        unit.history.customName = reader.ReadString();
        
        if (unit.IsDead()) 
        {
          int killerTypeId = reader.ReadInt32();            // this value was unused even in 0.9
          killerTypeId = reader.ReadInt32();
          if (killerTypeId != -1) unit.history.murdererType = App.GetUnitTypeById(killerTypeId);
        }
          
        int countDamage = reader.ReadInt32();
        for (int j = 0; j < countDamage; j++) 
        {
          unit.history.damage[j] = reader.ReadInt32();
          unit.history.kills[j] = reader.ReadInt32();
        }
          
        unit.history.casualties = reader.ReadInt32();
        unit.history.battles = reader.ReadInt32();
               
        countDamage = reader.ReadInt32();             // here the variable is now used differently
        for (int j = 0; j < countDamage; j++) 
        { 
          int countLogEntries = reader.ReadInt32();
          List<string> combatLogEntries = new List<string>();
          for (int k = 0; k < countLogEntries; k++)
            combatLogEntries.Add(reader.ReadString());
          unit.history.history.Add(combatLogEntries);
        }
      }
 
      int transportId = reader.ReadInt32();
      if (transportId != -1) 
        unit.AssignTransport(App.GetUnitTypeById(transportId), App.game.actualGameState);
        
      // statistics
      iTotalUnits += (int)(unit.state.unitType.stats.costs[0] * unit.GetStrengthMod(App.game.actualGameState));
      if (unit.state.unitType.category.id == 0) infantryUnits += (int)(unit.state.unitType.stats.costs[0] * unit.GetStrengthMod(App.game.actualGameState)); // infantry
      else if (unit.state.unitType.category.id == 1) vehicleUnits += (int)(unit.state.unitType.stats.costs[0] * unit.GetStrengthMod(App.game.actualGameState)); // vehicle
      else if (unit.state.unitType.category.id == 2) supportUnits += (int)(unit.state.unitType.stats.costs[0] * unit.GetStrengthMod(App.game.actualGameState)); // support
      totalExperience += unit.state.experience;

      if (Files.CompareVersions(game.version, "1.7.2") == "newer") // backwardcompatibility for skins
      {
        string skinName = reader.ReadString();
        if (skinName != "_none")
        {
          Skin skin = SkinSelection.GetSkinByName(skinName, reader.ReadBoolean());
          unit.skin = skin;
        }
      }
    }
  }

  public static MemoryStream CreateStream()
  {
    MemoryStream result = new MemoryStream();
    BinaryWriter writer = new BinaryWriter(result);

    if (App.game.campaign != null)
    {
      writer.Write(App.game.campaign.fileName);
      writer.Write(App.game.campaign.official);
      writer.Write((byte) App.game.campaign.previousDifficulty);

      writer.Write(App.game.campaign.branchId);
      writer.Write(App.game.campaign.scenarioId);
      writer.Write(App.game.campaign.currentDate.dayFloat);
      writer.Write(App.game.campaign.currentDate.month);
      writer.Write(App.game.campaign.currentDate.year);

      writer.Write(App.game.campaign.variables.Count);
      foreach (KeyValuePair<string, int> variable in App.game.campaign.variables)
      {
        writer.Write(variable.Value);
        writer.Write(variable.Key);
      }

      writer.Write(App.game.campaign.alliances.Count);
      foreach (Alliance alliance in App.game.campaign.alliances)
      {
        writer.Write(alliance.resources);
        writer.Write(alliance.income);
      }

      writer.Write(App.game.campaign.playerAlliance.id);
      writer.Write(App.game.campaign.factions.Count);
      foreach (Faction faction in App.game.campaign.factions)
      {
        writer.Write(faction.id);
        writer.Write(faction.factionType.id);
        writer.Write(faction.alliance.id);
        writer.Write(faction.state.resources);
        writer.Write(faction.state.income);

        for (int j = 0; j < faction.state.command.Count; j++) 
          writer.Write(faction.state.command[j]);

        writer.Write(faction.specialisationPoints);
        writer.Write(faction.specialisations.Count);
        foreach (Specialisation specialisation in faction.specialisations)
        {
          writer.Write(specialisation.id);
          writer.Write(specialisation.type.id);
        }
      }

      writer.Write(App.game.campaign.cores.Count);
      foreach (Core core in App.game.campaign.cores)
      {
        writer.Write(core.id);
        writer.Write(core.name);
        writer.Write(core.factions.Count);
        foreach (Faction faction in core.factions)
          writer.Write(faction.id);
      }

      writer.Write(App.unitCategories.Count);
      foreach (bool disabled in App.game.campaign.disabledCategories)
      {
        writer.Write(disabled);
      }
      
      WriteUnits(writer);
      WriteCommanders(writer);
    }

    return result;
  }

  private static void WriteCommanders(BinaryWriter writer)
  {
    writer.Write(App.game.campaign.commanders.Count);
    foreach (Commander commander in App.game.campaign.commanders)
    {
      writer.Write(commander.type.id);
      writer.Write(commander.faction.id);
      writer.Write(commander.id);

      writer.Write(commander.state.time);
      writer.Write(commander.state.status);
      if (commander.state.unit != null) writer.Write(commander.state.unit.id);
      else writer.Write(-1);
    }
  }

  private static void WriteUnits(BinaryWriter writer)
  {
    writer.Write(App.game.campaign.units.Count);
    foreach (Unit unit in App.game.campaign.units)
    {
      writer.Write(unit.id);
      writer.Write(unit.faction.id);
      writer.Write(unit.state.unitType.id);
      writer.Write(unit.state.status);
      writer.Write(unit.core);
      writer.Write(unit.state.strength);
      writer.Write(unit.state.experience);

      FilesUnitsV045.WriteHistory(unit, writer);

      if (unit.state.transportOrganic != null) writer.Write(unit.state.transportOrganic.id);
      else writer.Write(-1);

      if (unit.skin != null)
      {
        writer.Write(unit.skin.name);
        writer.Write(unit.skin.official);
      }
      else
      {
        writer.Write("_none");
      }
    }
  }
}
