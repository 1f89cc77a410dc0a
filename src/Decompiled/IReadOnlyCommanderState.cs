/// <summary>
/// Getter-only view of a commander: its unit, a time value and a byte status.
/// </summary>
public interface IReadOnlyCommanderState
{
	Unit unit
	{
		get;
	}

	int time
	{
		get;
	}

	byte status
	{
		get;
	}
}
