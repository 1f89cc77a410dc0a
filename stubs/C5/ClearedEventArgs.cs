// Stand-in for C5's ClearedEventArgs: payload of a collection-cleared event.
using System;

namespace C5
{
	public class ClearedEventArgs : EventArgs
	{
		public readonly bool Full;
		public readonly int Count;

		public ClearedEventArgs(bool full, int count)
		{
			Full = full;
			Count = count;
		}
	}
}
