/*
 * Reads and writes an exported core as a zipped binary stream. The stream holds a header with the
 * version, identity fields, a date and per-faction unit counts, then per-faction commanders,
 * specialisations and units, and on save a closing list of campaign variables. Save and Load must
 * handle fields in the same order. Load turns some fields on or off by comparing the stored
 * version with fixed version strings. It can stop after the header, and it also stops there when
 * no importable core of the running campaign matches; otherwise it recreates commanders,
 * specialisations and units in the current game.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.IO.Compression;
using Ionic.Zip;
using Ionic.Zlib;
using LitJson;

public class CoreFiles
{
	/// <summary>
	/// Written first into every saved file; Load compares the stored value against it to decide
	/// where each faction's unit count is read.
	/// </summary>
	private const string version = "0.0.5";

    public CoreFiles()
    {
    }

	/// <summary>
	/// With headerOnly true, only the header is read, and core.factions holds just the factions the
	/// current campaign knows. Otherwise the body is applied to game as a side effect, and the same
	/// header core is returned.
	/// </summary>
	public static Core Load(string path, Game game, bool headerOnly)
	{
		MemoryStream stream = (MemoryStream)DotNetZip.Load(path);

		BinaryReader reader = new BinaryReader(stream);

		Core core = new Core();

		string loadedVersion = reader.ReadString();

		core.name = reader.ReadString();
		core.value = reader.ReadInt32();
		core.campaign = reader.ReadString();

        core.official = reader.ReadBoolean();
        core.mod = reader.ReadString();

		// The date is read only to move the stream past the three fields Save writes; its value is
		// not used here.
		Date date = new Date(
			reader.ReadSingle(),
			reader.ReadInt32(),
			reader.ReadInt32()
		);

		int count = reader.ReadInt32();

		int[] unitCounts = new int[count];

		for (int i = 0; i < count; i ++)
		{
			Faction faction = game.campaign.GetFactionByType(App.GetFactionTypeById(reader.ReadInt32()));

			// Files after 0.0.4 store each faction's unit count in the header, so it is kept in
			// unitCounts for the body pass.
			if (Files.CompareVersions(loadedVersion, "0.0.4") == "newer")
			{
				unitCounts[i] = reader.ReadInt32();
			}

			// Factions unknown to the current campaign are left out of the core, but their body
			// data still follows in the stream.
			if (faction != null)
            {
				core.factions.Add(faction);
            }
		}

		if (headerOnly)
        {
			return core;
        }

		Debug.Log("core version: " + loadedVersion);

		game.campaign.importedVersion = loadedVersion;

		Core importableCore = null;

		foreach(CampaignCoreImport import in game.campaign.definition.importableCores)
        {
			// A match needs the same core name, and the core's campaign must equal the first
			// campaign listed for the import.
			if (import.coreName == core.name && import.campaigns[0] == core.campaign)
            {
				importableCore = import.core;
				break;
            }
        }

		if (importableCore == null)
        {
			return core;
        }

		for (int i = 0; i < count; i ++)
		{
			// .................................
			// FACTIONS

            Faction faction = importableCore.GetFactionByType(App.GetFactionTypeById(reader.ReadInt32()));
			bool newFaction = false;

			// A faction absent from the importable core still has its data read so the stream
			// stays aligned; factions[0] only stands in, and everything read for it is discarded.
			if (faction == null)
            {
				newFaction = true;
				faction = game.campaign.factions[0];
            }

			// Commanders and specialisations exist only in files after 0.0.2; older files go
			// straight to units.
			if (Files.CompareVersions(loadedVersion, "0.0.2") == "newer")
			{
				int commanderCount = reader.ReadInt32();

				for (int j = 0; j < commanderCount; j ++)
				{
					int id = reader.ReadInt32();

					CommanderType type = App.GetCommanderTypeById(reader.ReadInt32());

					if (newFaction)
					{
						continue;
					}

					Commander commander = new Commander(type, faction);

                    // The stored commander id is read but not reused; a fresh id unique among the
                    // campaign's commanders is assigned instead.
                    GameCommanders.AssignUniqueId(commander, game.campaign.commanders);
					game.campaign.commanders.Add(commander);
				}

				if (Files.CompareVersions(loadedVersion, "0.0.3") == "newer")
				{
					int specialisationPoints = reader.ReadInt32();

					if (!newFaction)
					{
						faction.specialisationPoints = specialisationPoints;
					}
				}

				int specialisationCount = reader.ReadInt32();

				for (int j = 0; j < specialisationCount; j++)
				{
					int id = reader.ReadInt32();

                    SpecialisationType type = GameSpecialisations.GetSpecialisationTypeById(reader.ReadInt32());

					// Only specialisations the campaign definition makes available to this faction
					// are unlocked; the others are read and dropped.
					if (!newFaction && game.campaign.definition.IsSpecialisationTypeAvailable(type, faction))
                    {
						GameSpecialisations.Unlock(faction, type, true);
                    }
				}
			}

			// .................................
			// UNITS

			if (Files.CompareVersions(loadedVersion, version) == "older")
            {
				// Files older than the current version read the unit count here, in the body,
				// rather than relying on the header.
				unitCounts[i] = reader.ReadInt32();
            }

			for (int ii = 0; ii < unitCounts[i]; ii ++)
			{
				int id = reader.ReadInt32();
				UnitType unitType = App.GetUnitTypeById(reader.ReadInt32());

                int savedCore = reader.ReadInt32();//saved unit core. Unused.

				int status = reader.ReadInt32();

				// Each unit is created as part of the importable core, whatever core it was saved
				// with.
				Unit unit = game.CreateUnit(faction, unitType, null, status, importableCore.id, game.actualGameState, true);

				unit.state.strength = 100;
				// Experience is scaled by the campaign's import percentage using integer
				// arithmetic: a stored 75 at 50 percent gives 75 * 50 / 100 = 37.
				unit.state.experience = reader.ReadInt32() * App.game.campaign.definition.importExperiencePercent / 100;

				FilesUnitsV045.ReadHistory(game, unit, reader);

				int organicTypeId = reader.ReadInt32();

				// -1 marks a unit saved without an organic transport.
				if (organicTypeId != -1)
                {
					unit.AssignTransport(App.GetUnitTypeById(organicTypeId), App.game.actualGameState);
                }

				string skinName = reader.ReadString();
				// "_none" marks a unit with no skin. Save writes the official flag only after a
				// real name, so the flag must be read only in this branch.
				if (skinName != "_none")
                {
					Skin skin = SkinSelection.GetSkinByName(skinName, reader.ReadBoolean());
					unit.skin = skin;
                }

				unit.state.status = Status.Reserve;

				if (newFaction)
                {
					game.campaign.units.Remove(unit);
					faction.state.units.Remove(unit);
                }
			}
		}

		reader.Close();

		return core;
	}

	/// <summary>
	/// Field order must mirror Load exactly. Unit counts go only into the header, so the unit loop
	/// below writes no count.
	/// </summary>
	public static void Save (Core core, string path)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(stream);

		bw.Write(version);

		bw.Write(core.name);
		bw.Write(core.value);
		bw.Write(core.campaign);

        bw.Write(core.official);
        bw.Write(core.mod);

		// needed to prevent load user from changing the end date in a campaign on export core
		// .......................................
		bw.Write(App.game.campaign.endDate.dayFloat);
		bw.Write(App.game.campaign.endDate.month);
		bw.Write(App.game.campaign.endDate.year);
		// ......................................

		bw.Write(core.factions.Count);

		// The header pairs each faction's type id with its unit count, which lets Load size its
		// unit loops before reading the body.
		for (int i = 0; i < core.factions.Count; i ++)
		{
			bw.Write(core.factions[i].factionType.id);
			bw.Write(core.factions[i].state.units.Count);
		}

		for (int ii = 0; ii < core.factions.Count; ii ++)
		{
			// .................................
			// FACTIONS

			bw.Write(core.factions[ii].factionType.id);

			// Commanders are held campaign-wide, so the list is scanned once to count this
			// faction's commanders and again to write them, keeping the count and the entries in
			// step.
			int commanderCount = 0;

			foreach(Commander commander in App.game.campaign.commanders)
			{
				if (commander.faction == core.factions[ii])
				{
					commanderCount ++;
				}
			}

			bw.Write(commanderCount);

			foreach(Commander commander in App.game.campaign.commanders)
			{
				if (commander.faction == core.factions[ii])
				{
					bw.Write(commander.id);
					bw.Write(commander.type.id);
				}
			}

			bw.Write(core.factions[ii].specialisationPoints);

			bw.Write(core.factions[ii].specialisations.Count);

			for (int i = 0; i < core.factions[ii].specialisations.Count; i ++)
			{
				Specialisation spec = core.factions[ii].specialisations[i];
				bw.Write(spec.id);
				bw.Write(spec.type.id);
			}

			// .................................
			// UNITS

			for (int i = 0; i < core.factions[ii].state.units.Count; i ++)
			{
				Unit unit = core.factions[ii].state.units[i];

				bw.Write(unit.id);
				bw.Write(unit.state.unitType.id);

				bw.Write(unit.core);

				bw.Write(unit.state.status);

				bw.Write(unit.state.experience);

				FilesUnitsV045.WriteHistory(unit, bw);

				if (unit.state.transportOrganic != null)
                {
					bw.Write(unit.state.transportOrganic.id);
                }
                else
                {
					bw.Write(-1);
                }

				if (unit.skin != null)
                {
					bw.Write(unit.skin.name);
					bw.Write(unit.skin.official);
                }
                else
                {
					bw.Write("_none");
                }
			}
		}

		// Campaign variables close the file as name and integer pairs.
		bw.Write(App.game.campaign.variables.Count);

		foreach (KeyValuePair<string, int> h in App.game.campaign.variables)
		{
			bw.Write(h.Key);
			bw.Write(h.Value);
		}

		// The buffer is passed to DotNetZip.Save before the writer is closed, because closing a
		// BinaryWriter also closes its underlying stream.
		DotNetZip.Save(path, stream);

		bw.Close();
	}
}
