/*
 * Two-value control type, human or ai; human is 0 and the default.
 */
namespace AllianceControl {

	public enum type
	{
		human,
		ai
	}
}
