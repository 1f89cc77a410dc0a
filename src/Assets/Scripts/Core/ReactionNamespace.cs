namespace ReactionNamespace
{
	public enum type
	{
		current,
		advance,
		flyBy,
		asw
	}
}
