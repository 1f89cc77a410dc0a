// Stand-in for C5's Speed enum (asymptotic cost of an operation).
namespace C5
{
	public enum Speed : short
	{
		PotentiallyInfinite = 1,
		Linear = 2,
		Log = 4,
		Constant = 8
	}
}
