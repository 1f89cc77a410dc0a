using System.Collections.Generic;
using Action = ActionsNamespace.Action;

public class MinimisingStateTree
{
    private const int EnemySearchRange = 20;

    private AITeam team;
    private SimulatedGameState rootState;
    private SimulatedGameState maximisingState;
    private double targetScoreDrop;
    private int withholdStateDepth;

    public MinimisingStateTree(AITeam team, SimulatedGameState rootState, double targetScoreDrop, SimulatedGameState maximisingState, int withholdStateDepth)
    {
        this.team = team;
        this.rootState = rootState;
        this.targetScoreDrop = targetScoreDrop;
        this.maximisingState = maximisingState;
        this.withholdStateDepth = withholdStateDepth;
    }

    public SimulatedGameState Build(out int states)
    {
        states = 0;
        AITask task = team.GetTask(maximisingState);
        if (task == null || !task.HasAntiSubTasks())
        {
            return null;
        }
        int maxStates = task.MaxMinStates();
        int maxDepth = 1 + withholdStateDepth;
        double startValue = task.EvaluateMinimisingStateValue(rootState, rootState);
        double currentValue = startValue;
        SimulatedGameState currentState = rootState;
        SimulatedGameState worstState = null;
        for (int depth = 0; depth < maxDepth && states < maxStates; depth++)
        {
            List<Unit> enemies = team.GetEnemies(currentState, EnemySearchRange);
            SimulatedGameState bestState = null;
            double bestValue = currentValue;
            for (int i = 0; i < enemies.Count && states < maxStates; i++)
            {
                double bestUnitHeuristic;
                List<Action> actions = task.GetPossibleEnemyActions(enemies[i], currentState, out bestUnitHeuristic);
                for (int j = 0; j < actions.Count && states < maxStates; j++)
                {
                    SimulatedGameState newState = new SimulatedGameState(currentState);
                    actions[j].Perform(newState);
                    newState.SetLastAction(actions[j]);
                    states++;
                    double value = task.EvaluateMinimisingStateValue(newState, rootState);
                    if (value < bestValue)
                    {
                        bestValue = value;
                        bestState = newState;
                    }
                }
            }
            if (bestState == null)
            {
                break;
            }
            currentState = bestState;
            currentValue = bestValue;
            worstState = bestState;
            if (!double.IsInfinity(targetScoreDrop) && startValue - currentValue >= targetScoreDrop)
            {
                break;
            }
        }
        return worstState;
    }

    public void CleanUpForGc()
    {
        team = null;
        rootState = null;
        maximisingState = null;
    }
}
