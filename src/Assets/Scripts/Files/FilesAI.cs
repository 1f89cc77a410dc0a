using System.Collections.Generic;
using System.IO;
using AITasks;

public class FilesAI
{
	public static void Read(Game game, Stream stream, long position)
	{
		if (game.scenario == null)
		{
			return;
		}

		BinaryReader reader = new BinaryReader(stream);
		stream.Position = position;

		int teamCount = reader.ReadInt32();
		for (int i = 0; i < teamCount; i++)
		{
			int id = reader.ReadInt32();
			AITeam team = AI.GetAiTeamById(id);
			if (team == null)
			{
				team = new AITeam(id);
				AI.teams.Add(team);
			}
			team.name = reader.ReadString();
			int allianceId = reader.ReadInt32();
			team.alliance = allianceId == -1 ? null : game.scenario.GetAllianceById(allianceId);
			team.category = (App.categories)reader.ReadInt32();
			team.SetTask(ReadTask(game, reader, team), App.game.actualGameState);
		}
	}

	public static MemoryStream CreateStream()
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);

		writer.Write(AI.teams.Count);
		for (int i = 0; i < AI.teams.Count; i++)
		{
			AITeam team = AI.teams[i];
			writer.Write(team.id);
			writer.Write(team.name ?? GeneralUI.emptyString);
			writer.Write(team.alliance == null ? -1 : team.alliance.id);
			writer.Write((int)team.category);
			WriteTask(writer, team.state.task);
		}

		return stream;
	}

	static void WriteTask(BinaryWriter writer, AITask task)
	{
		if (task == null)
		{
			writer.Write(-1);
			return;
		}
		writer.Write((int)task.type);
		switch (task.type)
		{
		case AITaskType.CaptureHex:
			CaptureHexTask captureHexTask = (CaptureHexTask)task;
			WriteHex(writer, captureHexTask.GetTarget());
			writer.Write(captureHexTask.GetContinuousAdvance());
			WriteHex(writer, captureHexTask.GetDisembarkTarget());
			writer.Write(captureHexTask.GetAggressionModifier());
			break;
		case AITaskType.MoveToHex:
			MoveToHexTask moveToHexTask = (MoveToHexTask)task;
			WriteHex(writer, moveToHexTask.GetTarget());
			WriteHex(writer, moveToHexTask.GetDisembarkTarget());
			writer.Write(moveToHexTask.GetAggressionModifier());
			break;
		case AITaskType.DefendHex:
			DefendHexTask defendHexTask = (DefendHexTask)task;
			WriteHex(writer, defendHexTask.GetTarget());
			WriteUnit(writer, defendHexTask.GetTargetUnit());
			writer.Write(defendHexTask.GetDefensiveRange());
			WriteHexes(writer, defendHexTask.GetEditorDefensivePositions());
			WritePositions(writer, defendHexTask.GetDefensivePositions());
			break;
		case AITaskType.DefendHexNaval:
			DefendHexNavalTask defendHexNavalTask = (DefendHexNavalTask)task;
			WriteHex(writer, defendHexNavalTask.GetTarget());
			WriteUnit(writer, defendHexNavalTask.GetTargetUnit());
			writer.Write(defendHexNavalTask.GetDefensiveRange());
			WriteHexes(writer, defendHexNavalTask.GetEditorDefensivePositions());
			WritePositions(writer, defendHexNavalTask.GetDefensivePositions());
			break;
		case AITaskType.AttackNearest:
			AttackNearestTask attackNearestTask = (AttackNearestTask)task;
			writer.Write(attackNearestTask.GetFollowRange());
			writer.Write(attackNearestTask.GetAggressionModifier());
			break;
		case AITaskType.CaptureHexNaval:
			CaptureHexNavalTask captureHexNavalTask = (CaptureHexNavalTask)task;
			WriteHex(writer, captureHexNavalTask.GetTarget());
			writer.Write(captureHexNavalTask.GetAggressionModifier());
			break;
		case AITaskType.AttackNearestNaval:
			AttackNearestNavalTask attackNearestNavalTask = (AttackNearestNavalTask)task;
			writer.Write(attackNearestNavalTask.GetFollowRange());
			WriteInts(writer, attackNearestNavalTask.GetTargetUnitClasses());
			writer.Write(attackNearestNavalTask.GetAggressionModifier());
			break;
		case AITaskType.AirPatrol:
			AirPatrolTask airPatrolTask = (AirPatrolTask)task;
			WriteHexes(writer, airPatrolTask.GetPatrolPoints());
			writer.Write(airPatrolTask.GetCurrentPatrolPointIndex());
			WriteInts(writer, airPatrolTask.GetTargetUnitClasses());
			WriteUnit(writer, airPatrolTask.GetPreferredRefuelCarrier());
			WriteHex(writer, airPatrolTask.GetPreferredRefuelHex());
			writer.Write(airPatrolTask.GetPassive());
			writer.Write(airPatrolTask.GetAggressionModifier());
			break;
		case AITaskType.AirDefendHex:
			AirDefendHexTask airDefendHexTask = (AirDefendHexTask)task;
			WriteHex(writer, airDefendHexTask.GetTarget());
			writer.Write(airDefendHexTask.GetDefensiveRange());
			WriteUnit(writer, airDefendHexTask.GetPreferredRefuelCarrier());
			WriteHex(writer, airDefendHexTask.GetPreferredRefuelHex());
			WriteUnit(writer, airDefendHexTask.GetTargetUnit());
			break;
		case AITaskType.AirAttackNearest:
			AirAttackNearestTask airAttackNearestTask = (AirAttackNearestTask)task;
			WriteUnit(writer, airAttackNearestTask.GetPreferredRefuelCarrier());
			WriteHex(writer, airAttackNearestTask.GetPreferredRefuelHex());
			writer.Write(airAttackNearestTask.GetFollowRange());
			WriteInts(writer, airAttackNearestTask.GetTargetUnitClasses());
			writer.Write(airAttackNearestTask.GetAggressionModifier());
			break;
		case AITaskType.NavalAssault:
			NavalAssault navalAssault = (NavalAssault)task;
			WriteHex(writer, navalAssault.GetTarget());
			WriteHex(writer, navalAssault.GetPort());
			WriteInts(writer, navalAssault.GetEmbarked());
			break;
		case AITaskType.AirReturnToBase:
			AirReturnToBaseTask airReturnToBaseTask = (AirReturnToBaseTask)task;
			WriteUnit(writer, airReturnToBaseTask.GetPreferredRefuelCarrier());
			WriteHex(writer, airReturnToBaseTask.GetPreferredRefuelHex());
			break;
		case AITaskType.DefendStartingPositions:
			DefendStartingPositions defendStartingPositions = (DefendStartingPositions)task;
			writer.Write(defendStartingPositions.GetDefensiveRange());
			WritePositions(writer, defendStartingPositions.GetDefensivePositions());
			break;
		}
	}

	static AITask ReadTask(Game game, BinaryReader reader, AITeam team)
	{
		int type = reader.ReadInt32();
		switch ((AITaskType)type)
		{
		case AITaskType.Idle:
			return new IdleTask(team);
		case AITaskType.StaticDefense:
			return new StaticDefenceTask(team);
		case AITaskType.ExitMapTask:
			return new ExitMapTask(team);
		case AITaskType.CaptureHex:
		{
			Hex target = ReadHex(reader);
			bool continuousAdvance = reader.ReadBoolean();
			Hex disembarkTarget = ReadHex(reader);
			return new CaptureHexTask(team, target, continuousAdvance, disembarkTarget, reader.ReadDouble());
		}
		case AITaskType.MoveToHex:
		{
			Hex target = ReadHex(reader);
			Hex disembarkTarget = ReadHex(reader);
			return new MoveToHexTask(team, target, disembarkTarget, reader.ReadDouble());
		}
		case AITaskType.DefendHex:
		{
			Hex target = ReadHex(reader);
			Unit targetUnit = ReadUnit(game, reader);
			int range = reader.ReadInt32();
			List<Hex> editorPositions = ReadHexes(reader);
			Dictionary<int, Hex> positions = ReadPositions(reader);
			return new DefendHexTask(team, target, positions, range, editorPositions, targetUnit);
		}
		case AITaskType.DefendHexNaval:
		{
			Hex target = ReadHex(reader);
			Unit targetUnit = ReadUnit(game, reader);
			int range = reader.ReadInt32();
			List<Hex> editorPositions = ReadHexes(reader);
			Dictionary<int, Hex> positions = ReadPositions(reader);
			return new DefendHexNavalTask(team, target, positions, range, editorPositions, targetUnit);
		}
		case AITaskType.AttackNearest:
		{
			int followRange = reader.ReadInt32();
			AttackNearestTask task = new AttackNearestTask(team, true, reader.ReadDouble());
			task.SetFollowRange(followRange);
			return task;
		}
		case AITaskType.CaptureHexNaval:
		{
			Hex target = ReadHex(reader);
			return new CaptureHexNavalTask(team, target, reader.ReadDouble());
		}
		case AITaskType.AttackNearestNaval:
		{
			int followRange = reader.ReadInt32();
			List<int> classes = ReadInts(reader);
			AttackNearestNavalTask task = new AttackNearestNavalTask(team, true, classes, reader.ReadDouble());
			task.SetFollowRange(followRange);
			return task;
		}
		case AITaskType.AirPatrol:
		{
			List<Hex> patrolPoints = ReadHexes(reader);
			int currentPatrolPointIndex = reader.ReadInt32();
			List<int> classes = ReadInts(reader);
			Unit carrier = ReadUnit(game, reader);
			Hex refuelHex = ReadHex(reader);
			bool passive = reader.ReadBoolean();
			return new AirPatrolTask(team, patrolPoints, currentPatrolPointIndex, classes, carrier, refuelHex, passive, reader.ReadDouble());
		}
		case AITaskType.AirDefendHex:
		{
			Hex target = ReadHex(reader);
			int range = reader.ReadInt32();
			Unit carrier = ReadUnit(game, reader);
			Hex refuelHex = ReadHex(reader);
			Unit targetUnit = ReadUnit(game, reader);
			return new AirDefendHexTask(team, target, range, carrier, refuelHex, targetUnit);
		}
		case AITaskType.AirAttackNearest:
		{
			Unit carrier = ReadUnit(game, reader);
			Hex refuelHex = ReadHex(reader);
			int followRange = reader.ReadInt32();
			List<int> classes = ReadInts(reader);
			AirAttackNearestTask task = new AirAttackNearestTask(team, true, carrier, refuelHex, classes, reader.ReadDouble());
			task.SetFollowRange(followRange);
			return task;
		}
		case AITaskType.NavalAssault:
		{
			Hex target = ReadHex(reader);
			Hex port = ReadHex(reader);
			NavalAssault task = new NavalAssault(team, target, port);
			task.SetEmbarked(ReadInts(reader));
			return task;
		}
		case AITaskType.AirReturnToBase:
		{
			Unit carrier = ReadUnit(game, reader);
			return new AirReturnToBaseTask(team, carrier, ReadHex(reader));
		}
		case AITaskType.DefendStartingPositions:
		{
			int range = reader.ReadInt32();
			return new DefendStartingPositions(team, ReadPositions(reader), range);
		}
		default:
			return new IdleTask(team);
		}
	}

	static void WriteHex(BinaryWriter writer, Hex hex)
	{
		writer.Write(hex == null ? -1 : hex.id);
	}

	static Hex ReadHex(BinaryReader reader)
	{
		int id = reader.ReadInt32();
		return id == -1 ? null : Map.GetHexById(id);
	}

	static void WriteUnit(BinaryWriter writer, Unit unit)
	{
		writer.Write(unit == null ? -1 : unit.id);
	}

	static Unit ReadUnit(Game game, BinaryReader reader)
	{
		int id = reader.ReadInt32();
		return id == -1 ? null : game.scenario.GetUnitById(id, App.game.actualGameState);
	}

	static void WriteHexes(BinaryWriter writer, List<Hex> hexes)
	{
		if (hexes == null)
		{
			writer.Write(0);
			return;
		}
		writer.Write(hexes.Count);
		for (int i = 0; i < hexes.Count; i++)
		{
			WriteHex(writer, hexes[i]);
		}
	}

	static List<Hex> ReadHexes(BinaryReader reader)
	{
		int count = reader.ReadInt32();
		List<Hex> hexes = new List<Hex>(count);
		for (int i = 0; i < count; i++)
		{
			hexes.Add(ReadHex(reader));
		}
		return hexes;
	}

	static void WriteInts(BinaryWriter writer, List<int> ints)
	{
		writer.Write(ints.Count);
		for (int i = 0; i < ints.Count; i++)
		{
			writer.Write(ints[i]);
		}
	}

	static List<int> ReadInts(BinaryReader reader)
	{
		int count = reader.ReadInt32();
		List<int> ints = new List<int>(count);
		for (int i = 0; i < count; i++)
		{
			ints.Add(reader.ReadInt32());
		}
		return ints;
	}

	static void WritePositions(BinaryWriter writer, Dictionary<int, Hex> positions)
	{
		if (positions == null)
		{
			writer.Write(0);
			return;
		}
		writer.Write(positions.Count);
		foreach (KeyValuePair<int, Hex> position in positions)
		{
			writer.Write(position.Key);
			WriteHex(writer, position.Value);
		}
	}

	static Dictionary<int, Hex> ReadPositions(BinaryReader reader)
	{
		int count = reader.ReadInt32();
		Dictionary<int, Hex> positions = new Dictionary<int, Hex>(count);
		for (int i = 0; i < count; i++)
		{
			int key = reader.ReadInt32();
			positions[key] = ReadHex(reader);
		}
		return positions;
	}
}
