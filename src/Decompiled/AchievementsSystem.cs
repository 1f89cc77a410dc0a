// Stand-in for the Steam achievements: no platform is there (platform stays null), so nothing is recorded.
public static class AchievementsSystem
{
	public enum types { mapEditorLaunch, advanceFlagCapture, eliteUnit, campaignCompleted, purpleHeart, killCount, coreCount }

	public static IAchievements platform = null;

	static void Unlock(types type)
	{
		if (platform != null && platform.IsActive())
		{
			platform.Unlock(type);
		}
	}

	public static void CheckMapEditorLaunch(Game game)
	{
		Unlock(types.mapEditorLaunch);
	}

	public static void CheckAdvanceFlagCapture(Unit unit, Hex hex)
	{
		Unlock(types.advanceFlagCapture);
	}

	public static void CheckEliteUnit(Unit unit)
	{
		Unlock(types.eliteUnit);
	}

	public static void CheckCampaignCompleted(Campaign campaign)
	{
		Unlock(types.campaignCompleted);
	}

	public static void CheckPurpleHearth(Unit unit)
	{
		Unlock(types.purpleHeart);
	}

	public static void CheckKillCount(Unit unit)
	{
		Unlock(types.killCount);
	}

	public static void CheckCoreCount(Alliance alliance)
	{
		Unlock(types.coreCount);
	}
}
