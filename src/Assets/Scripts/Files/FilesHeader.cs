/*
 * Writes and reads the save-file header: version strings, content name, game type and settings,
 * campaign and scenario identity, turn and date, then teams, alliances, factions and players.
 * CreateStream writes under App.version in the newest layout. Read walks the same order and uses
 * CompareVersions checks on the stored version to skip fields that older files lack. A moreDetails
 * flag, false for saves made in the editor, decides whether settings and scenario path data were
 * written. Read builds objects in dependency order: teams, then alliances, then the alliance ids,
 * factions and players that refer to them.
 */
using UnityEngine;
using System.IO;

public class FilesHeader
{
  public static void Read(Game game, Stream stream, long position)
  {
    game.headerLoaded = true;
    BinaryReader reader = new BinaryReader(stream);
    stream.Position = position;
    game.version = reader.ReadString();
    if (Files.CompareVersions(game.version, "1.7.0") == "newer") game.versionStart = reader.ReadString();
    if (Files.CompareVersions(game.version, "2.0.3") == "newer") 
    {
      game.content = ContentManager.GetContentByName(reader.ReadString());
      // A content name unknown to ContentManager falls back to the Default content instead of
      // leaving content null.
      if (game.content == null) game.content = ContentManager.GetContentByName("Default");
    }

    bool moreDetails = false;
    if (Files.CompareVersions(game.version, "0.6.4") == "newer") moreDetails = reader.ReadBoolean();

    int typeId = 0;
    // Files older than 0.8.8 store the game type as a text tag, and an unrecognised tag leaves
    // typeId at 0. For example, "hotseat" gives 2, which maps to App.gameTypes.hotseat below.
    if (Files.CompareVersions(game.version, "0.8.8") == "older")
    {
      switch (reader.ReadString())
        { 
          case "SP":   typeId = 0; break; 
          case "MP":   typeId = 1; break;
          case "hotseat": typeId = 2; break;
          case "PBEM": typeId = 3; break;
        }
    }
    else
    {
      typeId = reader.ReadInt32();
    }
    // The type value is always consumed to keep the stream aligned, but it only sets gameType when
    // the caller has not already set one.
    if (game.gameType == App.gameTypes.empty)
    {
      switch (typeId)
      {
        case 0: game.gameType = App.gameTypes.SP; break;
        case 1: game.gameType = App.gameTypes.MP; break;
        case 2: game.gameType = App.gameTypes.hotseat; break;
        case 3: game.gameType = App.gameTypes.PBEM; break;
        case 4: game.gameType = App.gameTypes.TCP; break;
      }
    }
    
    // Before 0.6.5 there is no moreDetails flag, so difficulty is read regardless of it; later
    // files store difficulty only together with the detailed settings.
    if (Files.CompareVersions(game.version, "0.6.5") == "older" || moreDetails) game.difficulty = reader.ReadInt32();
    if (moreDetails)
    {
      if (Files.CompareVersions(game.version, "0.7.7") == "newer") game.quickExperience = reader.ReadBoolean();
      if (Files.CompareVersions(game.version, "0.7.9") == "newer") game.combatRandomising = reader.ReadBoolean();
      if (Files.CompareVersions(game.version, "1.1.7") == "newer") game.useFreeDeployment = reader.ReadBoolean();
    }

    bool isCampaign = reader.ReadBoolean();
    if (isCampaign)
    {
      // An existing campaign object is reused, and only its file name, official flag and mod are
      // overwritten.
      if (game.campaign == null) game.campaign = new Campaign();
      game.campaign.fileName = reader.ReadString();
      game.campaign.official = reader.ReadBoolean();
      if (Files.CompareVersions(game.version, "2.4.6") == "newer") 
      {
        string mod = reader.ReadString();
        // The writer stores GeneralUI.emptyString when there is no mod, so that value leaves
        // campaign.mod as it was.
        if (mod != GeneralUI.emptyString) game.campaign.mod = mod;
      }
      // The campaign's official flag becomes the game's, and the new Scenario below is constructed
      // with it.
      game.official = game.campaign.official;
    }

    bool isScenario = reader.ReadBoolean();
    if (isScenario)
    {
      game.scenario = new Scenario(game.official);
      if (moreDetails)
      {
        if (Files.CompareVersions(game.version, "1.3.0") == "newer") game.scenario.official = reader.ReadBoolean();
        // A PBEM game's own official flag takes precedence over the one stored in the file.
        if (game.pbemGame != null) game.scenario.official = game.pbemGame.official;
        if (Files.CompareVersions(game.version, "0.7.8") == "newer") game.scenario.fileName = reader.ReadString();
        if (Files.CompareVersions(game.version, "2.4.6") == "newer") 
        {
          game.scenario.filePath = reader.ReadString();
          game.scenario.mod = reader.ReadString();
        }
        else if (game.campaign != null && game.scenario.mod == null) // this is a campaign scenario without mods
        {
          game.scenario.filePath = "Campaigns/" + game.campaign.fileName + "/Scenarios/";
        }
        else // this is a normal scenario without mods
        {
          game.scenario.filePath = "Scenarios/";
        }
      }
      else
      {
        // Without details (editor saves), the name, path and mod strings are still read to advance
        // the stream but are discarded, and the scenario takes the game's own file name and path.
        if (Files.CompareVersions(game.version, "0.7.8") == "newer") reader.ReadString();
        if (Files.CompareVersions(game.version, "2.4.6") == "newer") 
        {
          reader.ReadString();
          reader.ReadString();
        }
        game.scenario.fileName = game.fileName;
        game.scenario.filePath = game.filePath;
      }

      game.scenario.state.turn = reader.ReadInt32();
      if (Files.CompareVersions(game.version, "0.7.8") == "newer") game.scenario.turnLimit = reader.ReadInt32();
      // The date is stored as day (float), month and year, in the same order as the writer's
      // dayFloat, month and year.
      if (Files.CompareVersions(game.version, "5.0.3") == "newer") 
        game.scenario.state.date = new Date(reader.ReadSingle(), reader.ReadInt32(), reader.ReadInt32());

      // Teams are created first, with ids 0 to count-1, so the alliances read next can be attached
      // to them by id.
      byte teamsCount = reader.ReadByte();
      for (int i = 0; i < teamsCount; i++) game.scenario.teams.Add(new Team(i));

      int countAlliances = reader.ReadInt32();
      for (int i = 0; i < countAlliances; i++)
      {
        Alliance alliance = new Alliance();
        alliance.id = i;
        int teamNr = reader.ReadInt32();
        // A team id of -1 means the alliance belongs to no team.
        if (teamNr != -1) TeamManager.GetTeamById(game, teamNr).AddAlliance(alliance);
        alliance.name = reader.ReadString();
        alliance.color.r = reader.ReadSingle();
        alliance.color.g = reader.ReadSingle();
        alliance.color.b = reader.ReadSingle();
        string controlString = reader.ReadString();
        if (controlString == "human") alliance.control = AllianceControl.type.human;
        else if (controlString == "ai") alliance.control = AllianceControl.type.ai;
        // Before 0.7.5 there is no neutral flag, so alliance 0 is forced to AI control and
        // alliance 1 is made neutral.
        if (Files.CompareVersions(game.version, "0.7.5") == "newer") alliance.neutral = reader.ReadBoolean();
        else if (i == 0) alliance.control = AllianceControl.type.ai;
        else if (i == 1) alliance.neutral = true;
        game.scenario.alliances.Add(alliance);
      }
      // Friends and foes are set only after the loop, once every alliance and its team link are in
      // place.
      foreach (Alliance alliance in game.scenario.alliances) alliance.SetFriendsAndFoes(game);

      // These three ids are resolved against the alliance list just built, so they must follow it
      // in the stream.
      game.scenario.playerAlliance = game.scenario.GetAllianceById(reader.ReadInt32());
      game.scenario.state.currentAlliance = game.scenario.GetAllianceById(reader.ReadInt32());
      game.scenario.startingAlliance = game.scenario.GetAllianceById(reader.ReadInt32());

      // Files before 0.9.6 have no faction block. Before 2.2.8 a faction's id is its index, and
      // before 2.0.2 its type is also looked up by that index; in a 2.1.0 file, faction 3 gets id
      // 3 but takes its type from the stream.
      if (Files.CompareVersions(game.version, "0.9.6") == "newer")
      {
        countAlliances = reader.ReadInt32();
        for (int i = 0; i < countAlliances; i++)
        {
          FactionType factionType = App.GetFactionTypeById(i);
          int factionId = i;
          if (Files.CompareVersions(game.version, "2.2.8") == "newer") factionId = reader.ReadInt32();
          if (Files.CompareVersions(game.version, "2.0.2") == "newer") 
          {
            factionType = App.GetFactionTypeById(reader.ReadInt32());
          }
          Faction faction = new Faction(factionId, factionType);
          faction.SetAlliance(game.scenario.GetAllianceById(reader.ReadInt32()));
          game.scenario.factions.Add(faction);
        }
      }

      countAlliances = reader.ReadInt32();
      for (int i = 0; i < countAlliances; i++)
      {
        Player player = new Player();
        player.id = reader.ReadInt32();
        player.name = reader.ReadString();
        player.avatarId = reader.ReadInt32();
        int alliance = reader.ReadInt32();
        player.viewed = reader.ReadBoolean();
        if (Files.CompareVersions(game.version, "1.3.6") == "newer")
          player.active = reader.ReadBoolean();
        // The alliance id read above is what the writer stores from player.allianceId, so linking
        // here restores the same membership.
        player.LinkToAlliance(game.scenario.GetAllianceById(alliance));
        game.scenario.players.Add(player);
      }
      if (Files.CompareVersions(game.version, "1.1.7") == "newer") 
        game.scenario.allowFreeDeployment = reader.ReadBoolean();
    }
  }

