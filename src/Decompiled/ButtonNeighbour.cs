/// <summary>
/// Names the four directions in which a button can have a neighbour.
/// </summary>
public enum ButtonNeighbour
{
	left,
	right,
	up,
	down
}
