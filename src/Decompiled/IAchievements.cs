/// <summary>
/// Achievement backend: IsActive returns a bool, and Unlock takes an AchievementsSystem.types
/// value.
/// </summary>
public interface IAchievements
{
	bool IsActive();

	void Unlock(AchievementsSystem.types type);
}
