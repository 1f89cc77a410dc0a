using UnityEngine;

public class Hexes
{
	public static void Init(int width, int height)
	{
		App.game.scenario.hexes = new FragmentedArray<Hex>(width * height, null);
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				Hex hex = new Hex();
				hex.id = x * height + y;
				hex.x = x;
				hex.y = y;
				float[] coordinates = Map.GetMapCoords(x, y);
				hex.coordinates = new Vector3(coordinates[0], 0, coordinates[1]);
				hex.position = new Vector3(coordinates[0], 0.001f, coordinates[1]);
				App.game.scenario.hexes[hex.id] = hex;
			}
		}
		for (int i = 0; i < App.game.scenario.hexes.Length; i++)
		{
			App.game.scenario.hexes[i].Init();
		}
	}
}
