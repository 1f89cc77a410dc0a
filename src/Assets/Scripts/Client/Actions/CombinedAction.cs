/*
 * Base for AI-only actions that split into a list of ordinary actions, so ToIntList always throws.
 */
using System;
using System.Collections.Generic;

namespace ActionsNamespace
{
	public abstract class CombinedAction : Action
	{
		public abstract List<Action> SplitIntoActions(GameState gameState);

		public override List<int> ToIntList()
		{
			throw new Exception("MoveAndAttack is an AI only action.  ToIntList should never be called");
		}

		public CombinedAction(ActionIds id) : base(id)
		{
		}
	}
}
