/*
 * Contract for an attack action that resolves its hex, attacking unit and target unit from a
 * GameState.
 */
namespace ActionsNamespace
{
	public interface IAttackAction
	{
		Hex GetHex(GameState gameState);

		Unit GetTargetUnit(GameState gameState);

		Unit GetUnit(GameState gameState);

		/// <summary>
		/// Perform returns a bool and takes a flag and an alliance for the visibility check.
		/// </summary>
		bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance);
	}
}
