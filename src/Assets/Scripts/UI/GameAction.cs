public class GameAction
{
	public enum chargeTypes { normal, torpedo, explosives, specOps, bombard }
}
