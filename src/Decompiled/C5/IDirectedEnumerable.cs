/*
 * Enumerable that reports its direction and can give a reversed view.
 */
using System.Collections;
using System.Collections.Generic;

namespace C5 {

	public interface IDirectedEnumerable<T> : IEnumerable<T>, IEnumerable
	{
		IDirectedEnumerable<T> Backwards();

		EnumerationDirection Direction { get; }
	}
}
