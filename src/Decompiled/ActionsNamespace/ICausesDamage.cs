namespace ActionsNamespace
{
	public interface ICausesDamage
	{
	}
}
