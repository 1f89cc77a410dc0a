/*
 * Tracks a unit's experience as an integer from 0 to maxExperience, stored per game state, and
 * turns it into a 0 to 1 factor or whole stars. Combat, carrier refuelling and mine clearing all
 * award points through AddExperience, which caps the total and, outside simulation, runs the
 * elite-unit achievement check.
 */
using UnityEngine;

public class GameExperience
{
    /// <summary>
    /// Ceiling for a unit's experience; stars are tenths of this value, so each star is worth 1000
    /// points.
    /// </summary>
    public const int maxExperience = 10000;

    private const float quickExperienceFactor = 10;
    private const float carrierRefuelFactor = 10;
    private const float damageFactor = 7;

    public const float attackBonusGround = 3f;
    public const float defenseBonusGround = 3f;
    public const float attackBonusNaval = 3f;
    public const float defenseBonusNaval = 3f;
    public const float attackBonusAir = 3f;
    public const float defenseBonusAir = 3f;
    public const float attackBonusArtillery = 2f;
    public const float defenseBonusArtillery = 2f;
    public const float efficiencyLossReduction = 0.5f;
    public const float retreatCoherenceFactor = 0.7f;

    private const int ratioMod = 50;

    public static float GetExperienceFactor(Unit unit, GameState gameState)
    {
        // Float division gives a value from 0 to 1, e.g. 2500 experience gives 0.25.
        return unit.State(gameState).experience / (float)maxExperience;
    }

    // same as in game's ui
    public static int GetExperienceStars(Unit unit, GameState gameState)
    {
        // Integer division truncates, so 3456 * 10 / 10000 gives 3 stars.
        return (unit.State(gameState).experience * 10 / maxExperience);
    }

    // same as in game's ui
    public static void SetExperienceStars(Unit unit, int stars, GameState gameState)
    {
        // Inverse of GetExperienceStars with no cap of its own, so 4 stars sets exactly 4000.
        unit.SetState(gameState).experience = (stars * maxExperience / 10);
    }

    public static void AddExperienceStars(Unit unit, int stars, GameState gameState)
    {
        // Capped here, so 9000 plus 2 stars ends at 10000, not 11000.
        unit.SetState(gameState).experience = Mathf.Min(maxExperience, unit.State(gameState).experience + stars * maxExperience / 10);
    }

    public static void GainCombatExperience(Unit unit, Unit target, int damage, int losses, GameState gameState)
    {
        // Hits on mines earn nothing here; sweepers are paid through MineClearingExperience
        // instead.
        if (target != null && target.State(gameState).unitType.mines) return;

        var experience = 0f;
        damage = Mathf.Max(damage, 0);

        experience = (float)damage * damageFactor;
        // Scales by (losses + 50) / (damage + 50): damage 10 and losses 2 give 70 * 52 / 60 ≈
        // 60.7, truncated to 60 below, or 606 with quick experience.
        experience = experience * (float)(losses + ratioMod) / (float)(damage + ratioMod);
        if (App.game.quickExperience)
        {
            experience *= quickExperienceFactor;
        }

        AddExperience(unit, (int)experience, gameState);
    }

    public static void AddExperience(Unit unit, int experience, GameState gameState)
    {
        unit.SetState(gameState).experience = unit.State(gameState).experience + experience;
        // Only the upper bound is enforced, and it is applied after the points are added.
        if (unit.State(gameState).experience >= maxExperience)
        {
            unit.SetState(gameState).experience = maxExperience;
        }
        if (!gameState.IsSimulated())
        {
            AchievementsSystem.CheckEliteUnit(unit);
        }
    }

    public static void CarrierRefuelExperience(Unit carrier, int fuel, GameState gameState)
    {
        AddExperience(carrier, (int)(fuel * carrierRefuelFactor), gameState);
    }

    public static void MineClearingExperience(Unit sweeper, int damageToMines, GameState gameState)
    {
        AddExperience(sweeper, (int)(damageToMines * 3f), gameState);
    }
}
