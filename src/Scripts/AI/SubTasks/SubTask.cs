/*
 * Stores the outcome of a task check so it can be replayed later. GetResult adds the stored
 * heuristic change to the caller's running total, appends any stored replacement actions, and
 * returns the stored validity.
 */
using System.Collections.Generic;
using ActionsNamespace;

namespace AITasks
{
	public class CachedTaskResult
	{
		private readonly List<Action> cachedReplacement;
		private readonly double heuristicChange;

		public bool isValid;
		public List<Unit> targets;

		public CachedTaskResult(bool result, double heuristicChange, List<Action> replacement)
		{
			isValid = result;
			this.heuristicChange = heuristicChange;
			cachedReplacement = replacement;
		}

		public CachedTaskResult(bool result, double heuristicChange, List<Action> replacement, List<Unit> targets) : this(result, heuristicChange, replacement)
		{
			this.targets = targets;
		}

		public bool GetResult(ref double heuristic, ref List<Action> replacement)
		{
			heuristic += heuristicChange;
			if (cachedReplacement != null)
			{
				if (replacement == null)
				{
					// Copying keeps later AddRange calls on the caller's list from changing the
					// cached list.
					replacement = new List<Action>(cachedReplacement);
				}
				else
				{
					replacement.AddRange(cachedReplacement);
				}
			}
			return isValid;
		}
	}
}
