/// <summary>
/// Per-weather modifier arrays indexed by unit category id, sized to App.unitCategories.Count at
/// construction, so categories must be loaded first.
/// </summary>
public class WeatherType
{
	public string name;
	public int id;

	public string effect;

	public float[] LOS;

	public float[] random;

	public float[] attack;

	public float[] defense;

	public float[] speed;

	public float[] radar;

	public WeatherType()
	{
		// LOS factors default to 1 (no change); the other arrays stay at 0.
		LOS = new float[App.unitCategories.Count];
		for (int i = 0; i < LOS.Length; i++)
		{
			LOS[i] = 1f;
		}
		random = new float[App.unitCategories.Count];
		attack = new float[App.unitCategories.Count];
		defense = new float[App.unitCategories.Count];
		speed = new float[App.unitCategories.Count];
		radar = new float[App.unitCategories.Count];
	}
}
