// Stand-in for the C5 collections library's base interfaces that the game's own C5 files (src/Decompiled/C5) build on.
using System.Collections.Generic;

namespace C5
{
	public interface ICollectionValue<T> : IEnumerable<T>
	{
	}

	public interface IExtensible<T> : ICollectionValue<T>
	{
	}

	public interface ICollection<T> : IExtensible<T>, System.Collections.Generic.ICollection<T>
	{
	}

	public interface ISequenced<T> : ICollection<T>
	{
	}
}
