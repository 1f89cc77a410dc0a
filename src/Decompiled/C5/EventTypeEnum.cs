/*
 * Bit flags for collection events, meant to be combined with bitwise OR.
 */
using System;

namespace C5 {

	[Flags]
	public enum EventTypeEnum
	{
		None = 0,
		Changed = 1,
		Cleared = 2,
		Added = 4,
		Removed = 8,
		/// <summary>
		/// Basic is 0xF, which is Changed, Cleared, Added and Removed together (1|2|4|8).
		/// </summary>
		Basic = 0xF,
		Inserted = 0x10,
		RemovedAt = 0x20,
		/// <summary>
		/// All is 0x3F, which is Basic plus Inserted (0x10) and RemovedAt (0x20).
		/// </summary>
		All = 0x3F
	}
}
