public static class TriggerConditionType
{
	public const int CampaignVariable = 4;
	public const int VPCount = 6;
	public const int UnitsNearHex = 7;
	public const int UnitVisibility = 9;
	public const int UnitSupply = 16;
	public const int BridgeStatus = 18;
	public const int UnitStrength = 19;
}
