/// <summary>
/// Task that can give its target hex.
/// </summary>
public interface IMoveToTask
{
	Hex GetTarget();
}
