/*
 * Reassigns each AI team's task once per turn, moving land teams between capturing and defending
 * allied capture points and naval teams between offensive and defensive duty. InitialiseTurn must
 * run first, because it creates the shared ReassignmentControllerState that every later step reads
 * and fills. ReassignTasks then runs a fixed pipeline: rebuild the held objectives, sort teams
 * into candidate, backup and naval lists, record who defends what, find threatened and secured
 * objectives, and finally allocate. Allocation writes new tasks into both the supplied game state
 * and App.game.actualGameState. It tracks per-objective strength balances in dictionaries keyed by
 * hex id.
 */
using System;
using System.Collections.Generic;
using AITasks;
using UnityEngine;

public class TaskReassignmentController
{
	/// <summary>
	/// Result of comparing naval strength near a target, using a 20% margin either way; see
	/// AreWeOutnumbered.
	/// </summary>
	private enum OutnumberedStatus
	{
		WeAreOutnumbered,

		Even,

		WeOutnumberThem
	}

	private const int NearToEnemyDist = 5;

	private const int VeryNearToEnemyDist = 3;

	private const int DistanceOverWhichObjectivesCanShareDefenders = 3;

	/// <summary>
	/// The alliance this controller works for; threat, ownership and enemy distance checks are all
	/// measured against it.
	/// </summary>
	private readonly Alliance alliance;

	/// <summary>
	/// Capture-point hexes currently held by an allied faction; rebuilt from the scenario at the
	/// start of every ReassignTasks call, so the constructor value is only a placeholder.
	/// </summary>
	private List<Hex> friendlyObjectives;

	/// <summary>
	/// Recreated at the start of each ReassignTasks call, so cached distances never carry over
	/// between reassignments.
	/// </summary>
	private CachedDistanceHelper distanceHelper;

	/// <summary>
	/// Per-turn working data shared by all steps; null until InitialiseTurn runs, and the pipeline
	/// dereferences it without checks.
	/// </summary>
	private ReassignmentControllerState state;

	public TaskReassignmentController(Alliance alliance, List<Hex> friendlyObjectives = null)
	{
		this.alliance = alliance;
		this.friendlyObjectives = (friendlyObjectives ?? new List<Hex>());
	}

	/// <summary>
	/// Starts a turn with a fresh state whose only filled member is a team-centre cache bound to
	/// this game state, sized for the number of teams.
	/// </summary>
	public void InitialiseTurn(GameState gameState, List<AITeam> teams)
	{
		state = new ReassignmentControllerState
		{
			TeamCentreCache = new TeamCentreCache(teams.Count, gameState)
		};
	}

	/// <summary>
	/// The call order matters: defended objectives must be known before threat and security checks
	/// read DefendedObjectivesDictionary, and all threat data must exist before AllocateTeams
	/// consumes it.
	/// </summary>
	public void ReassignTasks(GameState gameState, List<AITeam> teams)
	{
		distanceHelper = new CachedDistanceHelper();
		ResetFriendlyObjectives(gameState);
		FindTeamsThatCouldBeReassignedToDefensiveDuties(gameState, teams);
		FindObjectivesBeingDefended(gameState, teams);
		FindObjectivesUnderThreat(gameState);
		FindSecuredObjectives(gameState);
		AllocateTeams(gameState);
	}

	/// <summary>
	/// Allocates in three rounds: primary defensive allocation, then the naval lists, then a backup
	/// round for objectives that stay threatened. Every land team left unassigned afterwards gets
	/// an advance-or-hold decision.
	/// </summary>
	private void AllocateTeams(GameState gameState)
	{
		// Each list may be null when no team qualified, so each one counts as zero.
		int capacity = ((state.TeamsDefendingSecuredObjectives == null) ? 0 : state.TeamsDefendingSecuredObjectives.Count) + ((state.TeamsThatCouldBeAssignedToDefensiveDuties == null) ? 0 : state.TeamsThatCouldBeAssignedToDefensiveDuties.Count);
		List<AITeam> list = null;
		if (capacity > 0)
		{
			list = new List<AITeam>(capacity);
			// AllocateDefensiveTeamsIteration fills this list with the candidates and removes the
			// teams it assigns, so afterwards it holds only the leftovers.
			AllocateDefensiveTeamsIteration(gameState, list);
		}
		AllocateDefensiveNavalTeams(gameState);
		AllocateOffensiveNavalTeams(gameState);

		if (state.BackupTeamsThatCouldBeAssignedToDefensiveDuties != null && state.BackupTeamsThatCouldBeAssignedToDefensiveDuties.Count > 0 && state.ObjectivesUnderThreat != null)
		{
			List<Hex> list2 = null;
			// Drops threatened objectives that the first round already defends well enough. An
			// objective is kept only if it has no defending strength or the threat exceeds 1.5
			// times the defence. For example, defence 4 against threat 6 gives 1.5, so it is
			// dropped; threat 7 gives 1.75, so it is kept.
			for (int i = 0; i < state.ObjectivesUnderThreat.Count; i++)
			{
				Hex hex = state.ObjectivesUnderThreat[i];
				int num = state.StrengthDefendingObjectives[hex.id];
				// A zero defence is kept as threatened, which also avoids dividing by zero.
				if (num == 0)
				{
					continue;
				}
				int num2 = state.StrengthThreateningObjectives[hex.id];
				if ((double)num2 / (double)num > 1.5)
				{
					continue;
				}
				if (list2 == null)
				{
					list2 = new List<Hex>();
				}
				list2.Add(hex);
			}
			if (list2 != null)
			{
				for (int j = 0; j < list2.Count; j++)
				{
					state.ObjectivesUnderThreat.Remove(list2[j]);
				}
			}
			if (state.ObjectivesUnderThreat.Count > 0)
			{
				// With no primary round, the backup teams start a new list.
				if (list == null)
				{
					list = new List<AITeam>(state.BackupTeamsThatCouldBeAssignedToDefensiveDuties);
				}
				else
				{
					list.AddRange(state.BackupTeamsThatCouldBeAssignedToDefensiveDuties);
					// The iteration re-adds these two state lists itself. Their leftovers are
					// already in the list, so nulling them stops each team from being added twice.
					state.TeamsDefendingSecuredObjectives = null;
					state.TeamsThatCouldBeAssignedToDefensiveDuties = null;
				}
				Debug.Log(string.Format("Objectives still threatened ({0}). Allocating backup teams ({1})", state.ObjectivesUnderThreat.Count, list.Count));
				AllocateDefensiveTeamsIteration(gameState, list);
			}
		}
		if (list == null)
		{
			return;
		}
		// Whatever no defensive round claimed, from the primary candidates or the backups, is sent
		// on to decide whether to advance or hold ground.
		for (int k = 0; k < list.Count; k++)
		{
			AllocateTeamToAdvanceOrHoldGround(list[k], gameState);
		}
	}

