public enum ResourceType
{
	condition
}
