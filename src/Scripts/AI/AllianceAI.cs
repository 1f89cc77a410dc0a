using System;
using System.Collections.Generic;
using System.Threading;
using ActionsNamespace;
using AITasks;
using UnityEngine;
using Action = ActionsNamespace.Action;

public class AllianceAI
{
    private const int FinalStatesToEvaluate = 3;

    private Alliance alliance;
    private Thread thread;

    public AllianceAI(Alliance alliance)
    {
        this.alliance = alliance;
    }

    public void SetAlliance(Alliance alliance)
    {
        this.alliance = alliance;
    }

    public void MakeTurn(GameState gameState, bool startNewThread)
    {
        if (startNewThread && AI.useThreads && AI.CanStartNewThread())
        {
            thread = new Thread(delegate () { Run(gameState); });
            thread.IsBackground = true;
            AI.IncrementThreadCount(thread);
            thread.Start();
        }
        else
        {
            thread = null;
            Run(gameState);
        }
    }

    private void Run(GameState gameState)
    {
        bool aborted = false;
        try
        {
            AI.neverRun = false;
            AI.SetAIProgressPercent(0);
            AI.phaseCounter = AI.CalculatedPhaseCounter(App.game.scenario.State(gameState).turn, alliance.id);
            List<AITeam> teams = GetTeams(gameState);
            if (AI.IsSkirmish())
            {
                PrepareSkirmishTeams(teams, gameState);
            }
            AI.nonIdleTeamCount = 0;
            for (int i = 0; i < teams.Count; i++)
            {
                AITask task = teams[i].GetTask(gameState);
                if (task != null && task.type != AITaskType.Idle)
                {
                    AI.nonIdleTeamCount++;
                }
            }
            for (int i = 0; i < teams.Count; i++)
            {
                AI.SetAITeamProgressPercent(0);
                PlayTeam(teams[i], gameState);
                AI.SetAIProgressPercent((i + 1) * 100 / teams.Count);
            }
        }
        catch (ThreadAbortException)
        {
            aborted = true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        finally
        {
            if (thread != null)
            {
                AI.DecrementThreadCount(thread);
            }
        }
        if (!aborted)
        {
            EndPhase();
        }
    }

    private List<AITeam> GetTeams(GameState gameState)
    {
        List<AITeam> teams = new List<AITeam>();
        for (int i = 0; i < AI.teams.Count; i++)
        {
            AITeam team = AI.teams[i];
            IList<Unit> units = team.State(gameState).units;
            if (team.alliance == null && units.Count > 0)
            {
                team.alliance = units[0].faction.alliance;
            }
            if (team.alliance != null && team.alliance.id == alliance.id)
            {
                teams.Add(team);
            }
        }
        return teams;
    }

    private void PrepareSkirmishTeams(List<AITeam> teams, GameState gameState)
    {
        for (int i = 0; i < teams.Count; i++)
        {
            if (teams[i].State(gameState).units.Count > 0)
            {
                new MidGamePurchaseController().PurchaseUnits(teams[i], gameState);
            }
        }
        if (AI.TaskReassignmentControllers == null)
        {
            AI.TaskReassignmentControllers = new Dictionary<int, TaskReassignmentController>();
        }
        TaskReassignmentController controller;
        if (!AI.TaskReassignmentControllers.TryGetValue(alliance.id, out controller))
        {
            controller = new TaskReassignmentController(alliance);
            AI.TaskReassignmentControllers[alliance.id] = controller;
        }
        controller.InitialiseTurn(gameState, teams);
        controller.ReassignTasks(gameState, teams);
    }

    private void PlayTeam(AITeam team, GameState gameState)
    {
        AITask task = team.GetTask(gameState);
        if (task == null || task.type == AITaskType.Idle || team.State(gameState).units.Count == 0)
        {
            return;
        }
        team.InitialisePhase(gameState);
        task.InitialisePhase(gameState);

        List<Unit> units = new List<Unit>(team.State(gameState).units);
        for (int i = 0; i < units.Count; i++)
        {
            PerformActions(task.GetPreliminaryActions(gameState, units[i]), gameState);
        }

        int maxStates = task.MaxStates();
        int statesLeft = maxStates;
        while (statesLeft > 0)
        {
            Action action = ChooseAction(team, task, gameState, ref statesLeft);
            if (action == null)
            {
                break;
            }
            PerformAction(action, gameState);
            AI.SetAITeamProgressPercent(100 - Math.Max(0, statesLeft) * 100 / maxStates);
        }

        units = new List<Unit>(team.State(gameState).units);
        for (int i = 0; i < units.Count; i++)
        {
            PerformActions(task.GetClosingActions(gameState, units[i]), gameState);
        }
        AI.SetAITeamProgressPercent(100);
    }

    private Action ChooseAction(AITeam team, AITask task, GameState gameState, ref int statesLeft)
    {
        double currentValue = task.EvaluateStateValue(new SimulatedGameState(gameState), gameState);
        List<Action> candidates = new List<Action>(FinalStatesToEvaluate);
        List<SimulatedGameState> candidateStates = new List<SimulatedGameState>(FinalStatesToEvaluate);
        List<double> candidateValues = new List<double>(FinalStatesToEvaluate);
        IList<Unit> units = team.State(gameState).units;
        for (int i = 0; i < units.Count && statesLeft > 0; i++)
        {
            double bestUnitHeuristic;
            List<Action> actions = task.GetPossibleActions(units[i], gameState, out bestUnitHeuristic);
            for (int j = 0; j < actions.Count && statesLeft > 0; j++)
            {
                SimulatedGameState state = new SimulatedGameState(gameState);
                actions[j].Perform(state);
                state.SetLastAction(actions[j]);
                statesLeft--;
                double value = task.EvaluateStateValue(state, gameState);
                if (value <= currentValue)
                {
                    continue;
                }
                int index = 0;
                while (index < candidateValues.Count && candidateValues[index] >= value)
                {
                    index++;
                }
                if (index < FinalStatesToEvaluate)
                {
                    candidates.Insert(index, actions[j]);
                    candidateStates.Insert(index, state);
                    candidateValues.Insert(index, value);
                    if (candidates.Count > FinalStatesToEvaluate)
                    {
                        candidates.RemoveAt(FinalStatesToEvaluate);
                        candidateStates.RemoveAt(FinalStatesToEvaluate);
                        candidateValues.RemoveAt(FinalStatesToEvaluate);
                    }
                }
            }
        }
        if (candidates.Count <= 1 || !CanBeAttacked())
        {
            return candidates.Count > 0 ? candidates[0] : null;
        }
        Action bestAction = null;
        double bestValue = double.NegativeInfinity;
        for (int i = 0; i < candidates.Count; i++)
        {
            int subTreeStates;
            double value = task.EvaluateFinalStateValue(candidateStates[i], gameState, out subTreeStates, double.NegativeInfinity, candidates.Count);
            statesLeft -= subTreeStates;
            if (AI.loggingEnabled)
            {
                Debug.Log(string.Format("AI team {0}: {1} scores {2} ({3} after enemy reply)", team.id, candidates[i].Type(), candidateValues[i], value));
            }
            if (value > bestValue)
            {
                bestValue = value;
                bestAction = candidates[i];
            }
        }
        return bestAction;
    }

    private bool CanBeAttacked()
    {
        for (int i = 0; i < App.game.scenario.alliances.Count; i++)
        {
            if (alliance.CanActivelyBeAttackedByAlliance(App.game.scenario.alliances[i]))
            {
                return true;
            }
        }
        return false;
    }

    private void PerformActions(List<Action> actions, GameState gameState)
    {
        if (actions == null)
        {
            return;
        }
        for (int i = 0; i < actions.Count; i++)
        {
            PerformAction(actions[i], gameState);
        }
    }

    private void PerformAction(Action action, GameState gameState)
    {
        if (thread != null)
        {
            while (AI.interruptDuringAnimations && ActionManager.IsPlayingVisibleAction())
            {
                AI.MarkAIAsPaused();
                Thread.Sleep(10);
            }
            AI.MarkAIAsRunning();
        }
        ActionManager.PerformOrCommitActionInMainThread(action, gameState);
        if (thread != null && !gameState.IsSimulated())
        {
            while (ActionManager.HasNextAction())
            {
                Thread.Sleep(5);
            }
        }
    }

    private void EndPhase()
    {
        AI.running = false;
        AI.SetAIProgressPercent(100);
        ActionManager.InvokeActionInMainThread(delegate
        {
            ActionManager.AddAction(new RandomSeedAction((int)DateTime.Now.Ticks));
            ActionManager.AddAction(new EndPhaseAction());
        }, false);
    }
}
