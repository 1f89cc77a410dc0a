/*
 * Picks capture points for an AI alliance to attack by comparing each hex's distance from the
 * alliance's own deployment centre with its distance to the nearest enemy centre. Each centre is
 * the rounded average position of that alliance's valid deploy points, computed once in the
 * constructor. SelectTargetObjectives filters through IsCloserToMeThanTheEnemy, which fills
 * distToEnemyCache, then sorts with HowMuchCloserToMeThanTheEnemy, which reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class OffensiveDeploymentController
{
    private readonly Alliance alliance;
    private readonly Hex centreDeploymentHex;
    private readonly List<Hex> enemyDeploymentCentres;

    private readonly GameState gameState;
    /// <summary>
    /// Hex id to distance from that hex to the nearest enemy deployment centre; filled by both
    /// distance methods and never cleared.
    /// </summary>
    private readonly Dictionary<int, int> distToEnemyCache = new Dictionary<int, int>();

    //-------------------------------------------------
    public OffensiveDeploymentController(Alliance alliance, List<Alliance> enemyAlliances, GameState gameState)
    {
        this.alliance = alliance;
        this.gameState = gameState;

        centreDeploymentHex = FindCentreDeploymentHex(alliance);

        enemyDeploymentCentres = new List<Hex>();

        for (int i = 0; i < enemyAlliances.Count; ++i)
        {
            // Enemy alliances with no valid deploy points give null and are left out, so the list
            // can be empty.
            var hex = FindCentreDeploymentHex(enemyAlliances[i]);
            if (hex != null)
                enemyDeploymentCentres.Add(hex);
        }
    }

    //-------------------------------------------------
    public int OffensiveTargetDistanceRange
    {
        get;
        set;
    }

    //-------------------------------------------------
    private bool IsCloserToMeThanTheEnemy(Hex hex, int margin = 0)
    {
        var dist = Map.GetHexDistance(hex, centreDeploymentHex);

        var closest = Int32.MaxValue;
        for (int i = 0; i < enemyDeploymentCentres.Count; ++i)
        {
            var d = Map.GetHexDistance(hex, enemyDeploymentCentres[i]);
            if (d < closest)
            {
                closest = d;
            }
            // Rejects as soon as any enemy centre is more than margin hexes closer than our own:
            // with dist 5 and margin 2, an enemy at 2 rejects the hex but one at 3 does not.
            if (d < dist - margin)
            {
                return false;
            }
        }
        // Only reached after every enemy centre was checked, so the cached value is the true
        // minimum; with no enemy centres it stays Int32.MaxValue.
        distToEnemyCache[hex.id] = closest;

        return true;
    }

    //-------------------------------------------------
    private int HowMuchCloserToMeThanTheEnemy(Hex hex)
    {
        var dist = Map.GetHexDistance(hex, centreDeploymentHex);
        int closest;

        // After the filter in SelectTargetObjectives this lookup hits, giving enemy distance minus
        // own distance, e.g. 7 - 4 = 3.
        if (distToEnemyCache.TryGetValue(hex.id, out closest))
            return closest - dist;

        closest = Int32.MaxValue;
        for (int i = 0; i < enemyDeploymentCentres.Count; ++i)
        {
            var d = Map.GetHexDistance(hex, enemyDeploymentCentres[i]);
            if (d < closest)
            {
                closest = d;
            }
        }

        distToEnemyCache[hex.id] = closest;
        return closest;
    }

    //-------------------------------------------------
    public List<Hex> SelectTargetObjectives()
    {
        // The null test on centreDeploymentHex comes before IsCloserToMeThanTheEnemy, so that call
        // only runs with an own centre; OrderBy is ascending, so hexes with the smallest lead over
        // the enemy come first.
        var objectives = App.game.scenario.capturePoints
            .Select(p => p.hex)
            .Where(p => !p.GetTerrainType().IsUnfrozenWater(gameState)
                   && p.State(gameState).faction.alliance.IsHostileToAlliance(alliance)
                   && centreDeploymentHex != null && IsCloserToMeThanTheEnemy(p, 2))
            .OrderBy(h => HowMuchCloserToMeThanTheEnemy(h)).ToList();

        return objectives;
    }

    //-------------------------------------------------
    private Hex FindCentreDeploymentHex(Alliance deploymentAlliance)
    {
        var deployPoints = new List<DeployPoint>(GameDeployment.GetValidDeployPoints(deploymentAlliance, true, gameState));

        if (deployPoints.Count == 0)
            return null;

        return FindAverageHex(deployPoints.Select(dp => dp.hex).ToList());
    }

    //-------------------------------------------------
    private Hex FindAverageHex(List<Hex> hexes)
    {
        double x = 0f;
        double y = 0f;

        for (var i = 0; i < hexes.Count; ++i)
        {
            x += hexes[i].x;
            y += hexes[i].y;
        }

        // Callers pass a non-empty list; Convert.ToInt32 rounds halves to even, so x values 2 and
        // 3 average to 2.5 and give column 2.
        x /= hexes.Count;
        y /= hexes.Count;

        return Map.GetHex(Convert.ToInt32(x), Convert.ToInt32(y));
    }

    //-------------------------------------------------
    public static void DecideWhichObjectivesToGoFor(List<Hex> objectives, out List<Hex> singleUnitTeamObjectives, out List<Hex> principleObjectives)
    {
        var maxPrincipleObjectives = (objectives == null) ? 0 : Math.Min(objectives.Count, 3);
        var r = new Random();

        var dict = new Dictionary<int, bool>(maxPrincipleObjectives);

        for (var i = 0; i < maxPrincipleObjectives; ++i)
        {
            // Draws may repeat, so one to three distinct indices are marked: with three objectives
            // and draws 0, 2, 0, indices 0 and 2 become principal and 1 goes to the single-unit
            // list.
            dict[r.Next(0, maxPrincipleObjectives)] = true;
        }

        singleUnitTeamObjectives = new List<Hex>();
        principleObjectives = new List<Hex>();

        for (var i = 0; i < maxPrincipleObjectives; ++i)
        {
            if (!dict.ContainsKey(i))
                singleUnitTeamObjectives.Add(objectives[i]);
            else
                principleObjectives.Add(objectives[i]);
        }

        // With more than three objectives, the single-unit list is replaced by everything from
        // index 3 onward.
        if (objectives != null && objectives.Count > 3)
            singleUnitTeamObjectives = objectives.GetRange(3, objectives.Count - 3);
    }
}
