public static class Status
{
	public const int Deployed = 0;
	public const int Reserve = 1;
	public const int Purchased = 2;
	public const int Exited = 3;
	public const int Dead = 4;
	public const int History = 5;
	public const int Imported = 6;
}
