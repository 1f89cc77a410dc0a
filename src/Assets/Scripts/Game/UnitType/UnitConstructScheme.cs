public class UnitConstructScheme
{
	public UnitType constructType;
	public int resources;
	public int strength;
	public int turns;
	public SpecialisationType specialisation;
}
