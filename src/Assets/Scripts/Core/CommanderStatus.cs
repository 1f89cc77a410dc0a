public enum CommanderStatus : byte
{
	ready,
	wounded,
	imprisoned,
	killed
}
