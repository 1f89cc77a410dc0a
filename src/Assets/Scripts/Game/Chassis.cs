using System;

public class Chassis
{
    public int id;
    public string name;

    public sbyte[,] moveCost; // has to be initialized with Init()
    public float[,] roadFactor; // road, rail; percentage of finite movement bonus on dirt road and trail
    public float[] climbCost; // escarpment or height delta (!!)
    public bool rail; // track locked
    public bool statisch;
    public bool humanoid; //for hospital

    public Chassis()
    {
    }

    public void Init()
    {
        // init
        moveCost = new sbyte[App.climates.Count, App.terrainTypes.Count];
        roadFactor = new float[App.climates.Count, 2];
        climbCost = new float[App.climates.Count];

        foreach (Climate climate in App.climates)
        {
            foreach (TerrainType terrainType in App.terrainTypes)
            {
                moveCost[climate.id, terrainType.id] = -1;
            }
            climbCost[climate.id] = -1;
            // apply the climate settings for roads by default
            for (int i = 0; i < 2; i++)
                roadFactor[climate.id, i] = climate.roadFactor[i];
        }
    }

	public int GetHexMoveCost(TerrainType terrainType, Climate climate)
	{
        return moveCost[climate.id, terrainType.id];
	}

	public int GetHexMoveCostCurrent(TerrainType terrainType, GameState gameState)
	{
		// for the post editor stats display
		return moveCost[App.game.scenario.State(gameState).climate.id, terrainType.id];
	}

	// danger, these two return a negative for escarpment hexside!
	public int GetHexClimbCost(Climate climate)
	{
		// return the climb cost or int.MaxValue for impassable off road
		return (int)climbCost[climate.id];
	}

	public int GetHexClimbCostCurrent(Hex fromHex, Hex toHex, GameState gameState)
	{
		// is always symmetric, so only the fromHex needs to be tested

		// for single unit manualGoal or lastPart of each full order step
		int direction = fromHex.GetHexDirection(toHex);

		// now the low level method questioning if a hexside is escarpment, for movement either this for return movement of both hex
		if (fromHex.escarpments != null && fromHex.escarpments[direction])
		{
			return (int)climbCost[App.game.scenario.State(gameState).climate.id];
		}
		
		if (toHex.escarpments != null && toHex.escarpments[(direction + 3) % 6])
		{
			return (int)climbCost[App.game.scenario.State(gameState).climate.id];
		}
		
		return 0;

	}
}
