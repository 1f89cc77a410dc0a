/*
 * Direction of enumeration; Forwards is 0 and the default.
 */
namespace C5 {

	public enum EnumerationDirection
	{
		Forwards,
		Backwards
	}
}