  public static MemoryStream CreateStream()
  {
    MemoryStream result = new MemoryStream();
    BinaryWriter writer = new BinaryWriter(result);

    // App.version, not the loaded game's version, is written, so a reloaded file is read with the
    // newest layout this writer produces.
    writer.Write(App.version);
    writer.Write(App.game.versionStart);
    if (App.game.content != null) writer.Write(App.game.content.name);
    else writer.Write("Default");

    bool moreDetails = false;
    // Editor saves write moreDetails as false and omit difficulty and the three rule flags,
    // matching the checks in Read.
    if (App.mode != App.modes.editor) moreDetails = true; else moreDetails = false;
    writer.Write(moreDetails);

    writer.Write((int) App.game.gameType);

    if (App.mode != App.modes.editor)
    {
      writer.Write(App.game.difficulty);
      writer.Write(App.game.quickExperience);
      writer.Write(App.game.combatRandomising);
      writer.Write(App.game.useFreeDeployment);
    }

    if (App.game.campaign == null) writer.Write(false);
    else 
    { 
      writer.Write(true);
      writer.Write(App.game.campaign.fileName);
      writer.Write(App.game.campaign.official);

      // A null mod is written as GeneralUI.emptyString, which Read treats as no mod.
      if (App.game.campaign.mod != null) writer.Write(App.game.campaign.mod);
      else writer.Write(GeneralUI.emptyString);
    }
    if (App.game.scenario == null) 
    {
      Debug.Log("no scenario saved");
      writer.Write(false); 
    }
    else 
    { 
      Debug.Log("scenario saved");
      writer.Write(true);
      // Outside the editor the official flag precedes the three strings; Read expects that flag
      // only when moreDetails is set.
      if (App.mode != App.modes.editor)
      {
        writer.Write(App.game.scenario.official);
        writer.Write(App.game.scenario.fileName);
        writer.Write(App.game.scenario.filePath);

        if (App.game.scenario.mod != null) writer.Write(App.game.scenario.mod);
        else writer.Write(GeneralUI.emptyString);
      }
      else
      {
        writer.Write(GeneralUI.emptyString); // don't include mod related info for editor games during testing
        writer.Write(GeneralUI.emptyString);
        writer.Write(GeneralUI.emptyString);
      }

      writer.Write(App.game.scenario.state.turn);
      writer.Write(App.game.scenario.turnLimit);
      writer.Write(App.game.scenario.state.date.dayFloat);
      writer.Write(App.game.scenario.state.date.month);
      writer.Write(App.game.scenario.state.date.year);

      // Only the team count is stored; Read recreates the teams by index.
      writer.Write((byte) App.game.scenario.teams.Count);

      writer.Write(App.game.scenario.alliances.Count);
      foreach (Alliance alliance in App.game.scenario.alliances)
      {
        if (alliance.team != null) writer.Write(alliance.team.id);
        else writer.Write(-1);
        writer.Write(alliance.name);
        writer.Write(alliance.color.r);
        writer.Write(alliance.color.g);
        writer.Write(alliance.color.b);
        if (alliance.control == AllianceControl.type.human) writer.Write("human");
        else if (alliance.control == AllianceControl.type.ai) writer.Write("ai");
        writer.Write(alliance.neutral);
      }

      // Alliances are stored by id and resolved again by Read through GetAllianceById.
      writer.Write(App.game.scenario.playerAlliance.id);
      writer.Write(App.game.scenario.state.currentAlliance.id);
      writer.Write(App.game.scenario.startingAlliance.id);

      // Each faction is stored as id, faction type id and alliance id, the order Read expects for
      // current versions.
      writer.Write(App.game.scenario.factions.Count);
      for (int i = 0; i < App.game.scenario.factions.Count; i++)
      {
        Faction faction = App.game.scenario.factions[i];
        writer.Write(faction.id);
        writer.Write(faction.factionType.id);
        writer.Write(faction.alliance.id);
      }

      writer.Write(App.game.scenario.players.Count);
      for (int i = 0; i < App.game.scenario.players.Count; i++)
      {
        Player player = App.game.scenario.players[i];
        writer.Write(player.id);
        writer.Write(player.name);
        writer.Write(player.avatarId);
        writer.Write(player.allianceId);
        writer.Write(player.viewed);
        writer.Write(player.active);
        if (player.viewed) Debug.Log("saving that player " + player.name + " has viewed the game");
      }
      writer.Write(App.game.scenario.allowFreeDeployment);
    }

    // The writer is left undisposed because disposing it would close the stream; the returned
    // MemoryStream is positioned at the end of the written data.
    return result;
  }
}
