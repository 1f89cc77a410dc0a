/*
 * Keeps the game's random generator as state, so cloning a state copies the exact point in the
 * random sequence and the copy draws the same numbers as its source.
 */
using System;
using System.Reflection;

public class GameGlobalsState : ObjectState, IReadOnlyGameGlobalsState, IWritableGameGlobalsState
{
	protected Random gameRandom;
	/// <summary>
	/// Static, so the last seed set is shared by every instance.
	/// </summary>
	protected static int currentSeed;

	public GameGlobalsState() {
		gameRandom = new Random();
	}

	public GameGlobalsState(GameGlobalsState state) {
		gameRandom = state.CloneRandom();
	}

	public void SetRandomSeed(int seed) {
		GameGlobalsState.currentSeed = seed;
		gameRandom = new Random(seed);
	}

	public int GetNextRandomInteger(int minValue, int maxValue) {
		return gameRandom.Next(minValue, maxValue);
	}

	public double GetNextRandomDouble() {
		return gameRandom.NextDouble();
	}

	/// <summary>
	/// Makes a new Random, then overwrites its two internal indices and seed array by reflection
	/// with the source's values, trying each field name with and without an underscore.
	/// </summary>
	protected Random CloneRandom() {
		Random clone = new Random();
		Type type = typeof(Random);

		FieldInfo fieldInfo = type.GetField("inext", BindingFlags.NonPublic | BindingFlags.Instance) ?? type.GetField("_inext", BindingFlags.NonPublic | BindingFlags.Instance);
		fieldInfo.SetValue(clone, fieldInfo.GetValue(gameRandom));
		fieldInfo = type.GetField("inextp", BindingFlags.NonPublic | BindingFlags.Instance) ?? type.GetField("_inextp", BindingFlags.NonPublic | BindingFlags.Instance);
		fieldInfo.SetValue(clone, fieldInfo.GetValue(gameRandom));
		fieldInfo = type.GetField("SeedArray", BindingFlags.NonPublic | BindingFlags.Instance) ?? type.GetField("_seedArray", BindingFlags.NonPublic | BindingFlags.Instance);
		int[] seedArray = (int[]) fieldInfo.GetValue(gameRandom);
		// The seed array is cloned so the two generators advance independently.
		fieldInfo.SetValue(clone, seedArray.Clone());

		return clone;
	}

	public override object Clone() {
		return new GameGlobalsState(this);
	}
}
