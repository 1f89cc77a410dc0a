/*
 * Contract for an action that resolves the one unit it acts on from a GameState.
 */
namespace ActionsNamespace
{
	public interface ISingleUnitAction
	{
		Unit GetUnit(GameState gameState);
	}
}
