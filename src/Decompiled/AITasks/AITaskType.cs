/*
 * Lists the kinds of task an AI can be given. Custom is the first member, so it is 0 and the
 * default value.
 */
namespace AITasks
{
	public enum AITaskType
	{
		Custom,
		Idle,
		CaptureHex,
		DefendHex,
		AttackNearest,
		CaptureHexNaval,
		DefendHexNaval,
		AttackNearestNaval,
		StaticDefense,
		AirPatrol,
		AirDefendHex,
		AirAttackNearest,
		NavalAssault,
		MoveToHex,
		AirReturnToBase,
		ExitMapTask,
		DefendStartingPositions
	}
}
