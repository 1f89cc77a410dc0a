/*
 * Reads and writes a unit section in a legacy binary layout: a unit count followed by one record
 * per unit, then, when reading, a commander count with one record per commander. Read positions
 * the stream and must read units before commanders, since the records follow one another. Each
 * unit is rebuilt through Game.CreateUnit, gets its saved fields, team and commander links, and is
 * then deployed or removed by faction specialisation. Units that are not predeployed then get a
 * scene object. CreateStream writes only the unit records, taken from App.game's actual state.
 */
using System.IO;
using UnityEngine;

public class FilesUnitsV044 {

	public static void Read(Game game, Stream stream, long position) {
		// The reader is never disposed, so the caller's stream stays open; reading starts from the
		// position set on the next line.
		BinaryReader reader = new BinaryReader(stream);
		stream.Position = position;
		ReadUnits(game, reader);
		ReadCommanders(game, reader);
	}

	public static MemoryStream CreateStream() {
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		// Layout per unit: id, faction id, current type id, status, hex x and y only when
		// deployed, core, predeployed flag, team id or -1, facing, original type id, strength, mp,
		// ap, custom name, commander id or -1.
		writer.Write(App.game.scenario.State(App.game.actualGameState).units.Count);
		foreach (Unit item in App.game.scenario.State(App.game.actualGameState).units) {
			writer.Write(item.id);
			writer.Write(item.faction.id);
			writer.Write(item.state.unitType.id);
			writer.Write(item.state.status);
			if (item.IsDeployed()) {
				writer.Write(item.state.hex.x);
				writer.Write(item.state.hex.y);
			}
			writer.Write(item.core);
			writer.Write(item.predeployed);
			if (item.state.team != null) {
				writer.Write(item.state.team.id);
			}
			else {
				writer.Write(-1);
			}
			writer.Write((int)item.facing);
			writer.Write(item.state.originalType.id);
			writer.Write(item.state.strength);
			writer.Write(item.state.mp);
			writer.Write(item.state.ap);
			writer.Write(item.history.customName);
			if (item.state.commander != null) {
				writer.Write(item.state.commander.id);
			}
			else {
				writer.Write(-1);
			}
		}
		return (stream);
	}

	private static void ReadUnits(Game game, BinaryReader reader) {
		int numUnits = reader.ReadInt32();
		for (int i = 0; i < numUnits; i++) {
			// Read id
			int unitId = -1;
			unitId = reader.ReadInt32();
			// Read faction, type
			Faction faction = game.scenario.GetFactionById(reader.ReadInt32());
			UnitType unitType = App.GetUnitTypeById(reader.ReadInt32());
			// Hex
			int deployed = reader.ReadInt32();
			Hex hex = null;
			if (deployed == 0) {
				int x = reader.ReadInt32();
				int y = reader.ReadInt32();
				hex = Map.GetHex(x, y);
			}
			// Core
			int core = reader.ReadInt32();
			// Create
			Unit unit = game.CreateUnit(faction, unitType, null, deployed, 0, core, game.actualGameState, false);
			if (unitId != -1) {
				unit.id = unitId;
			}
			// Predeployed
			unit.predeployed = reader.ReadBoolean();
			// Team
			int teamId = reader.ReadInt32();
			// A team id of -1 marks a unit with no AI team.
			if (teamId != -1) {
				AI.GetAiTeamById(teamId).AddUnit(unit);
			}
			// Stats
			int facing = reader.ReadInt32();
			// Original unit type id
			unit.state.originalType = App.GetUnitTypeById(reader.ReadInt32());
			// Unit info, from editor
			unit.state.strength = reader.ReadInt32();
			unit.state.mp = reader.ReadInt32();
			unit.state.ap = reader.ReadInt32();
			// Scenario info
			if (game.scenario != null && game.scenario.state.turn == 0) {
				unit.state.mp = unit.state.unitType.stats.mp;
				unit.state.ap = unit.state.unitType.stats.ap;
			}
			unit.history.customName = reader.ReadString();
			// Commander
			int commanderId = reader.ReadInt32();
			if (commanderId != -1) {
				// The link is set both ways, from unit to commander and from commander back to
				// unit.
				Commander commander = App.game.scenario.GetCommanderById(commanderId, game.actualGameState);
				unit.state.commander = commander;
				commander.state.unit = unit;
			}
			// Deploy if specialisation
			if (unit.state.unitType.specialisation == null || GameSpecialisations.HasFactionSpecialisationType(unit.faction, unit.state.unitType.specialisation.name)) {
				if (unit.IsDeployed()) {
					unit.Deploy(hex, (byte)facing, App.game.actualGameState);
				}
			}
			else {
				unit.state.status = 4;
				unit.Remove(App.game.actualGameState);
			}
		}
		// Fix for version <0.9.8 that didn't have current unit id
		if (Files.CompareVersions(game.version, "0.9.8") == "older") {
			// Example: loaded ids 0, 3 and 7 set the next id counter to 8.
			int highestId = 0;
			// Find highest unit id
			foreach (Unit unit in game.scenario.state.units) {
				if (unit.id > highestId) {
					highestId = unit.id;
				}
			}
			game.scenario.SetState(App.game.actualGameState).currentUnitId = highestId + 1;
		}

		// Instantiate gameObject
		foreach (Unit unit in App.game.scenario.State(App.game.actualGameState).units) {
			// Each unit that is not predeployed gets a fresh id from the counter, replacing the
			// loaded one. It also gets a new scene object at the origin, parented under the Units
			// node.
			if (!unit.predeployed) {
				App.game.AssignOpenUnitId(unit, App.game.actualGameState);
				GameObject unitObject = (GameObject)MonoBehaviour.Instantiate(App.map.unitObject, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
				unitObject.transform.parent = GameObject.Find("/Scenario/Map/Units").transform;
			}
		}
	}

	/// <summary>
	/// Each commander record is a revealed flag and two 32-bit counts, read in that order so the
	/// reader ends at the end of the section. The loop index serves as the commander id for the
	/// lookup.
	/// </summary>
	private static void ReadCommanders(Game game, BinaryReader reader) {
		int numCommanders = reader.ReadInt32();
		for (int i = 0; i < numCommanders; i++) {
			// Get commander
			Commander commander = App.game.scenario.GetCommanderById(i, game.actualGameState);
			bool revealed = reader.ReadBoolean();
			int numGains = reader.ReadInt32();
			int numLosses = reader.ReadInt32();
		}
	}

}
