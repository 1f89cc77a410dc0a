/*
 * Serializes the current scenario's units and commanders into a flat binary stream and rebuilds
 * them from one, with most fields read only when the save's version compares as newer or older
 * than a threshold string. CreateStream writes an AI team count, a flag, one record per unit with
 * -1 for any missing reference, then one record per commander. Read seeks to a given offset and
 * runs ReadUnits before ReadCommanders, because commanders look their units up by id. Units that
 * point at other units, such as murderers and carriers, are linked in a second pass once every
 * unit exists. WriteHistory and ReadHistory handle each unit's history block.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;
using Ionic.Zip;
using Ionic.Zlib;
using UnityEngine;

public class FilesUnitsV045
{
    public FilesUnitsV045()
    {
    }

	/// <summary>
	/// Does nothing when no scenario is loaded, and leaves the stream untouched; otherwise position
	/// is an absolute offset, so other data may come before the unit block in the same stream.
	/// </summary>
	public static void Read(Game game, Stream stream, long position)
	{
		if (game.scenario == null)
        {
			return;
        }

		// The reader is not disposed, so the caller's stream stays open after reading.
		BinaryReader reader = new BinaryReader(stream);

		stream.Position = position;

		// Units come first: ReadCommanders links each commander to its unit through GetUnitById,
		// which needs the units to exist.
		ReadUnits(game, reader);
		ReadCommanders(game, reader);
	}

	/// <summary>
	/// The returned stream's Position is left at the end of the written data, so a caller has to
	/// rewind it before reading from it.
	/// </summary>
	public static MemoryStream CreateStream ()
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);

        // Without a scenario the stream holds just two Int32 zeros, 8 bytes, and no unit or
        // commander records.
        if (App.game.scenario == null)
        {
			writer.Write(0);
			writer.Write(0);

			return stream;
        }

		// The reader calls AI.AddTeam this many times, so team ids written in unit records can be
		// found later.
		writer.Write(AI.teams.Count);

		// A constant true flag; the reader consumes it with ReadBoolean and ignores the value.
		writer.Write(true);

		// The count and the loop both take units from the state picked by actualGameState, so they
		// walk the same list.
		writer.Write(App.game.scenario.State(App.game.actualGameState).units.Count);

		foreach (Unit unit in App.game.scenario.State(App.game.actualGameState).units)
		{
			writer.Write(unit.id);
			writer.Write(unit.faction.id);
			writer.Write(unit.state.unitType.id);

			writer.Write(unit.state.status);

			// Coordinates and facing are written only for deployed units, so a record's length
			// depends on the unit's status.
			if (unit.IsDeployed())
			{
				writer.Write(unit.state.hex.x);
				writer.Write(unit.state.hex.y);

				writer.Write((int)unit.facing);
			}

			// Object references are written as an id, or -1 when absent; prevHex, team, carrier,
			// destination and the on-death types below use the same rule.
			if (unit.state.transportOrganic != null)
			{
				writer.Write(unit.state.transportOrganic.id);
			}
			else
			{
				writer.Write(-1);
			}

			writer.Write(unit.core);

			if (unit.state.prevHex != null)
			{
				writer.Write(unit.state.prevHex.id);
			}
			else
			{
				writer.Write(-1);
			}

			writer.Write(unit.predeployed);

			writer.Write(unit.state.newPurchase);

			writer.Write(unit.freshImport);

			if (unit.state.team != null)
			{
				writer.Write(unit.state.team.id);
			}
			else
			{
				writer.Write(-1);
			}

			writer.Write(unit.state.originalType.id);

			writer.Write(unit.state.strength);

			writer.Write(unit.state.wounds);

			writer.Write(unit.state.supply);

			writer.Write(unit.state.efficiency);

			writer.Write(unit.state.mp);

			writer.Write(unit.state.ap);

			writer.Write(unit.state.fuel);

			writer.Write(unit.state.steps);

			writer.Write(unit.state.experience);
			writer.Write(unit.state.lastAction);

			WriteHistory(unit, writer);//createdVersion 0.7.4

			if (unit.state.carriedBy != null)
            {
				writer.Write(unit.state.carriedBy.id);
            }
            else
            {
				writer.Write(-1);
            }

			writer.Write(unit.state.torpedos);

			writer.Write(unit.state.minesCooldown);

			writer.Write(unit.state.weaponCooldown);

			writer.Write(unit.sleep);

			if (unit.destination != null)
            {
				writer.Write(unit.destination.id);
            }
            else
            {
				writer.Write(-1);
            }

			// A skin is its name followed by its official flag; without one only the marker string
			// "_none" is written with no flag after it, so a reader has to check the name before
			// reading a Boolean.
			if (unit.skin != null)
            {
				writer.Write(unit.skin.name);
				writer.Write(unit.skin.official);
            }
            else
            {
				writer.Write("_none");
            }

			// This field is present only while a campaign runs and the turn is past 0, so its
			// presence depends on game state as well as on version.
			if (App.game.campaign != null && App.game.scenario.state.turn > 0)
            {
				int campaignId = App.game.scenario.GetCampaignUnitId(unit);

				writer.Write(campaignId);
            }

            if (unit.unitTypeOnDeath != null)
            {
                writer.Write(unit.unitTypeOnDeath.id);
            }
            else
            {
                writer.Write(-1);
            }

            if (unit.cargoTypeOnDeath != null)
            {
                writer.Write(unit.cargoTypeOnDeath.id);
            }
            else
            {
                writer.Write(-1);
            }

			writer.Write(unit.teamOnDeath);

			// Two Booleans per alliance in scenario alliance order; with 3 alliances a deployed
			// unit gets 6 bytes here.
			if (unit.IsDeployed())
			{
				foreach (Alliance alliance in App.game.scenario.alliances)
				{
					writer.Write(unit.state.visible[alliance.id]);
					writer.Write(unit.state.detected[alliance.id]);
				}

				if (Settings.enableCounters)
				{
					// With counters on, the angle comes from the facing index, e.g. facing 1 gives
					// 180 degrees; otherwise the first model's current world Y rotation is
					// written.
					writer.Write(unit.facing * 180f);
				}
				else
				{
					writer.Write(unit.visuals.models.modelId[0].transform.rotation.eulerAngles.y);
				}
			}
		}

		// Each commander record is type id, faction id, commander id, time, status, then its
		// unit's id or -1.
		writer.Write(App.game.scenario.state.commanders.Count);

		foreach (Commander commander in App.game.scenario.state.commanders)
		{
			writer.Write(commander.type.id);
			writer.Write(commander.faction.id);

			writer.Write(commander.id);

			writer.Write(commander.state.time);

			writer.Write(commander.state.status);

			if (commander.state.unit != null)
			{
				writer.Write(commander.state.unit.id);
			}
			else
			{
				writer.Write(-1);
			}
		}

		return stream;
	}

	/// <summary>
	/// Murderer and murderer type ids, -1 each when unknown, are written only for dead units.
	/// Damage and kills are written as pairs counted by the damage array's length, so kills must be
	/// at least that long. Each history entry is written as a count followed by its strings.
	/// </summary>
	public static void WriteHistory(Unit unit, BinaryWriter writer)
	{
		writer.Write(unit.history.customName);

		if (unit.IsDead())
        {
			if (unit.history.murderer != null)
            {
				writer.Write(unit.history.murderer.id);
            }
            else
            {
				writer.Write(-1);
            }

            if (unit.history.murdererType != null)
            {
                writer.Write(unit.history.murdererType.id);
            }
            else
            {
                writer.Write(-1);
            }
        }

		writer.Write(unit.history.damage.Length);

		for (int i = 0; i < unit.history.damage.Length; i ++)
		{
			writer.Write(unit.history.damage[i]);
			writer.Write(unit.history.kills[i]);
		}

		writer.Write(unit.history.casualties);
		writer.Write(unit.history.battles);

		writer.Write(unit.history.history.Count);
		for (int i = 0; i < unit.history.history.Count; i ++)
		{
			writer.Write(unit.history.history[i].Count);
			for (int ii = 0; ii < unit.history.history[i].Count; ii ++)
			{
				writer.Write(unit.history.history[i][ii]);
			}
		}

		writer.Write(unit.history.deathCount);
	}

	/// <summary>
	/// Creates every unit through game.CreateUnit in the active state, then resolves references
	/// between units, applies scenario custom names and, for old saves, rebuilds the next unit id.
	/// Murderer and carrier ids go into murdererIds and transporterIds and are applied after the
	/// loop, since the unit they name may come later in the stream.
	/// </summary>
	static void ReadUnits(Game game, BinaryReader reader)
	{
		if (Files.CompareVersions(game.version, "0.8.9") == "newer")
		{
			int teamCount = reader.ReadInt32();

			for (int i = 0; i < teamCount; i ++)
			{
				AI.AddTeam();
			}
		}

		if (Files.CompareVersions(game.version, "2.3.6") == "newer")
		{
			reader.ReadBoolean();
		}

		int unitCount = reader.ReadInt32();

        Unit unit;
        UnitType unitType;
        Faction faction;
		Dictionary<Unit, int> murdererIds = new Dictionary<Unit, int>();
		Dictionary<Unit, int> transporterIds = new Dictionary<Unit, int>();
		for (int i = 0; i < unitCount; i ++)
		{
			int id = reader.ReadInt32();

			faction = game.scenario.GetFactionById(reader.ReadInt32());

			// An unknown type id falls back to the type with id 0 so creation can go on;
			// originalType below uses the same fallback.
			unitType = App.GetUnitTypeById(reader.ReadInt32());
			if (unitType == null)
            {
				unitType = App.GetUnitTypeById(0);
            }

			int core = 0;

			int status = reader.ReadInt32();

			Hex hex = null;

			// Only deployed units have coordinates; for others hex stays null.
			if (status == Status.Deployed)
			{
				int x = reader.ReadInt32();
				int y = reader.ReadInt32();

				hex = Map.GetHex(x, y);

				if (Files.CompareVersions(game.version, "1.4.5") == "newer")
				{
					core = reader.ReadInt32();
				}
			}

			UnitType updatedType = null;

			if (Files.CompareVersions(game.version, "1.2.1") == "newer")
			{
				int updatedTypeId = reader.ReadInt32();

				if (updatedTypeId != -1)
				{
					updatedType = App.GetUnitTypeById(updatedTypeId);
				}
			}

			int size = reader.ReadInt32();

			//Instantiate the unit
			unit = null;
			// Both overloads get size; only the deployed one also gets hex and core.
			if (status == Status.Deployed)
			{
				unit = game.CreateUnit(id, faction, unitType, updatedType, hex, status, core, size, game.actualGameState, false);
			}
			else
			{
				unit = game.CreateUnit(id, faction, unitType, updatedType, null, status, size, game.actualGameState, false);
			}

			if (Files.CompareVersions(game.version, "0.5.6") == "newer")
			{
				int prevHexId = reader.ReadInt32();

				if (prevHexId != -1)
				{
					// An id beyond the current map's hex array can't be looked up, so prevHex is
					// cleared and the exception is logged, not thrown, letting the load continue.
					if (prevHexId >= game.scenario.hexes.Length)
                    {
						unit.SetState(game.actualGameState).SetPrevHex(null, game.actualGameState);
                        Debug.LogException(new System.Exception("Loaded prevHex does not exist in current map! This must be carry-over unit. Need to fix this!"));
                    }
                    else
                    {
						unit.SetState(game.actualGameState).SetPrevHex(Map.GetHexById(prevHexId), game.actualGameState);
                    }
				}
                else if (unit.IsDead())
                {
                    // A dead unit with no previous hex is moved to History status instead of
                    // staying dead.
                    unit.state.status = Status.History;
                    Debug.Log("WARNING: Dead unit (" + unit.state.unitType.name + ") had no prevHex. Now set to history");
                }
			}

			unit.predeployed = reader.ReadBoolean();

			if (Files.CompareVersions(game.version, "1.0.4") == "newer")
			{
				unit.SetState(game.actualGameState).newPurchase = reader.ReadBoolean();
			}

			if (Files.CompareVersions(game.version, "5.0.1") == "newer")
			{
				unit.freshImport = reader.ReadBoolean();
			}

			// A team id other than -1 has to match an existing AI team, since AddUnit is called on
			// the lookup result without a null check.
			int teamId = reader.ReadInt32();
			if (teamId != -1)
			{
				AI.GetAiTeamById(teamId).AddUnit(unit);
			}

			if (Files.CompareVersions(game.version, "1.4.6") == "older")
			{
				core = reader.ReadInt32();
			}

			unit.state.originalType = App.GetUnitTypeById(reader.ReadInt32());

			if (unit.state.originalType == null)
			{
				unit.state.originalType = App.GetUnitTypeById(0);
			}

			unit.state.strength = reader.ReadInt32();

			if (Files.CompareVersions(game.version, "1.3.7") == "newer")
			{
				unit.state.wounds = reader.ReadInt32();
			}

			// For these versions supply is always consumed to keep the stream aligned, but it is
			// applied only in scenario mode.
			if (Files.CompareVersions(game.version, "0.5.1") == "newer")
			{
				if (App.mode == App.modes.scenario)
                {
					unit.SetState(game.actualGameState).supply = reader.ReadInt32();
                }
                else
                {
					reader.ReadInt32();
                }
			}

            if (Files.CompareVersions(game.version, "0.7.6") == "newer")
			{
				unit.SetState(game.actualGameState).efficiency = reader.ReadInt32();
			}

			unit.SetState(game.actualGameState).mp = reader.ReadInt32();

			unit.SetState(game.actualGameState).ap = reader.ReadInt32();

			if (Files.CompareVersions(game.version, "0.9.3") == "newer")
			{
				unit.SetState(game.actualGameState).fuel = reader.ReadInt32();
			}

			if (Files.CompareVersions(game.version, "0.8.5") == "newer")
			{
				unit.SetState(game.actualGameState).steps = reader.ReadInt32();
			}

			if (Files.CompareVersions(game.version, "0.9.2") == "newer")
			{
				unit.SetState(game.actualGameState).experience = reader.ReadInt32();
			}

			if (Files.CompareVersions(game.version, "0.8.3") == "newer")
			{
				unit.SetState(game.actualGameState).lastAction = reader.ReadInt32();
			}

            // Older saves hold only the custom name and, for dead units, a murderer id; newer ones
            // go through ReadHistory with the same deferred murderer map.
            if (Files.CompareVersions(game.version, "0.7.3") == "newer")
            {
                ReadHistory(game, unit, reader, murdererIds);
            }
            else
            {
                unit.history.customName = reader.ReadString();

                if (unit.IsDead())
                {
                    int murdererId = reader.ReadInt32();
                    if (murdererId != -1)
                    {
                        murdererIds.Add(unit, murdererId);
                    }
                }
            }

            if (Files.CompareVersions(game.version, "0.4.6") == "older")
            {
                int commanderId = reader.ReadInt32();
                if (commanderId != -1)
                {
                    Commander commander = game.scenario.GetCommanderById(commanderId, game.actualGameState);
                    unit.state.commander = commander;
                    commander.state.unit = unit;
                }
            }

            if (Files.CompareVersions(game.version, "1.2.2") == "older")
            {
                int organicTypeId = reader.ReadInt32();
                if (organicTypeId != -1)
                {
                    unit.AssignTransport(App.GetUnitTypeById(organicTypeId), game.actualGameState);
                }
            }

            // The carrier may appear later in the stream, so only its id is kept here and the link
            // is made after the loop.
            if (Files.CompareVersions(game.version, "0.4.8") == "newer")
			{
				int carrierId = reader.ReadInt32();
				if (carrierId != -1)
				{
					transporterIds.Add(unit, carrierId);
				}
			}

			if (Files.CompareVersions(game.version, "0.6.6") == "newer")
			{
				unit.SetState(game.actualGameState).torpedos = reader.ReadInt32();
			}

			if (Files.CompareVersions(game.version, "2.6.3") == "newer")
			{
				unit.SetState(game.actualGameState).minesCooldown = reader.ReadByte();
			}

			if (Files.CompareVersions(game.version, "3.1.2") == "newer")
			{
				unit.SetState(game.actualGameState).weaponCooldown = reader.ReadByte();
			}

			// In newer saves sleep is a byte; in the older Boolean form true maps to 1 and false
			// leaves the value as it was.
			if (Files.CompareVersions(game.version, "1.1.6") == "newer")
			{
				unit.sleep = reader.ReadByte();
			}
			else if (Files.CompareVersions(game.version, "0.6.8") == "newer")
			{
				bool sleep = reader.ReadBoolean();

				if (sleep == true)
				{
					unit.sleep = 1;
				}
			}

			if (Files.CompareVersions(game.version, "1.1.4") == "newer")
			{
				int destinationId = reader.ReadInt32();

				if (destinationId != -1)
				{
					unit.destination = Map.GetHexById(destinationId);
				}
			}

			if (Files.CompareVersions(game.version, "1.7.1") == "newer")
			{
				string skinName = reader.ReadString();

				if (skinName != "_none")
				{
					// The official flag follows the name only when the name isn't "_none". A
					// deployed unit gets the skin through its visual style; an undeployed one just
					// stores it. A skin that isn't found is ignored.
					Skin skin = SkinSelection.GetSkinByName(skinName, reader.ReadBoolean());

					if (skin != null)
                    {
						if (unit.IsDeployed())
                        {
							unit.visuals.visualStyle.SetSkin(skin);
                        }
                        else
                        {
							unit.skin = skin;
                        }
                    }
				}
			}

			// Read under the same campaign and turn conditions that gate the writer. A value of -2
			// leaves campaignUnitIds alone, -1 only makes sure the dictionary exists, and 0 or
			// more records the mapping, e.g. 5 adds (unit, 5).
			if (Files.CompareVersions(game.version, "2.3.2") == "newer" && game.scenario.state.turn > 0 && App.game.campaign != null)
			{
				int campaignUnitId = reader.ReadInt32();

				if (campaignUnitId != -2 && App.game.scenario.campaignUnitIds == null)
				{
					App.game.scenario.campaignUnitIds = new Dictionary<Unit, int>();
				}

				if (campaignUnitId > -1)
				{
					App.game.scenario.campaignUnitIds.Add(unit, campaignUnitId);
				}
			}

			if (Files.CompareVersions(game.version, "2.4.7") == "newer")
			{
				// Unlike the unit's own type, these ids get no fallback to type 0.
				unit.unitTypeOnDeath = App.GetUnitTypeById(reader.ReadInt32());
				unit.cargoTypeOnDeath = App.GetUnitTypeById(reader.ReadInt32());

				unit.teamOnDeath = reader.ReadInt32();
			}

			if (unit.IsDeployed())
			{
				if (Files.CompareVersions(game.version, "0.5.2") == "newer")
				{
					// The flags are read for every alliance to keep the stream aligned but applied
					// only once the turn is past 0; detection flags exist only in newer saves.
					foreach (Alliance alliance in game.scenario.alliances)
                    {
						bool visible = reader.ReadBoolean();
						
						if (game.scenario.state.turn > 0)
						{
							unit.SetState(game.actualGameState).visible[alliance.id] = visible;
						}

						if (Files.CompareVersions(game.version, "1.2.3") == "newer")
                        {
							bool detected = reader.ReadBoolean();
							if (game.scenario.state.turn > 0)
							{
								unit.SetState(game.actualGameState).detected[alliance.id] = detected;
							}
						}

						
                    }
				}
				
				if (Files.CompareVersions(game.version, "0.9.1") == "newer")
				{
					// The stored angle becomes the final rotation and is applied to the visuals at
					// once.
					float rotationAngle = reader.ReadSingle();

					unit.visuals.visualStyle.finalRotation = rotationAngle;
					unit.visuals.visualStyle.SetToFinalRotation();
				}
			}
		}

		//set unit murderers after they've been created
		foreach (KeyValuePair<Unit, int> k in murdererIds)
		{
			// All units exist by now, so a murderer stored after its victim still resolves.
			k.Key.history.murderer = game.scenario.GetUnitById(k.Value, game.actualGameState);
		}

		foreach (KeyValuePair<Unit, int> k in transporterIds)
		{
			// A carried unit with no prevHex takes its carrier's hex, and the link is made both
			// ways, through carriedBy and the carrier's cargo list.
			unit = game.scenario.GetUnitById(k.Value, game.actualGameState);

			if (k.Key.state.prevHex == null)
            {
				k.Key.SetState(game.actualGameState).SetPrevHex(unit.state.hex, game.actualGameState);
            }

			k.Key.SetState(game.actualGameState).carriedBy = unit;
			k.Key.state.carriedBy.SetState(game.actualGameState).cargo.Add(k.Key);
		}

		// Scenario text keys of the form unit_<id> set custom names, e.g. key "unit_42" gives its
		// text to unit 42; skirmish maps skip this. A key whose second part isn't an integer makes
		// int.Parse throw.
		if (game.scenario != null && game.scenario.skirmishMap == null)
		{
			foreach(string id in Localisation.scenarioDict.textDict.Keys)
			{
				if (id.StartsWith("unit_", StringComparison.Ordinal))
				{
					string[] name = id.Split("_"[0]);

					int unitId = int.Parse(name[1]);

					unit = game.scenario.GetUnitById(unitId, game.actualGameState);
					if (unit != null)
                    {
						unit.history.customName = Localisation.scenarioDict.textDict[id];
                    }
                    else
                    {
						Debug.Log("WARNING: failed to find unit with custom name \"" + Localisation.scenarioDict.textDict[id] + "\"");
                    }
				}
			}
		}

		// Older saves carry no next-id counter, so it becomes the highest unit id plus one; e.g.
		// ids 3, 7 and 5 give 8.
		if (Files.CompareVersions(game.version, "0.9.8") == "older")
        {
			int highestId = 0;

			foreach (Unit u in game.scenario.state.units)
            {
				if (u.id > highestId)
                {
					highestId = u.id;
                }
            }

			game.scenario.SetState(game.actualGameState).currentUnitId = highestId + 1;
        }
	}

	/// <summary>
	/// Saves older than the first threshold use a different commander record, which is skipped, not
	/// loaded. Afterwards commanders whose ids clash are given new ids.
	/// </summary>
	static void ReadCommanders(Game game, BinaryReader reader)
	{
		if (Files.CompareVersions(game.version, "0.4.5") == "newer")
		{
			int commanderCount = reader.ReadInt32();

			for (int i = 0; i < commanderCount; i ++)
			{
				Commander commander = null;

				if (Files.CompareVersions(game.version, "0.6.3") == "newer")
				{
					// An unknown commander type falls back to the first entry of
					// App.commanderTypes.
					CommanderType commanderType = App.GetCommanderTypeById(reader.ReadInt32());
					if (commanderType == null)
                    {
						commanderType = App.commanderTypes[0];
                    }

					commander = new Commander(commanderType, game.scenario.GetFactionById(reader.ReadInt32()));
				}
				else
				{
					// This layout has no faction id, so the faction is the scenario's faction for
					// the type's first faction type.
					CommanderType commanderType = App.GetCommanderTypeById(reader.ReadInt32());
					commander = new Commander(commanderType, App.game.scenario.GetFactionByType(commanderType.factionTypes[0]));
				}

				// Only newer saves store the commander id; otherwise it stays as the constructor
				// set it.
				if (Files.CompareVersions(game.version, "0.9.5") == "newer")
				{
					commander.id = reader.ReadInt32();
				}

				commander.SetState(game.actualGameState).time = reader.ReadInt32();

				if (Files.CompareVersions(game.version, "0.5.7") == "newer")
				{
					if (Files.CompareVersions(game.version, "1.2.6") == "newer")
					{
						commander.state.status = reader.ReadByte();
					}
					else
					{
						// The old Boolean form maps true to wounded and a positive time to ready;
						// otherwise the status is left as the constructor set it.
						bool isSick = reader.ReadBoolean();

						if (isSick)
						{
							commander.state.status = (byte)CommanderStatus.wounded;
						}
						else if (commander.state.time > 0)
						{
							commander.state.status = (byte)CommanderStatus.ready;
						}
					}
				}

				int unitId = reader.ReadInt32();

				// Commander and unit are linked both ways; the unit id has to resolve, since the
				// unit's state is used without a null check.
				if (unitId != -1)
				{
					commander.SetState(game.actualGameState).unit = App.game.scenario.GetUnitById(unitId, game.actualGameState);

					commander.state.unit.SetState(game.actualGameState).commander = commander;
				}

				// Commanders are appended to the active state's list, so any already there remain.
				App.game.scenario.SetState(game.actualGameState).commanders.Add(commander);
			}
		}
		else
		{
			//discard old commanders

			int commanderCount = reader.ReadInt32();

			// Each skipped record is a Boolean and two Int32s, 9 bytes, read only to reach the end
			// of the block.
			for (int i = 0; i < commanderCount; i ++)
			{
				reader.ReadBoolean();
				reader.ReadInt32();
				reader.ReadInt32();
			}
		}

		//Forced fix for scenario unit commanders.
		//Assign new id's for commanders that share the same id
		foreach (Commander a in game.scenario.state.commanders)
		{
			// Every pair is compared; a commander that shares an id with one of a different type
			// gets a new id from GameCommanders.AssignUniqueId, and the inner loop stops at that
			// first clash. A commander never matches itself, as its type id equals its own.
			foreach (Commander b in game.scenario.state.commanders)
			{
				if (a.id == b.id && a.type.id != b.type.id)
				{
                    GameCommanders.AssignUniqueId(b, game.scenario.state.commanders);

					Debug.Log("FIX: [Scenario] assigned new id (" + b.id + " to commander " + b.type.name);

					break;
				}
			}
		}
	}

    /// <summary>
    /// Passes no murderer map, so a dead unit's murderer id is read and dropped.
    /// </summary>
    public static void ReadHistory(Game game, Unit unit, BinaryReader reader)
    {
        ReadHistory(game, unit, reader, null);
    }

    /// <summary>
    /// The unit's damage and kills arrays must be at least as long as the stored count, since
    /// values are assigned by index.
    /// </summary>
    public static void ReadHistory(Game game, Unit unit, BinaryReader reader, Dictionary<Unit, int> murdererIds)
    {
        unit.history.customName = reader.ReadString();

        if (unit.IsDead())
        {
            int murdererId = reader.ReadInt32();
            if (murdererId != -1 && murdererIds != null)
            {
                murdererIds.Add(unit, murdererId);
            }

            murdererId = reader.ReadInt32();
            if (murdererId != -1)
            {
                unit.history.murdererType = App.GetUnitTypeById(murdererId);
            }
        }

        int num = reader.ReadInt32();

        for (int i = 0; i < num; i++)
        {
            unit.history.damage[i] = reader.ReadInt32();
            unit.history.kills[i] = reader.ReadInt32();
        }
        unit.history.casualties = reader.ReadInt32();
        unit.history.battles = reader.ReadInt32();

        // For campaign games from older saves, the statistics just read move onto the matching
        // campaign unit and the scenario unit's are zeroed, so the totals sit on the campaign copy
        // only.
        if (Files.CompareVersions(game.version, "2.3.3") == "older" && game.campaign != null)
        {
            Unit saveUnit = game.campaign.GetUnitById(unit.id);
            if (saveUnit != null)
            {
                for (int i = 0; i < num; i++)
                {
                    saveUnit.history.damage[i] = unit.history.damage[i];
                    saveUnit.history.kills[i] = unit.history.kills[i];
                }
                saveUnit.history.casualties = unit.history.casualties;
                saveUnit.history.battles = unit.history.battles;

                for (int i = 0; i < num; i++)
                {
                    unit.history.damage[i] = 0;
                    unit.history.kills[i] = 0;
                }
                unit.history.casualties = 0;
                unit.history.battles = 0;
            }
        }

        // Each entry is a count followed by that many strings, appended to the unit's existing
        // history list.
        if (Files.CompareVersions(game.version, "0.7.4") == "newer")
        {
            num = reader.ReadInt32();

            for (int i = 0; i < num; i++)
            {
                int count = reader.ReadInt32();

                List<string> list = new List<string>();

                for (int ii = 0; ii < count; ii++)
                {
                    list.Add(reader.ReadString());
                }

                unit.history.history.Add(list);
            }
        }

        if (Files.CompareVersions(game.version, "1.4.9") == "newer")
        {
            unit.history.deathCount = reader.ReadInt32();
        }
    }
}
