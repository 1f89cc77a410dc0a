/// <summary>
/// Read-only globals view whose only member is Clone, which returns object.
/// </summary>
public interface IReadOnlyGameGlobalsState
{
	object Clone();
}
