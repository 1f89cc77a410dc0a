namespace ActionsNamespace
{
	public interface IActionAffectsLastAction
	{
	}
}
