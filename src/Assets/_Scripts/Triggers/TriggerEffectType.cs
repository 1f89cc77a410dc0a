public static class TriggerEffectType
{
	public const int EventPopup = 0;
	public const int SpawnUnit = 1;
	public const int FocusCamera = 2;
	public const int RevealArea = 3;
	public const int DeployUnit = 4;
	public const int TriggerState = 5;
	public const int AITeamSetup = 6;
	public const int CampaignVariable = 8;
	public const int ObjectiveStatus = 9;
	public const int Commander = 10;
	public const int CommandPoints = 12;
	public const int ScenarioVariable = 15;
	public const int HexOwnership = 19;
	public const int DestroyBridge = 20;
	public const int Income = 21;
	public const int UnitAITeam = 22;
	public const int FolderStatus = 23;
	public const int HexSupply = 24;
	public const int SpecialisationPoints = 26;
	public const int ObjectiveEnabling = 27;
	public const int AITeamSplit = 28;
	public const int DialogPopup = 29;
	public const int BranchSet = 31;
}
