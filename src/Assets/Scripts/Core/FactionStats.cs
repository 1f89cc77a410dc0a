using System.Collections.Generic;
using System.IO;

public class FactionStats {
	public Faction faction;
	// each kill: unit id, unit type id, faction id of the destroyed unit
	public List<int[]> kills = new List<int[]>();
	public List<int[]> transportKills = new List<int[]>();

	public FactionStats(Faction faction) {
		this.faction = faction;
	}

	public void AddKill(Unit attacker, Unit defender) {
		kills.Add(new int[] { defender.id, defender.state.originalType.id, defender.faction.id });
		if (defender.state.transportOrganic != null) {
			transportKills.Add(new int[] { defender.id, defender.state.transportOrganic.id, defender.faction.id });
		}
	}

	public void Save(BinaryWriter writer) {
		Write(writer, kills);
		Write(writer, transportKills);
	}

	public void Load(BinaryReader reader, string version) {
		kills = Read(reader);
		transportKills = Read(reader);
	}

	private static void Write(BinaryWriter writer, List<int[]> list) {
		writer.Write(list.Count);
		foreach (int[] kill in list) {
			for (int i = 0; i < 3; i++) writer.Write(kill[i]);
		}
	}

	private static List<int[]> Read(BinaryReader reader) {
		List<int[]> list = new List<int[]>();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++) {
			list.Add(new int[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() });
		}
		return list;
	}
}
