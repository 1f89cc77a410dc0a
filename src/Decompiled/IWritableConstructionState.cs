/// <summary>
/// Set-only access to a construction's strength.
/// </summary>
public interface IWritableConstructionState
{
	int strength
	{
		set;
	}
}
