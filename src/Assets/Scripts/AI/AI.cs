/*
 * Central static hub for the computer player. It keeps the list of AITeam objects and starts an
 * alliance's turn by building an AllianceAI and calling its MakeTurn. It also tracks worker
 * threads so they can be capped, counted and aborted. Thread bookkeeping shares counterLock across
 * IncrementThreadCount, DecrementThreadCount and Stop. Progress values share aiProgressLock
 * between the setters and GetUncappedAIProgressPercent, which moves a displayed percentage toward
 * the reported one on each call. The three animation flags exclude each other, and the class also
 * decides whether this client should run the AI at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class AI
{
    public const int MemoryLengthIntoFoW = 2;
    public static bool useThreads = true;
    public static bool loggingEnabled = false;
    public static List<AITeam> teams = new List<AITeam>();
    public static int nonIdleTeamCount = 0;

    /// <summary>
    /// Cap used by CanStartNewThread against threadCounter.
    /// </summary>
    private static int maxThreads = 15;
    private static readonly object counterLock = new object();
    private static readonly List<Thread> ThreadList = new List<Thread>();
    private static bool _interruptDuringAnimations;
    private static bool _interruptDuringLowFPSAnimations;
    private static bool _throttleDuringAnimations;
    private static readonly object aiProgressLock = new object();
    private static int threadCounter;
    private static int aiProgressPercent;
    private static int aiTeamProgressPercent;
    public static string aiProgressString = GeneralUI.emptyString;
    public static bool aiProgressExecuting = false;
    /// <summary>
    /// Smoothed percentage shown to the player. Each call of GetUncappedAIProgressPercent can only
    /// raise it by a deltaTime-scaled step. Only SetAIProgressPercent sets it back to 0.
    /// </summary>
    private static double publicAIProgressPercent;
    public static Alliance AIAlliance;
    public static bool running = false;
    private static bool aiPaused;
    public static bool neverRun = true;

    public static bool disabled = false;
    public static int phaseCounter = -1;
    public static int statesWithIdsCounter = 0;

    /// <summary>
    /// Setting this to true clears the other two animation flags, so at most one is on. Setting it
    /// to false leaves the others unchanged. The nested setters get false, so they do not recurse
    /// further.
    /// </summary>
    public static bool interruptDuringAnimations
    {
        get { return _interruptDuringAnimations; }
        set
        {
            _interruptDuringAnimations = value;
            if (value)
            {
                throttleDuringAnimations = false;
                interruptDuringLowFPSAnimations = false;
            }
        }
    }

    public static bool interruptDuringLowFPSAnimations
    {
        get { return _interruptDuringLowFPSAnimations; }
        set
        {
            _interruptDuringLowFPSAnimations = value;
            if (value)
            {
                throttleDuringAnimations = false;
                interruptDuringAnimations = false;
            }
        }
    }

    public static bool throttleDuringAnimations
    {
        get { return _throttleDuringAnimations; }
        set
        {
            _throttleDuringAnimations = value;
            if (value)
            {
                interruptDuringLowFPSAnimations = false;
                interruptDuringAnimations = false;
            }
        }
    }

    public static Dictionary<int, TaskReassignmentController> TaskReassignmentControllers { get; set; }

    public static bool IsSkirmish()
    {
        return App.game.scenario.skirmishMap != null;
    }

    public static AITeam AddTeam()
    {
        return AddAndReturnTeam();
    }

    public static AITeam AddAndReturnTeam()
    {
        // The new team's id is the list length before the add, so ids run 0, 1, 2 in creation
        // order. After RemoveTeam shrinks the list, a new team can get an id already held by a
        // remaining team, and GetAiTeamById returns the first match.
        var temp = new AITeam(teams.Count);
        teams.Add(temp);
        return temp;
    }

    public static void RemoveTeam(AITeam team)
    {
        teams.Remove(team);
    }

    public static AITeam GetAiTeamById(int id)
    {
        for (int i = 0; i < teams.Count; i++)
        {
            if (teams[i].id == id) return teams[i];
        }
        return null;
    }

    /// <summary>
    /// Stops thread use for later turns, aborts every tracked thread and zeroes the counter, all
    /// under counterLock. ThreadList itself is not emptied here.
    /// </summary>
    public static void Stop()
    {
        lock (counterLock)
        {
            useThreads = false;
            for (int i = 0; i < ThreadList.Count; ++i)
            {
                ThreadList[i].Abort();
            }
            threadCounter = 0;
        }
    }

    public static void Init(Alliance alliance)
    {
        // Only skirmish maps get generated AI, and neutral alliances and alliance id 0 are
        // skipped. Each faction is built from its resources in the actual game state.
        if (!IsSkirmish() || alliance.neutral || alliance.id == 0) return;
        for (int i = 0; i < alliance.factions.Count; i++)
        {
            Faction faction = alliance.factions[i];
            new SkirmishAIBuilder(faction).BuildSkirmishAI(faction.State(App.game.actualGameState).resources, faction, App.game.actualGameState);
        }
    }

    public static void Clear()
    {
        teams.Clear();
    }

    public static void MakeTurn(Alliance alliance)
    {
        MakeTurn(alliance, App.game.actualGameState, true);
    }

    public static void MakeTurn(Alliance alliance, GameState gameState, bool startNewThread)
    {
        // When the AI is disabled, the turn is handed straight on. A random-seed action from the
        // clock ticks (cast to int) is queued, then an end-phase action.
        if (disabled)
        {
            ActionManager.AddAction(new ActionsNamespace.RandomSeedAction((int) DateTime.Now.Ticks));
            ActionManager.AddAction(new ActionsNamespace.EndPhaseAction());
            return;
        }

        // Records the alliance being processed and marks the AI as running before
        // AllianceAI.MakeTurn starts, possibly on a new thread.
        AIAlliance = alliance;

        AllianceAI ai = new AllianceAI(alliance);
        ai.SetAlliance(alliance);
        running = true;
        ai.MakeTurn(gameState, startNewThread);
    }

    public static void IncrementThreadCount(Thread thread)
    {
        lock (counterLock)
        {
            ThreadList.Add(thread);
            ++threadCounter;
        }
    }

    public static void DecrementThreadCount(Thread thread)
    {
        lock (counterLock)
        {
            ThreadList.Remove(thread);
            --threadCounter;
        }
    }

    public static bool CanStartNewThread()
    {
        // Returns true while fewer than maxThreads (15) threads are registered.
        return threadCounter < maxThreads;
    }

    public static void SetAIProgressPercent(int percent)
    {
        lock (aiProgressLock)
        {
            // A jump from 100 to 0 marks a fresh AI run, so the displayed value restarts at 0. Any
            // other update leaves the displayed value where it is.
            if (percent == 0 && aiProgressPercent == 100)
            {
                publicAIProgressPercent = 0;
            }
            aiProgressPercent = percent;
        }
    }

    public static void SetAITeamProgressPercent(int percent)
    {
        lock (aiProgressLock)
        {
            aiTeamProgressPercent = percent;
        }
    }

    public static int GetAIProgressPercent()
    {
        int output = GetUncappedAIProgressPercent();
        if (output > 100) output = 100;
        return output;
    }

    public static int CalculatedPhaseCounter(int turn, int id)
    {
        // Gives a phase number of turn*100 plus the alliance's offset from the starting alliance.
        // Adding Count before the modulo keeps the offset non-negative when id is below the
        // starting id. Example: 3 alliances, starting id 1, turn 4, id 0 gives (0-1+3)%3 = 2, so
        // the result is 402.
        return (turn*100) +
               ((id - App.game.scenario.startingAlliance.id + App.game.scenario.alliances.Count)%
                App.game.scenario.alliances.Count);
    }

    public static void MarkAIAsPaused()
    {
        if (!aiPaused)
        {
            // Only the flag changes; nothing else here reacts to it.
            aiPaused = true;
        }
    }

    public static void MarkAIAsRunning()
    {
        if (aiPaused)
        {
            aiPaused = false;
        }
    }

    public static int GetUncappedAIProgressPercent()
    {
        lock (aiProgressLock)
        {
            int goalAIProgressPercent = 100;

            goalAIProgressPercent = aiProgressPercent;
            // The goal never drops below 30, so the display keeps climbing toward at least 30%
            // even before any progress is reported.
            if (goalAIProgressPercent < 30) goalAIProgressPercent = 30;

            // While a visible action is animating, the first call switches the label to
            // "executing" and forces a generation-0 collection. If the goal is still below 69, the
            // display is frozen at its current value.
            if (ActionManager.IsPlayingVisibleAction())
            {
                if (!aiProgressExecuting)
                {
                    aiProgressString = "executing";
                    aiProgressExecuting = true;

                    // Collect Garbage
                    GC.Collect(0, GCCollectionMode.Forced); // gen0GC
                }
                if (goalAIProgressPercent < 69)
                    return Convert.ToInt32(publicAIProgressPercent);
            }
            else
            {
                // Once no visible action plays, the label returns to "default" and the flag is
                // cleared so the next animation triggers the branch above again.
                if (aiProgressExecuting)
                {
                    aiProgressExecuting = false;
                    aiProgressString = "default";
                }
            }

            // Step size per call depends on the gap between goal and display: 5, 1, 0.25 or 0.1
            // units per second of deltaTime. Example: goal 80, display 35, gap 45, so it adds
            // 5*deltaTime, about 0.083 at 60 frames per second. A negative gap still adds, so the
            // display can pass the goal and exceed 100, which GetAIProgressPercent caps.
            if (goalAIProgressPercent - publicAIProgressPercent < 0)
            {
                publicAIProgressPercent += Time.deltaTime*0.1;
            }
            else if (goalAIProgressPercent - publicAIProgressPercent < 10)
            {
                publicAIProgressPercent += Time.deltaTime*0.25;
            }
            else if (goalAIProgressPercent - publicAIProgressPercent < 40)
            {
                publicAIProgressPercent += Time.deltaTime*1;
            }
            else
            {
                publicAIProgressPercent += Time.deltaTime*5;
            }

            // Convert.ToInt32 rounds the double to the nearest integer, with halves going to the
            // even neighbour.
            return Convert.ToInt32(publicAIProgressPercent);
        }
    }

    public static bool CheckRunAI(Alliance alliance)
    {
        // Recordings never run the AI. Single-player games always do. TCP games run it only on the
        // hosting client.
        if (App.game.fileType == Game.types.recording)
        {
            return false;
        }
        if (App.game.gameType == App.gameTypes.SP)
        {
            return true;
        }
        if (App.game.gameType == App.gameTypes.TCP)
        {
            if (App.tcpip.hosting) return true;
            return false;
        }
        // For other game types, the AI runs only outside replay mode, and only on the client whose
        // player alliance is the next human alliance after this one.
        if (Replay.mode == Replay.modes.inactive
            && alliance.GetNextHumanAlliance(App.game.scenario).id == App.game.scenario.playerAlliance.id)
        {
            return true;
        }
        return false;
    }

    public static double AggressionPercentageToDouble(double aggressionModifier)
    {
        // Exponential mapping of an aggression percentage: 0 gives 1/50 = 0.02, 50 gives 1, and
        // 100 gives 50.
        return Math.Pow(50.0, aggressionModifier/50.0)/50.0;
    }

    public static double AggressionPercentageToDeathPenaltyWeight(double aggressionModifier)
    {
        // Linear mapping: aggression 0 gives weight 2, 50 gives 1, and 100 gives 0.
        return 2 - aggressionModifier/50.0;
    }
}
