/*
 * Indexed sequenced collection: range views, first and last index searches by item or predicate,
 * and removal by position or interval.
 */
using System;
using System.Collections.Generic;

namespace C5 {

	public interface IIndexed<T> : ISequenced<T>, ICollection<T>, IDirectedCollectionValue<T>, IExtensible<T>, System.Collections.Generic.ICollection<T>, ICollectionValue<T>, IEnumerable<T>, System.Collections.IEnumerable, IDirectedEnumerable<T>
	{
		int Count { get; }

		/// <summary>
		/// Reports the cost class of indexing through the Speed type.
		/// </summary>
		Speed IndexingSpeed { get; }

		/// <summary>
		/// Returns a directed view of count items starting at position start.
		/// </summary>
		IDirectedCollectionValue<T> this[int start, int count] { get; }

		int IndexOf(T item);

		int LastIndexOf(T item);

		int FindIndex(Func<T, bool> predicate);

		int FindLastIndex(Func<T, bool> predicate);

		/// <summary>
		/// Removes the item at index and returns that item.
		/// </summary>
		T RemoveAt(int index);

		void RemoveInterval(int start, int count);
	}
}
