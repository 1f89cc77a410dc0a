/// <summary>
/// Getter-only view of a construction's strength.
/// </summary>
public interface IReadOnlyConstructionState
{
	int strength
	{
		get;
	}
}
