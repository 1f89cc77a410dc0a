public class GroundSupplyEngine
{
	public enum supplyType { land, naval, air }
}
