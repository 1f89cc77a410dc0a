/// <summary>
/// Set-only view of a commander: unit, time and status can be assigned but not read through this
/// interface.
/// </summary>
public interface IWritableCommanderState
{
	Unit unit
	{
		set;
	}

	int time
	{
		set;
	}

	byte status
	{
		set;
	}
}
