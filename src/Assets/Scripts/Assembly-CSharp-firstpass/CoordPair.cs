public struct CoordPair
{
	public int x;
	public int y;

	public CoordPair(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
