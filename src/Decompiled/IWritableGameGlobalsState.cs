/// <summary>
/// Seedable random source: integers from a min and max argument, doubles, and SetRandomSeed to fix
/// the sequence.
/// </summary>
public interface IWritableGameGlobalsState
{
	int GetNextRandomInteger(int minValue, int maxValue);

	double GetNextRandomDouble();

	void SetRandomSeed(int seed);
}