	/// <summary>
	/// For each naval team flagged as outnumbered, defends the nearest allied deployment hex on
	/// unfrozen water.
	/// </summary>
	private void AllocateDefensiveNavalTeams(GameState gameState)
	{
		if (state.NavalTeamsGoingDefensive == null)
		{
			return;
		}

		for (int i = 0; i < state.NavalTeamsGoingDefensive.Count; i++)
		{
			AITeam aiteam = state.NavalTeamsGoingDefensive[i];
			Hex teamCentre = AITasks.GoToHex.GetTeamCentre(aiteam, gameState);
            // One of deployment hex that is water and closest to the team center
			Hex teamDeploymentHex = GetNearestAlliedDeploymentHex(teamCentre, aiteam.alliance, gameState, delegate (Hex hex)
			{
				return hex.GetTerrainType().IsUnfrozenWater(gameState);
			});
			// Fallback to team center if not
            if (teamDeploymentHex == null)
            {
				Debug.LogWarning("No deployment hex could be found to fall back to. Fall back to team centre instead");
				teamDeploymentHex = teamCentre;
			}
            // Hex target. Get target from existing task
			Hex targetCentre;
            CaptureHexNavalTask captureHexNavalTask = aiteam.State(gameState).task as CaptureHexNavalTask;
			if (captureHexNavalTask != null)
			{
				targetCentre = captureHexNavalTask.GetTarget();
			}
			else
			{
				int distance;
				Unit nearestEnemy = DistanceHelper.GetNearestEnemy(gameState, teamDeploymentHex, true, 5, true, App.categories.naval, aiteam.alliance, out distance);
				targetCentre = (nearestEnemy != null) ? nearestEnemy.State(gameState).hex : teamCentre;
			}
            // The deployment hex is the defended hex and the target is passed as the direction of
            // attack, which orders the defensive positions toward it.
            GoDefensiveNaval(aiteam, gameState, teamDeploymentHex, targetCentre);
		}
	}

	/// <summary>
	/// Sends each naval team flagged as superior at the objective that GetNearestHex picks from its
	/// team centre; teams with no result keep their task.
	/// </summary>
	private void AllocateOffensiveNavalTeams(GameState gameState)
	{
		if (state.NavalTeamsGoingOffensive == null)
		{
			return;
		}

		for (int i = 0; i < state.NavalTeamsGoingOffensive.Count; i++)
		{
			AITeam aiteam = state.NavalTeamsGoingOffensive[i];
			Hex teamCentre = AITasks.GoToHex.GetTeamCentre(aiteam, gameState);
			List<Hex> objectives = SkirmishAIBuilder.GetObjectives(aiteam.alliance, gameState, false);
			Hex capturePointToCaptureNext = DistanceHelper.GetNearestHex(teamCentre, objectives, 5);
			if (capturePointToCaptureNext == null)
			{
				continue;
			}
			GoOffensiveNaval(aiteam, gameState, capturePointToCaptureNext);
		}
	}

