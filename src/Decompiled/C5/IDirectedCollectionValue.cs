/*
 * Directed collection value that can give a reversed view of itself and search for the last match.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace C5 {

	public interface IDirectedCollectionValue<T> : ICollectionValue<T>, IDirectedEnumerable<T>, IEnumerable<T>, IEnumerable
	{
		/// <summary>
		/// The new modifier hides IDirectedEnumerable's Backwards, so the reversed view keeps this
		/// richer interface type.
		/// </summary>
		new IDirectedCollectionValue<T> Backwards();

		/// <summary>
		/// Returns whether a match was found and passes the match out through item.
		/// </summary>
		bool FindLast(Func<T, bool> predicate, out T item);
	}
}