	/// <summary>
	/// Linear scan over the valid deployment hexes, returning the nearest one that passes the
	/// predicate (a null predicate accepts all). It returns null when none qualifies. Because of
	/// the strict comparison, ties keep the first hex in list order.
	/// </summary>
	public Hex GetNearestAlliedDeploymentHex(Hex hex, Alliance alliance, GameState gameState, Func<Hex, bool> predicate)
	{
		Hex result = null;
		int num = int.MaxValue;
		List<Hex> validDeploymentHexes = GameDeployment.GetValidDeploymentHexes(alliance, true, gameState);
        if (validDeploymentHexes.Count > 0)
		{
			for (int i = 0; i < validDeploymentHexes.Count; i++)
			{
				if (predicate == null || predicate(validDeploymentHexes[i]))
				{
					int hexDistance = Map.GetHexDistance(validDeploymentHexes[i], hex);
					if (hexDistance < num)
					{
						result = validDeploymentHexes[i];
						num = hexDistance;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Moves the state's team lists into teamsToAllocate and assigns defenders in three passes:
	/// teams with exactly one reachable objective, then nearest-first per objective, then anything
	/// left to its closest objective. Assigned teams are removed from teamsToAllocate.
	/// </summary>
	private void AllocateDefensiveTeamsIteration(GameState gameState, List<AITeam> teamsToAllocate)
	{
		if (state.TeamsDefendingSecuredObjectives != null)
		{
			teamsToAllocate.AddRange(state.TeamsDefendingSecuredObjectives);
		}
		if (state.TeamsThatCouldBeAssignedToDefensiveDuties != null)
		{
			teamsToAllocate.AddRange(state.TeamsThatCouldBeAssignedToDefensiveDuties);
		}
		// Nothing to do without both teams and threatened objectives; the state teams are still
		// appended, so callers later treat them as leftovers.
		if (teamsToAllocate.Count <= 0 || state.ObjectivesUnderThreat == null || state.ObjectivesUnderThreat.Count <= 0)
		{
			return;
		}
		Dictionary<int, List<AITeam>> teamsThatCanReachObjectives;
		Dictionary<AITeam, List<Hex>> objectivesThatCanBeReachedPerTeam = FindObjectivesThatCanBeReachedPerTeam(gameState, teamsToAllocate, out teamsThatCanReachObjectives);
		bool flag;
		// Repeats while a pass fully covers some objective. Covering an objective removes it from
		// other teams' reach lists, which can leave more teams with a single option. Each true
		// pass has removed at least one team, so the loop ends.
		do
		{
			flag = AllocateTeamsThatCanOnlyReachOneObjective(gameState, teamsToAllocate, objectivesThatCanBeReachedPerTeam, teamsThatCanReachObjectives);
		}
		while (flag);
		GreedilyAllocateTeamsToObjectives(gameState, teamsThatCanReachObjectives, objectivesThatCanBeReachedPerTeam, teamsToAllocate);
		AllocateTeamsThatCantMakeItInTime(gameState, teamsToAllocate, teamsThatCanReachObjectives, objectivesThatCanBeReachedPerTeam);
	}

	/// <summary>
	/// Only teams with at least one deployed unit are classified; this also guarantees the naval
	/// checks below have a deployed unit for AreWeOutnumbered.
	/// </summary>
	private void FindTeamsThatCouldBeReassignedToDefensiveDuties(GameState gameState, List<AITeam> teams)
	{
		for (int i = 0; i < teams.Count; i++)
		{
			IList<Unit> units = teams[i].State(gameState).units;
			bool flag = false;
			for (int j = 0; j < units.Count; j++)
			{
				if (units[j].IsDeployed(gameState))
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				continue;
			}
			CaptureHexTask captureHexTask = teams[i].State(gameState).task as CaptureHexTask;
			if (captureHexTask != null)
			{
				FindCaptureHexTeamsThatCouldBeReassignedToDefensiveDuties(gameState, teams[i], captureHexTask);
			}

			IOffensiveNavalTask navalTask = teams[i].State(gameState).task as IOffensiveNavalTask;
            if (navalTask != null)
			{
                FindOffensiveNavalTeamsThatShouldGoDefensive(gameState, teams[i], navalTask);
            }

            DefendHexNavalTask defendHexNavalTask = teams[i].State(gameState).task as DefendHexNavalTask;
            if (defendHexNavalTask != null)
            {
                FindDefensiveNavalTeamsThatShouldGoOffensive(gameState, teams[i], defendHexNavalTask);
            }
		}
	}

    /// <summary>
    /// Marks a naval defender for offensive duty when it outnumbers the enemy naval force near the
    /// nearest enemy naval unit to its centre.
    /// </summary>
    private void FindDefensiveNavalTeamsThatShouldGoOffensive(GameState gameState, AITeam team, DefendHexNavalTask task)
	{
		if (task.GetTargetUnit() != null)
		{
            // Once our task defense task has a target, surely leave that for our Tactical AI to handle
			return;
		}

		var units = team.State(gameState).units;
        if (units == null || units.Count == 0)
		{
            return;
        }
        for (int i = 0; i < units.Count; i++) {
            if (units[i].State(gameState).unitType.uClass.airCarrier) {
                // Bad code smell, but don't necessary want to make the constructed AI even dumber
                // just to account for this
                return;
            }
        }
        Hex teamPosition = AITasks.GoToHex.GetTeamCentre(team, gameState);
		int distance;
		Unit teamUnit = DistanceHelper.GetNearestEnemy(gameState, teamPosition, true, 10, true, App.categories.naval, team.alliance, out distance);
		if (teamUnit == null)
		{
			return;
		}
		Hex destination = teamUnit.State(gameState).hex;
        // Only a clear superiority counts; Even leaves the team defending.
        OutnumberedStatus outnumberedStatus = this.AreWeOutnumbered(units, gameState, destination);
		if (outnumberedStatus == OutnumberedStatus.WeOutnumberThem)
        {
			if (state.NavalTeamsGoingOffensive == null)
			{
				state.NavalTeamsGoingOffensive = new List<AITeam>();
			}
			state.NavalTeamsGoingOffensive.Add(team);
		}
    }

	/// <summary>
	/// Marks an offensive naval team for defensive duty when it is outnumbered at its destination.
	/// The destination is the capture target if there is one, else the nearest enemy naval unit's
	/// hex.
	/// </summary>
	private void FindOffensiveNavalTeamsThatShouldGoDefensive(GameState gameState, AITeam team, IOffensiveNavalTask task)
	{
        Hex destination;
        CaptureHexNavalTask captureHexNavalTask = task as CaptureHexNavalTask;
        if (captureHexNavalTask != null)
        {
            destination = captureHexNavalTask.GetTarget();
        }
        else
        {
            Hex teamPosition = AITasks.GoToHex.GetTeamCentre(team, gameState);
            int distance;
            Unit teamUnit = DistanceHelper.GetNearestEnemy(gameState, teamPosition, true, 10, true, App.categories.naval, team.alliance, out distance);
            if (teamUnit == null)
            {
                return;
            }
            destination = teamUnit.State(gameState).hex;
        }
		var units = team.State(gameState).units;
        if (units == null || units.Count == 0)
		{
            return;
        }
        var outnumberedStatus = AreWeOutnumbered(units, gameState, destination);
		if (outnumberedStatus == OutnumberedStatus.WeAreOutnumbered)
		{
			if (state.NavalTeamsGoingDefensive == null)
			{
				state.NavalTeamsGoingDefensive = new List<AITeam>();
			}
			state.NavalTeamsGoingDefensive.Add(team);
		}
	}

	/// <summary>
	/// Compares total naval strength around our deployed unit nearest to the objective, not around
	/// the objective itself. Enemies and friendlies are gathered separately, with 12 passed for the
	/// enemy search and 6 for the friendly one.
	/// </summary>
	private OutnumberedStatus AreWeOutnumbered(IList<Unit> teamUnits, GameState gameState, Hex objective)
	{
		// First, work out the closest unit relative to the target.
		Unit firstUnit = null;
        int smallestHexDistance = int.MaxValue;
		for (int i = 0; i < teamUnits.Count; ++i) {
			if (!teamUnits[i].IsDeployed(gameState))
				continue;
			int distance = Map.GetHexDistance(teamUnits[i].State(gameState).hex, objective);
			if (distance < smallestHexDistance) {
				{
					firstUnit = teamUnits[i];
                    smallestHexDistance = distance;
				}
            }
		}
		// Requires at least one deployed unit; the callers are only reached for teams that have
		// one.
		Hex targetBase = firstUnit.State(gameState).hex;

        int enemyNavalUnitCount = 0;
        Unit nearestEnemy;
		List<Unit> nearbyEnemies = DistanceHelper.GetNearbyEnemies(gameState, targetBase, false, true, App.categories.naval, firstUnit.alliance, 12, out nearestEnemy);
		for (int j = 0; j < nearbyEnemies.Count; j++)
		{
			enemyNavalUnitCount += nearbyEnemies[j].State(gameState).strength;
		}
        int ourNavalUnitCount = 0;
		List<Unit> nearbyFriendlies = DistanceHelper.GetNearbyFriendlies(gameState, targetBase, true, App.categories.naval, firstUnit.alliance, 6, out nearestEnemy);
		for (int k = 0; k < nearbyFriendlies.Count; k++)
		{
			ourNavalUnitCount += nearbyFriendlies[k].State(gameState).strength;
		}

        // Apparently the 20% extra strength wasn't obvious enough for the AI to retreat
        // Even the relentless cruiser seem ok with the trade-off BB vs ART.
        // Without the buff, it leads to frequent retreat or full half-rush and retreat.
        if (enemyNavalUnitCount > ourNavalUnitCount * 1.2) {
			// A 20% margin applies both ways. With our strength 10, an enemy strength of 13
			// exceeds 12 and means outnumbered, 11 is Even, and our 13 against their 10 means we
			// outnumber them.
			return OutnumberedStatus.WeAreOutnumbered;
		}
        if (ourNavalUnitCount > enemyNavalUnitCount * 1.2) {
			return OutnumberedStatus.WeOutnumberThem;
		}
		return OutnumberedStatus.Even;
	}

	/// <summary>
	/// Sorts a capturing team into a candidate, backup or neither. For a target already held by an
	/// ally, the target is checked. Otherwise the team centre is checked, but only when the team is
	/// more than 5 hexes from its target.
	/// </summary>
	private void FindCaptureHexTeamsThatCouldBeReassignedToDefensiveDuties(GameState gameState, AITeam team, CaptureHexTask captureHexTask)
	{
		Hex target = captureHexTask.GetTarget();
		Hex hex;
		bool flag;
		if (target.State(gameState).faction.alliance.IsAlliedToAlliance(alliance))
		{
			hex = target;
			flag = true;
		}
		else
		{
			hex = state.TeamCentreCache.GetTeamCentre(team);
			flag = (Map.GetHexDistance(hex, target) > 5);
		}
		if (flag)
		{
			int distanceToEnemy = distanceHelper.GetDistanceToEnemy(gameState, hex, 5, alliance);
			// Becomes a candidate only if no enemy is within 5 hexes of the checked hex; a nearby
			// enemy leaves the team out of both lists.
			if (distanceToEnemy > 5)
			{
				if (state.TeamsThatCouldBeAssignedToDefensiveDuties == null)
				{
					state.TeamsThatCouldBeAssignedToDefensiveDuties = new List<AITeam>();
				}
				state.TeamsThatCouldBeAssignedToDefensiveDuties.Add(team);
			}
		}
		else
		{
			// Teams within 5 hexes of an enemy-held target are only backups, used if threats
			// remain after the primary allocation. For example, a team 3 hexes from its target
			// lands here, while one 8 away with no enemy near is a candidate.
			if (state.BackupTeamsThatCouldBeAssignedToDefensiveDuties == null)
			{
				state.BackupTeamsThatCouldBeAssignedToDefensiveDuties = new List<AITeam>();
			}
			state.BackupTeamsThatCouldBeAssignedToDefensiveDuties.Add(team);
		}
	}

	/// <summary>
	/// Last resort: each remaining team defends whichever still-threatened objective is closest to
	/// its centre, even if it cannot arrive before the enemy. Teams stay unassigned only once every
	/// threat is covered.
	/// </summary>
	private void AllocateTeamsThatCantMakeItInTime(GameState gameState, List<AITeam> teamsToAllocate, Dictionary<int, List<AITeam>> teamsThatCanReachObjectives, Dictionary<AITeam, List<Hex>> objectivesThatCanBeReachedPerTeam)
	{
		// Iterates over a copy because assigned teams are removed from the original list during
		// the loop.
		List<AITeam> list = new List<AITeam>(teamsToAllocate);
		for (int i = 0; i < list.Count; i++)
		{
			Hex hex = null;
			int num = int.MaxValue;
			AITeam aiteam = list[i];
			for (int j = 0; j < state.ObjectivesUnderThreat.Count; j++)
			{
				Hex hex2 = state.ObjectivesUnderThreat[j];
				int hexDistance = Map.GetHexDistance(state.TeamCentreCache.GetTeamCentre(aiteam), hex2);
				if (hexDistance < num)
				{
					hex = hex2;
					num = hexDistance;
				}
			}
			if (hex != null)
			{
				AllocateTeamToDefendObjective(gameState, aiteam, hex, objectivesThatCanBeReachedPerTeam, teamsThatCanReachObjectives);
				teamsToAllocate.Remove(aiteam);
			}
		}
	}

	/// <summary>
	/// For each threatened objective, assigns reachable teams nearest first until one assignment
	/// covers the threat. Each team tried is dropped from the candidate list and from
	/// teamsToAllocate whether or not it covered the threat.
	/// </summary>
	private void GreedilyAllocateTeamsToObjectives(GameState gameState, Dictionary<int, List<AITeam>> teamsThatCanReachObjectives, Dictionary<AITeam, List<Hex>> objectivesThatCanBeReachedPerTeam, List<AITeam> teamsToAllocate)
	{
		// Snapshot, because covering an objective removes it from state.ObjectivesUnderThreat
		// during the loop.
		List<Hex> list = new List<Hex>(state.ObjectivesUnderThreat);
		for (int i = 0; i < list.Count; i++)
		{
			Hex objective = list[i];
			List<AITeam> list2;
			if (!teamsThatCanReachObjectives.TryGetValue(objective.id, out list2))
			{
				continue;
			}
			list2.Sort((AITeam team1, AITeam team2) => Map.GetHexDistance(state.TeamCentreCache.GetTeamCentre(team1), objective).CompareTo(Map.GetHexDistance(state.TeamCentreCache.GetTeamCentre(team2), objective)));
			while (list2.Count > 0)
			{
				AITeam aiteam = list2[0];
				if (AllocateTeamToDefendObjective(gameState, aiteam, objective, objectivesThatCanBeReachedPerTeam, teamsThatCanReachObjectives))
				{
					teamsToAllocate.Remove(aiteam);
					break;
				}
				list2.RemoveAt(0);
				teamsToAllocate.Remove(aiteam);
			}
		}
	}

	private bool AllocateObjectivessThatCanOnlyBeReachedByOneTeam(GameState gameState, Dictionary<int, List<AITeam>> teamsThatCanReachObjectives, Dictionary<AITeam, List<Hex>> objectivesThatCanBeReachedPerTeam, List<AITeam> teamsToAllocate)
	{
		bool result = false;
		for (int i = 0; i < state.ObjectivesUnderThreat.Count; i++)
		{
			Hex hex = state.ObjectivesUnderThreat[i];
			List<AITeam> list = teamsThatCanReachObjectives[hex.id];
			if (list != null && list.Count == 1)
			{
				AITeam aiteam = list[0];
				if (AllocateTeamToDefendObjective(gameState, aiteam, hex, objectivesThatCanBeReachedPerTeam, teamsThatCanReachObjectives))
				{
					result = true;
				}
				teamsToAllocate.Remove(aiteam);
			}
		}
		return result;
	}

	/// <summary>
	/// A team reaches an objective when its centre is no farther than the nearest enemy is (the
	/// urgency). For example, an enemy 4 hexes out lets a team 3 or 4 away reach it, but not one 5
	/// away. Both directions of the mapping are built.
	/// </summary>
	private Dictionary<AITeam, List<Hex>> FindObjectivesThatCanBeReachedPerTeam(GameState gameState, List<AITeam> teamsToAllocate, out Dictionary<int, List<AITeam>> teamsThatCanReachObjectives)
	{
		Dictionary<AITeam, List<Hex>> dictionary = new Dictionary<AITeam, List<Hex>>(teamsToAllocate.Count);
		teamsThatCanReachObjectives = new Dictionary<int, List<AITeam>>(state.ObjectivesUnderThreat.Count);
		for (int i = 0; i < teamsToAllocate.Count; i++)
		{
			List<Hex> list = null;
			for (int j = 0; j < state.ObjectivesUnderThreat.Count; j++)
			{
				Hex teamCentre = state.TeamCentreCache.GetTeamCentre(teamsToAllocate[i]);
				if (Map.GetHexDistance(teamCentre, state.ObjectivesUnderThreat[j]) <= state.ObjectivesUnderThreatUrgency[state.ObjectivesUnderThreat[j].id])
				{
					if (list == null)
					{
						list = new List<Hex>();
					}
					list.Add(state.ObjectivesUnderThreat[j]);
					List<AITeam> list2;
					if (teamsThatCanReachObjectives.TryGetValue(state.ObjectivesUnderThreat[j].id, out list2))
					{
						list2.Add(teamsToAllocate[i]);
					}
					else
					{
						teamsThatCanReachObjectives[state.ObjectivesUnderThreat[j].id] = new List<AITeam>
						{
							teamsToAllocate[i]
						};
					}
				}
			}
			// Teams that reach nothing still get an entry with a null list, so later indexer
			// lookups do not throw and must check for null.
			dictionary[teamsToAllocate[i]] = list;
		}
		return dictionary;
	}

	/// <summary>
	/// Assigns every team whose reach list holds exactly one objective and returns true if any
	/// assignment fully covered an objective. Removals are deferred until after the loop so the
	/// indices stay valid.
	/// </summary>
	private bool AllocateTeamsThatCanOnlyReachOneObjective(GameState gameState, List<AITeam> teamsToAllocate, Dictionary<AITeam, List<Hex>> objectivesThatCanBeReachedPerTeam, Dictionary<int, List<AITeam>> teamsThatCanReachObjectives)
	{
		bool result = false;
		List<AITeam> list = null;
		for (int i = 0; i < teamsToAllocate.Count; i++)
		{
			List<Hex> list2 = objectivesThatCanBeReachedPerTeam[teamsToAllocate[i]];
			if (list2 == null || list2.Count != 1)
			{
				continue;
			}
			Hex hex = list2[0];
			if (AllocateTeamToDefendObjective(gameState, teamsToAllocate[i], hex, objectivesThatCanBeReachedPerTeam, teamsThatCanReachObjectives))
			{
				result = true;
			}
			if (list == null)
			{
				list = new List<AITeam>();
			}
			list.Add(teamsToAllocate[i]);
		}
		if (list != null)
		{
			for (int j = 0; j < list.Count; j++)
			{
				teamsToAllocate.Remove(list[j]);
			}
		}
		return result;
	}

	/// <summary>
	/// Sets the team defending the objective, facing the recorded direction of attack, and deducts
	/// its deployed strength from the remaining threat. It returns true once the balance reaches
	/// zero or below. For example, a balance of 6 with a team of strength 4 leaves 2 and returns
	/// false; a second team of strength 3 brings it to -1 and returns true.
	/// </summary>
	private bool AllocateTeamToDefendObjective(GameState gameState, AITeam teamToAllocate, Hex objective, Dictionary<AITeam, List<Hex>> objectivesThatCanBeReachedPerTeam, Dictionary<int, List<AITeam>> teamsThatCanReachObjectives)
	{
		GoDefensive(teamToAllocate, gameState, objective, state.DirectionsOfAttack[objective.id]);
		IList<Unit> units = teamToAllocate.State(gameState).units;
		int num = 0;
		for (int i = 0; i < units.Count; i++)
		{
			if (units[i].IsDeployed(gameState))
			{
				num += units[i].State(gameState).strength;
			}
		}
		Dictionary<int, int> strengthDefendingObjectives = state.StrengthDefendingObjectives;
		int id = objective.id;
		// Accumulated defence is later read by AllocateTeams to decide which objectives still need
		// backups.
		strengthDefendingObjectives[id] += num;
		Dictionary<int, int> strengthBalanceThreateningObjectives = state.StrengthBalanceThreateningObjectives;
		id = objective.id;
		int num2 = strengthBalanceThreateningObjectives[id] -= num;
		// A covered objective is removed from the threat list, the balance map and every team's
		// reach list, so no later pass assigns more teams to it.
		if (num2 <= 0)
		{
			state.StrengthBalanceThreateningObjectives.Remove(objective.id);
			state.ObjectivesUnderThreat.Remove(objective);
			List<AITeam> list;
			if (teamsThatCanReachObjectives.TryGetValue(objective.id, out list))
			{
				for (int j = 0; j < list.Count; j++)
				{
					objectivesThatCanBeReachedPerTeam[list[j]].Remove(objective);
				}
			}
			return true;
		}
		Dictionary<int, int> strengthBalanceThreateningObjectives2 = state.StrengthBalanceThreateningObjectives;
		id = objective.id;
		strengthBalanceThreateningObjectives2[id] = num2;
		return false;
	}

	/// <summary>
	/// Collects the defenders of every held objective with no enemy within 5 hexes. Those teams
	/// become available for reallocation to threatened objectives.
	/// </summary>
	private void FindSecuredObjectives(GameState gameState)
	{
		state.TeamsDefendingSecuredObjectives = null;
		for (int i = 0; i < friendlyObjectives.Count; i++)
		{
			List<AITeam> list;
			if (!state.DefendedObjectivesDictionary.TryGetValue(friendlyObjectives[i].id, out list))
			{
				continue;
			}
			int distanceToEnemy = distanceHelper.GetDistanceToEnemy(gameState, friendlyObjectives[i], 5, alliance);
			if (distanceToEnemy <= 5)
			{
				continue;
			}
			if (state.TeamsDefendingSecuredObjectives == null)
			{
				state.TeamsDefendingSecuredObjectives = new List<AITeam>();
			}
			state.TeamsDefendingSecuredObjectives.AddRange(list);
		}
	}

	private void FindObjectivesLost(GameState gameState)
	{
		state.ObjectivesLost = null;
		for (int i = 0; i < friendlyObjectives.Count; i++)
		{
			if (friendlyObjectives[i].State(gameState).faction.alliance.IsHostileToAlliance(alliance))
			{
				if (state.ObjectivesLost == null)
				{
					state.ObjectivesLost = new List<Hex>();
				}
				state.ObjectivesLost.Add(friendlyObjectives[i]);
			}
		}
	}

	/// <summary>
	/// Rebuilds the list from the scenario capture points currently owned by an allied faction, so
	/// captures and losses since the last call are reflected.
	/// </summary>
	private void ResetFriendlyObjectives(GameState gameState)
	{
		friendlyObjectives = new List<Hex>((friendlyObjectives == null) ? 4 : friendlyObjectives.Count);
		for (int i = 0; i < App.game.scenario.capturePoints.Count; i++)
		{
			Hex hex = App.game.scenario.capturePoints[i].hex;
			if (hex.State(gameState).faction.alliance.IsAlliedToAlliance(alliance))
			{
				friendlyObjectives.Add(hex);
			}
		}
	}

	/// <summary>
	/// An objective is threatened when its nearest enemy is within 5 hexes and that enemy's
	/// strength nearby outweighs the strength of its registered defenders. Its nearest enemy must
	/// also be closer than our nearest unit or within 3 hexes.
	/// </summary>
	private void FindObjectivesUnderThreat(GameState gameState)
	{
		for (int i = 0; i < friendlyObjectives.Count; i++)
		{
			Hex hex = friendlyObjectives[i];
			Unit u;
			Dictionary<Unit, int> distanceToAllEnemies = distanceHelper.GetDistanceToAllEnemies(gameState, hex, alliance, out u);
			if (u == null)
			{
				continue;
			}
			Hex hex2 = u.State(gameState).hex;
			int num = distanceToAllEnemies[u];
			if (num > 5)
			{
				continue;
			}
			// Nearest friendly unit distance; enemies no closer than this are treated as screened
			// unless they are within 3 hexes.
			int distanceToAlliance = distanceHelper.GetDistanceToAlliance(gameState, hex, 3, null, alliance);
			if (num >= distanceToAlliance && num > 3)
			{
				continue;
			}
			int num2 = 0;
			foreach (KeyValuePair<Unit, int> item in distanceToAllEnemies)
			{
				// Counts enemies under 5 hexes that are either within 3 or closer than our nearest
				// unit. For example, with our nearest unit at 3, an enemy at 2 of strength 6
				// counts, but one at 4 does not, giving a threat of 6.
				if ((item.Value >= distanceToAlliance && item.Value > 3) || item.Value >= 5)
				{
					continue;
				}
				num2 += item.Key.State(gameState).strength;
			}
			int num3 = 0;
			// Only deployed units of the teams registered by FindObjectivesBeingDefended count as
			// defence.
			if (state.DefendedObjectivesDictionary.TryGetValue(hex.id, out var value))
			{
				for (int j = 0; j < value.Count; j++)
				{
					foreach (Unit item2 in value[j].State(gameState).units)
					{
						if (item2.IsDeployed(gameState))
						{
							num3 += item2.State(gameState).strength;
						}
					}
				}
			}
			// All six threat dictionaries are created together, so they are either all null or all
			// present.
			if (num2 > num3)
			{
				if (state.ObjectivesUnderThreat == null)
				{
					state.ObjectivesUnderThreat = new List<Hex>();
					state.ObjectivesUnderThreatUrgency = new Dictionary<int, int>();
					state.DirectionsOfAttack = new Dictionary<int, Hex>();
					state.StrengthBalanceThreateningObjectives = new Dictionary<int, int>();
					state.StrengthDefendingObjectives = new Dictionary<int, int>();
					state.StrengthThreateningObjectives = new Dictionary<int, int>();
				}
				state.ObjectivesUnderThreat.Add(hex);
				// Urgency is the nearest enemy's distance and is used as the reach limit; the
				// direction of attack is that enemy's hex. The balance is the strength still
				// uncovered, for example a threat of 6 against a defence of 4 gives 2.
				state.ObjectivesUnderThreatUrgency[hex.id] = num;
				state.DirectionsOfAttack[hex.id] = hex2;
				state.StrengthBalanceThreateningObjectives[hex.id] = num2 - num3;
				state.StrengthDefendingObjectives[hex.id] = num3;
				state.StrengthThreateningObjectives[hex.id] = num2;
			}
		}
		if (state.ObjectivesUnderThreat == null)
		{
			return;
		}
		// Sorts by descending urgency value, that is, objectives whose nearest enemy is farther
		// away come first.
		state.ObjectivesUnderThreat.Sort((Hex obj1, Hex obj2) => -state.ObjectivesUnderThreatUrgency[obj1.id].CompareTo(state.ObjectivesUnderThreatUrgency[obj2.id]));
		List<Hex> list = null;
		// Thins clusters: each objective not already marked marks every other threatened objective
		// within 3 hexes for removal, so the first of a cluster in sorted order survives. This
		// matches the 3-hex radius at which defenders are shared.
		for (int k = 0; k < state.ObjectivesUnderThreat.Count; k++)
		{
			Hex hex3 = state.ObjectivesUnderThreat[k];
			for (int l = 0; l < state.ObjectivesUnderThreat.Count; l++)
			{
				if (k == l || (list != null && list.Contains(hex3)))
				{
					continue;
				}
				Hex hex4 = state.ObjectivesUnderThreat[l];
				int hexDistance = Map.GetHexDistance(hex3, hex4);
				if (hexDistance <= 3)
				{
					if (list == null)
					{
						list = new List<Hex>();
					}
					list.Add(hex4);
				}
			}
		}
		if (list == null)
		{
			return;
		}
		for (int m = 0; m < list.Count; m++)
		{
			state.ObjectivesUnderThreat.Remove(list[m]);
		}
	}

	/// <summary>
	/// Builds the map from objective hex id to the teams holding it, using the target of a defend
	/// or capture task.
	/// </summary>
	private void FindObjectivesBeingDefended(GameState gameState, List<AITeam> teams)
	{
		state.DefendedObjectivesDictionary = new Dictionary<int, List<AITeam>>();
		for (int i = 0; i < teams.Count; i++)
		{
			IReadOnlyAITeamState aiteamState = teams[i].State(gameState);
			Hex hex = null;
			DefendHexTask defendHexTask = aiteamState.task as DefendHexTask;
			CaptureHexTask captureHexTask = aiteamState.task as CaptureHexTask;
			if (defendHexTask != null && defendHexTask.GetTarget() != null)
			{
				hex = defendHexTask.GetTarget();
			}
			if (captureHexTask != null && captureHexTask.GetTarget() != null)
			{
				hex = captureHexTask.GetTarget();
			}
			if (hex != null)
			{
				SetDefendedObjective(gameState, teams[i], aiteamState, hex);
				// A team also counts as defending every other capture point within 3 hexes of its
				// target.
				for (int j = 0; j < App.game.scenario.capturePoints.Count; j++)
				{
					if (Map.GetHexDistance(hex, App.game.scenario.capturePoints[j].hex) <= 3 && App.game.scenario.capturePoints[j].hex.id != hex.id)
					{
						SetDefendedObjective(gameState, teams[i], aiteamState, App.game.scenario.capturePoints[j].hex);
					}
				}
			}
		}
	}

	private void SetDefendedObjective(GameState gameState, AITeam team, IReadOnlyAITeamState teamState, Hex defendedObjective)
	{
		int num = 0;
		for (int i = 0; i < teamState.units.Count; i++)
		{
			if (teamState.units[i].IsDeployed(gameState))
			{
				num++;
			}
		}
		// Teams with no deployed units are ignored, so they never count as defenders.
		if (num <= 0)
		{
			return;
		}
		if (state.DefendedObjectivesDictionary.TryGetValue(defendedObjective.id, out var value))
		{
			value.Add(team);
			return;
		}
		Dictionary<int, List<AITeam>> defendedObjectivesDictionary = state.DefendedObjectivesDictionary;
		int id = defendedObjective.id;
		List<AITeam> value2 = (defendedObjectivesDictionary[id] = new List<AITeam>());
		value2.Add(team);
	}

	/// <summary>
	/// Decides whether a leftover team keeps pushing or holds. Only a non-continuous capture whose
	/// target is now allied, or a defend task, can lead to a change; any other task is left
	/// untouched.
	/// </summary>
	public void AllocateTeamToAdvanceOrHoldGround(AITeam team, GameState gameState)
	{
		bool flag = false;
		Hex hex = null;
		IReadOnlyAITeamState readOnlyAITeamState = team.State(gameState);
		CaptureHexTask captureHexTask = readOnlyAITeamState.task as CaptureHexTask;
		DefendHexTask defendHexTask = readOnlyAITeamState.task as DefendHexTask;
		if (captureHexTask != null && !captureHexTask.GetContinuousAdvance() && captureHexTask.GetTarget().State(gameState).faction.alliance.IsAlliedToAlliance(team.alliance))
		{
			hex = captureHexTask.GetTarget();
			Unit u;
			Dictionary<Unit, int> distanceToAllEnemies = distanceHelper.GetDistanceToAllEnemies(gameState, hex, alliance, out u);
			// With no enemy at all relative to the captured hex, the team's task is left as it is.
			if (u == null)
			{
				return;
			}
			Hex hex2 = u.State(gameState).hex;
			if (Map.GetHexDistance(hex2, hex) <= 5)
			{
				int num = 0;
				foreach (KeyValuePair<Unit, int> item in distanceToAllEnemies)
				{
					if (item.Value <= 5)
					{
						num += item.Key.State(gameState).strength;
					}
				}
				// Enemy strength above 10 within 5 hexes is compared with the team's total
				// strength, counting every unit whether deployed or not. A weaker team digs in
				// facing the nearest enemy, and an equal or stronger one moves on.
				if (num > 10)
				{
					int num2 = 0;
					for (int i = 0; i < readOnlyAITeamState.units.Count; i++)
					{
						num2 += readOnlyAITeamState.units[i].State(gameState).strength;
					}
					if (num2 < num)
					{
						GoDefensive(team, gameState, hex, hex2);
					}
					else
					{
						flag = true;
					}
				}
				else
				{
					flag = true;
				}
			}
			else
			{
				flag = true;
			}
		}
		// A defender with no enemy within 5 hexes of its target is free to move on.
		if (defendHexTask != null)
		{
			hex = defendHexTask.GetTarget();
			if (distanceHelper.GetDistanceToEnemy(gameState, hex, 5, team.alliance) > 5)
			{
				flag = true;
			}
		}
		if (!flag)
		{
			return;
		}
		// After picking the next target, the team compares hostile strength within 7 hexes of it
		// with allied strength around the current hex. It attacks if the hostiles are weaker; on
		// equal or greater strength it holds the current hex facing the new target, and with no
		// hostiles it simply attacks.
		Hex hex3 = GoToHex.FindNewTarget(team, gameState, hex);
		GetUnitsOfAllianceNearHex(team, gameState, hex3, true, 7, out var unitsNearTarget, out var totalStrength);
		if (unitsNearTarget.Count > 0)
		{
			GetUnitsOfAllianceNearHex(team, gameState, hex, false, 7, out var _, out var totalStrength2);
			if (totalStrength < totalStrength2)
			{
				GoOffensive(team, gameState, hex3);
			}
			else
			{
				GoDefensive(team, gameState, hex, hex3);
			}
		}
		else
		{
			GoOffensive(team, gameState, hex3);
		}
	}

	/// <summary>
	/// Does nothing if the team is already capturing this hex; otherwise replaces the task in both
	/// states so the planning and actual states agree.
	/// </summary>
	private void GoOffensive(AITeam team, GameState gameState, Hex targetHex)
	{
		Debug.LogWarning(string.Format("Team going on the offensive ({0}, {1}), attacking hex ({2},{3})", team.id, team.name, targetHex.x, targetHex.y));
		AITask task = team.State(gameState).task;
		CaptureHexTask captureHexTask = task as CaptureHexTask;
		if (captureHexTask != null && captureHexTask.GetTarget().id == targetHex.id)
		{
			return;
		}
		CaptureHexTask captureHexTask2 = new CaptureHexTask(team, targetHex, false, null);
		team.SetState(gameState).task = captureHexTask2;
		team.SetState(App.game.actualGameState).task = captureHexTask2;
	}

	private void GoOffensiveNaval(AITeam team, GameState gameState, Hex targetHex)
	{
		Debug.LogWarning(string.Format("Naval team going on the offensive ({0}, {1}), attacking hex ({2},{3})", team.id, team.name, targetHex.x, targetHex.y));
		AITask task = team.State(gameState).task;
		CaptureHexNavalTask captureHexNavalTask = task as CaptureHexNavalTask;
		if (captureHexNavalTask != null && captureHexNavalTask.GetTarget().id == targetHex.id)
		{
			return;
		}
		CaptureHexNavalTask captureHexNavalTask2 = new CaptureHexNavalTask(team, targetHex);
		team.SetState(gameState).task = captureHexNavalTask2;
		team.SetState(App.game.actualGameState).task = captureHexNavalTask2;
	}

	/// <summary>
	/// Does nothing if the team already defends this hex; otherwise builds defensive positions
	/// ordered toward the direction of attack and installs a new task in both states.
	/// </summary>
	private void GoDefensive(AITeam team, GameState gameState, Hex targetHex, Hex directionOfAttack)
	{
		Debug.LogWarning(string.Format("Team going defensive ({0}, {1}), defending hex ({2},{3})", team.id, team.name, targetHex.x, targetHex.y));
		AITask task = team.State(gameState).task;
		DefendHexTask defendHexTask = task as DefendHexTask;
		if (defendHexTask != null && defendHexTask.GetTarget().id == targetHex.id)
		{
			return;
		}
		List<Hex> defensivePositions = GetDefensivePositions(team, gameState, targetHex, 7, directionOfAttack);
		DefendHexTask defendHexTask2 = new DefendHexTask(team, targetHex, null, 5, defensivePositions);
		team.SetState(gameState).task = defendHexTask2;
		team.SetState(App.game.actualGameState).task = defendHexTask2;
	}

	private void GoDefensiveNaval(AITeam team, GameState gameState, Hex targetHex, Hex directionOfAttack)
	{
		Debug.LogWarning(string.Format("Naval team going defensive ({0}, {1}), defending hex ({2},{3})", team.id, team.name, targetHex.x, targetHex.y));
		AITask task = team.State(gameState).task;
		DefendHexNavalTask defendHexNavalTask = task as DefendHexNavalTask;
		if (defendHexNavalTask != null && defendHexNavalTask.GetTarget().id == targetHex.id)
		{
			return;
		}
		List<Hex> defensivePositions = GetDefensivePositions(team, gameState, targetHex, 7, directionOfAttack);
		DefendHexNavalTask defendHexNavalTask2 = new DefendHexNavalTask(team, targetHex, null, 5, defensivePositions);
		team.SetState(gameState).task = defendHexNavalTask2;
		team.SetState(App.game.actualGameState).task = defendHexNavalTask2;
	}

	/// <summary>
	/// Only the first unit slot of each hex within range is examined. In friendly mode, allied
	/// units whose team is capturing a different hex are excluded, so only forces committed to this
	/// area count.
	/// </summary>
	private void GetUnitsOfAllianceNearHex(AITeam team, GameState gameState, Hex targetHex, bool getHostileUnits, int range, out List<Unit> unitsNearTarget, out int totalStrength)
	{
		List<Hex> hexesInRange = Map.GetHexesInRange(targetHex, range);
		unitsNearTarget = new List<Unit>();
		totalStrength = 0;
		for (int i = 0; i < hexesInRange.Count; i++)
		{
			Unit unit = hexesInRange[i].State(gameState).units[0];
			// Skips empty slots and units of the wrong side: in hostile mode anything not hostile,
			// otherwise anything not allied.
			if (unit == null || (!getHostileUnits || !unit.alliance.IsHostileToAlliance(team.alliance)) && (getHostileUnits || !unit.alliance.IsAlliedToAlliance(team.alliance)))
			{
				continue;
			}
			AITask aiTask = null;
			if (!getHostileUnits)
			{
				AITeam aiteam = unit.State(gameState).team;
				if (aiteam != null)
				{
					aiTask = aiteam.State(gameState).task;
				}
			}
			if (getHostileUnits || !(aiTask is CaptureHexTask) || ((CaptureHexTask)aiTask).GetTarget().id == targetHex.id)
			{
				unitsNearTarget.Add(unit);
				totalStrength += unit.State(gameState).strength;
			}
		}
	}

	/// <summary>
	/// Starts 3 hexes inside defensiveRange (for example 7 gives 4) and widens by one hex at a time
	/// until there is at least one valid hex per deployed unit. Naval teams need unfrozen water and
	/// land teams need dry hexes without rivers. The result is sorted nearest to the direction of
	/// attack first.
	/// </summary>
	public List<Hex> GetDefensivePositions(AITeam team, GameState gameState, Hex targetHex, int defensiveRange, Hex directionOfAttack)
	{
		int num = defensiveRange - 3;
		int num2 = 0;
		IList<Unit> units = team.State(gameState).units;
		for (int i = 0; i < units.Count; i++)
		{
			if (units[i].IsDeployed(gameState))
			{
				num2++;
			}
		}
		List<Hex> list = null;
		// The first pass always runs even with zero deployed units, because the list starts null.
		while (list == null || list.Count < num2)
		{
			list = Map.GetHexesInRange(targetHex, num);
			int num3 = 0;
			while (num3 < list.Count)
			{
				if (team.category == App.categories.naval ? !list[num3].GetTerrainType().IsUnfrozenWater(gameState) : !HexIsValidDefensivePosition(list[num3], gameState))
				{
					list.RemoveAt(num3);
				}
				else
				{
					num3++;
				}
			}
			num++;
		}
		list.Sort((Hex a, Hex b) => Map.GetHexDistance(directionOfAttack, a).CompareTo(Map.GetHexDistance(directionOfAttack, b)));
		return list;
	}

	/// <summary>
	/// Land teams may not defend from river hexes or unfrozen water.
	/// </summary>
	private bool HexIsValidDefensivePosition(Hex hex, GameState gameState)
	{
		if (!hex.HasRiver(gameState))
		{
			return !hex.GetTerrainType().IsUnfrozenWater(gameState);
		}
		return false;
	}

	/// <summary>
	/// Working data for one turn. The dictionaries are keyed by hex id and the lists may stay null
	/// when nothing qualified.
	/// </summary>
	private class ReassignmentControllerState
	{
		public List<AITeam> BackupTeamsThatCouldBeAssignedToDefensiveDuties;

		public Dictionary<int, List<AITeam>> DefendedObjectivesDictionary;

		public Dictionary<int, Hex> DirectionsOfAttack;

		public List<Hex> ObjectivesLost;

		/// <summary>
		/// Threatened objectives, trimmed both by clustering and by each assignment that fully
		/// covers a threat.
		/// </summary>
		public List<Hex> ObjectivesUnderThreat;

		public Dictionary<int, int> ObjectivesUnderThreatUrgency;

		/// <summary>
		/// Threat strength not yet covered by assigned defenders; an entry is removed once it
		/// reaches zero or below.
		/// </summary>
		public Dictionary<int, int> StrengthBalanceThreateningObjectives;

		public Dictionary<int, int> StrengthDefendingObjectives;

		public Dictionary<int, int> StrengthThreateningObjectives;

		public TeamCentreCache TeamCentreCache;

		public List<AITeam> TeamsDefendingSecuredObjectives;

		public List<AITeam> TeamsThatCouldBeAssignedToDefensiveDuties;

		public List<AITeam> NavalTeamsGoingDefensive;

		public List<AITeam> NavalTeamsGoingOffensive;
	}

	/// <summary>
	/// Memoises team centres against the game state captured at InitialiseTurn. Each team's centre
	/// is computed once and reused until a new cache is built.
	/// </summary>
	private class TeamCentreCache
	{
		private readonly GameState gameState;

		private readonly Dictionary<AITeam, Hex> teamCentres;

		public TeamCentreCache(int teamCount, GameState gameState)
		{
			this.gameState = gameState;
			teamCentres = new Dictionary<AITeam, Hex>(teamCount);
		}

		public Hex GetTeamCentre(AITeam team)
		{
			if (!teamCentres.TryGetValue(team, out var value))
			{
				value = GoToHex.GetTeamCentre(team, gameState);
				teamCentres[team] = value;
			}
			return value;
		}
	}
}
