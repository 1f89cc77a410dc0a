/*
 * Groups one list of subtasks that drive a team's own play and a second list of anti-subtasks used
 * for the minimising side. Subtasks get the task's team when they are added or when SetTeam runs,
 * are initialised together at each phase start, and are consulted in list order to filter and
 * score each unit's legal actions. Preliminary and closing actions are gathered against a
 * SimulatedGameState, so each subtask sees the effects of earlier subtasks' actions. A final state
 * value comes from ending phases on a simulated state, building a MinimisingStateTree from there,
 * and summing the own subtasks' values for the state it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActionsNamespace;
using Action = ActionsNamespace.Action;
using AITasks;
using UnityEngine;

public abstract class AITask
{
    //The AI team performing this task
    protected AITeam team;
    //The type of the task
    public AITasks.AITaskType type;
    //The types of team that can use this task
    protected List<App.categories> ValidCategories;
    /// <summary>
    /// Order matters: subclasses reach particular subtasks by index, and AddSubTask always appends
    /// to the end.
    /// </summary>
    protected List<AITasks.SubTask> subTasks = new List<AITasks.SubTask>();
    //AntiTask, the tasks the AI does when minimising
    protected List<AITasks.SubTask> antiSubTasks = new List<AITasks.SubTask>();
    public AITask(AITeam team, AITaskType type, List<App.categories> categories)
    {
        this.team = team;
        this.type = type;
        ValidCategories = categories;
    }

    public bool IsValidForCategory(App.categories category)
    {
        // A null list accepts any category, so the error branch in InitialisePhase only reads
        // ValidCategories.Count when the list exists.
        return ValidCategories == null || ValidCategories.Contains(category);
    }

    /// <summary>
    /// Virtual defaults, 3000 here and 300 in MaxMinStates, that subclasses can override.
    /// </summary>
    public virtual int MaxStates()
    {
        return 3000;
    }

    public virtual int MaxMinStates()
    {
        return 300;
    }

    public bool HasAntiSubTasks()
    {
        return antiSubTasks != null && antiSubTasks.Count > 0;
    }

    public void SetTeam(AITeam team)
    {
        // Both lists are re-pointed so that no subtask keeps working for the previous team.
        this.team = team;
        for (int i = 0; i < subTasks.Count; i++)
        {
            subTasks[i].SetTeam(team);
        }
        for (int i = 0; i < antiSubTasks.Count; i++)
        {
            antiSubTasks[i].SetTeam(team);
        }
    }

    //***GENERAL SUBTASK FUNCTIONS***

    public void AddSubTask(AITasks.SubTask task)
    {
        // The subtask gets the task's current team before it joins the list; later team changes
        // reach it through SetTeam.
        task.SetTeam(team);
        subTasks.Add(task);
    }

    public void AddAntiSubTask(AITasks.SubTask task)
    {
        task.SetTeam(team);
        antiSubTasks.Add(task);
    }

    //***EDITOR FUNCTIONS***

    public virtual AITask EditorUI(int x, int y, int height, TriggerEffect selectedEffect, ref float scrollPos)
    {
        return this;
    }

    //***EXECUTION FUNCTIONS***

    public virtual void InitialisePhase(GameState gameState)
    {
        // A team of the wrong category is only logged, and initialisation still goes ahead for
        // both lists.
        if (!IsValidForCategory(team.category))
        {
            List<string> validCategories = new List<string>(ValidCategories.Count);
            for (int i = 0; i < ValidCategories.Count; i++)
            {
                validCategories.Add(ValidCategories[i].ToString());
            }
            Debug.LogError(String.Format("Task of type {0} has a team of type {1}. Only teams of type {2} are allowed to have this task.", this.GetType().Name, team.category, string.Join(",", validCategories.ToArray())));
        }
        for (int i = 0; i < subTasks.Count; i++)
        {
            subTasks[i].Initialise(gameState);
        }
        for (int i = 0; i < antiSubTasks.Count; i++)
        {
            antiSubTasks[i].Initialise(gameState);
        }
    }

    public List<Action> GetPreliminaryActions(GameState gameState, Unit unit)
    {
        // Actions are performed on a new SimulatedGameState built from gameState, so each later
        // subtask is asked against a state that already includes earlier subtasks' actions.
        SimulatedGameState newGameState = new SimulatedGameState(gameState);
        List<Action> preliminaryActions = null;
        for (int i = 0; i < subTasks.Count; i++)
        {
            List<Action> actions = subTasks[i].GetPreliminaryActions(newGameState, unit);
            if (actions != null && actions.Count > 0)
            {
                // The first non-empty list becomes the result object itself, so later subtasks'
                // actions are appended into that same list; null is returned when no subtask
                // offers any.
                if (preliminaryActions == null)
                {
                    preliminaryActions = actions;
                }
                else
                {
                    preliminaryActions.AddRange(actions);
                }
                for (int j = 0; j < actions.Count; j++)
                {
                    actions[j].Perform(newGameState);
                }
            }
        }
        return preliminaryActions;
    }

    public List<Action> GetClosingActions(GameState gameState, Unit unit)
    {
        // Same pattern as GetPreliminaryActions, except each batch is performed before it is
        // merged; the result list is the same either way.
        gameState = new SimulatedGameState(gameState);
        List<Action> closingActions = null;
        for (int i = 0; i < subTasks.Count; i++)
        {
            List<Action> actions = subTasks[i].GetClosingActions(gameState, unit);
            if (actions != null && actions.Count > 0)
            {
                for (int j = 0; j < actions.Count; j++)
                {
                    actions[j].Perform(gameState);
                }
                if (closingActions == null)
                {
                    closingActions = actions;
                }
                else
                {
                    closingActions.AddRange(actions);
                }
            }
        }
        return closingActions;
    }

    public List<ActionsNamespace.Action> GetPossibleActions(Unit unit, GameState gameState, out double bestUnitHeuristic)
    {
        // Own turn uses subTasks and maximises, while GetPossibleEnemyActions uses antiSubTasks
        // and minimises.
        return GetGenericPossibleActions(unit, gameState, out bestUnitHeuristic, subTasks, false);
    }

    public List<ActionsNamespace.Action> GetPossibleEnemyActions(Unit unit, GameState gameState, out double bestUnitHeuristic)
    {
        return GetGenericPossibleActions(unit, gameState, out bestUnitHeuristic, antiSubTasks, true);
    }

    public static List<ActionsNamespace.Action> GetGenericPossibleActions(Unit unit, GameState gameState, out double bestUnitHeuristic, List<AITasks.SubTask> subTasks, bool minimising)
    {
        List<ActionsNamespace.Action> possibleActions = new List<ActionsNamespace.Action>();
        // Units outside the alliance whose turn it is in this state get no actions and a heuristic
        // of 0.
        if (unit.alliance.id != App.game.scenario.State(gameState).currentAlliance.id)
        {
            bestUnitHeuristic = 0;
            return possibleActions;
        }

        // Start from the worst possible value so that the first added action always replaces it.
        if (minimising)
        {
            bestUnitHeuristic = double.PositiveInfinity;
        }
        else
        {
            bestUnitHeuristic = double.NegativeInfinity;
        }
        bool heuristicSet = false;

        List<ActionsNamespace.Action> allActions = ActionManager.GetAllPossibleActions(unit, gameState);
        List<ActionsNamespace.Action> potentialActions = new List<ActionsNamespace.Action>(allActions.Count / 2);
        List<AITasks.SubTask> localSubTasks = new List<AITasks.SubTask>(subTasks.Count);

        List<ActionsNamespace.Action> ignoredActions = null;

        if (allActions.Count > 0)
        {
            for (int i = 0; i < subTasks.Count; i++)
            {
                // Filtering and scoring below use the objects returned by GetAndCheckLocalCopy,
                // one per subtask and in the same order.
                localSubTasks.Add(subTasks[i].GetAndCheckLocalCopy());
            }
            for (int i = 0; i < allActions.Count; i++)
            {
                bool addToPotential = true;

                ActionsNamespace.Action lastAction = null;
                if (gameState is SimulatedGameState)
                {
                    lastAction = ((SimulatedGameState)gameState).GetLastAction();
                }

                // An action is dropped if any subtask constrains it.
                for (int j = 0; j < subTasks.Count; j++)
                {
                    if (localSubTasks[j].IsConstrainedAction(allActions[i], gameState))
                    {
                        addToPotential = false;
                    }
                }
                // An AI-priority action is dropped when the previous simulated action was not a
                // priority action, judged in the parent state, so priority actions come only at
                // the root or directly after another priority action. The cast is reached only
                // when lastAction is non-null, and that needs a SimulatedGameState.
                if (addToPotential && allActions[i].IsAIPriority(gameState) && lastAction != null && !lastAction.IsAIPriority(((SimulatedGameState)gameState).parent))
                {
                    addToPotential = false;
                }
                // Actions the AI ignores are kept aside instead of being discarded, for the
                // fallback below.
                if (addToPotential && allActions[i].AIIgnore(gameState))
                {
                    addToPotential = false;
                    if (ignoredActions == null)
                    {
                        ignoredActions = new List<ActionsNamespace.Action>();
                    }
                    ignoredActions.Add(allActions[i]);
                }
                if (addToPotential)
                {
                    potentialActions.Add(allActions[i]);
                }
            }
        }
        if (potentialActions.Count > 0)
        {
            GetPossibleMovesForTasks(unit, gameState, ref bestUnitHeuristic, minimising, possibleActions, ref heuristicSet, potentialActions, localSubTasks);
            // Fallback when fewer than 5 actions were accepted: up to the first 5 ignored actions
            // are scored too. For example, 2 accepted and 8 ignored means ignored[0..4] are
            // evaluated, appending to the same list and the same running best.
            if (possibleActions.Count < 5 && ignoredActions != null && ignoredActions.Count > 0)
            {
                GetPossibleMovesForTasks(unit, gameState, ref bestUnitHeuristic, minimising, possibleActions, ref heuristicSet, ignoredActions.GetRange(0, Math.Min(5, ignoredActions.Count)), localSubTasks);
            }
        }
        else
        {
            // With no candidates the heuristic is 0 instead of being left at infinity.
            bestUnitHeuristic = 0;
        }
        // Also resets the heuristic to 0 when candidates existed but none was added.
        if (!heuristicSet)
        {
            bestUnitHeuristic = 0;
        }
        return possibleActions;
    }
        
    /// <summary>
    /// Appends each accepted candidate, or the actions needed before it, to possibleActions, and
    /// tracks the best summed subtask score over the actions added.
    /// </summary>
    private static void GetPossibleMovesForTasks(Unit unit, GameState gameState, ref double bestUnitHeuristic, bool minimising, List<ActionsNamespace.Action> possibleActions, ref bool heuristicSet, List<ActionsNamespace.Action> potentialActions, List<AITasks.SubTask> localSubTasks)
    {
        for (int j = 0; j < localSubTasks.Count; j++)
        {
            // Every subtask sees the whole candidate list before any single action is judged.
            localSubTasks[j].PreparePossibleActions(potentialActions, gameState, unit);
        }
        for (int j = 0; j < potentialActions.Count; j++)
        {
            bool add = false;
            bool addAdditionalActions = false;
            double score2 = 0;
            List<ActionsNamespace.Action> addedActions = null;
            for (int l = 0; l < localSubTasks.Count; l++)
            {
                double score;
                List<ActionsNamespace.Action> actionsNeeded;
                // A subtask accepts an action either outright or with a list of actions needed
                // first. Needed actions are collected only until some subtask accepts outright,
                // and from then on the action itself is added and the collected list is dropped.
                // For example, A accepts needing [m1] and B accepts outright, so only the action
                // is added.
                if (localSubTasks[l].IsPossibleAction(potentialActions[j], gameState, out score, out actionsNeeded))
                {
                    if (!add && actionsNeeded != null)
                    {
                        addAdditionalActions = true;
                        if (addedActions == null)
                        {
                            addedActions = new List<ActionsNamespace.Action>(actionsNeeded.Count);
                        }
                        addedActions.AddRange(actionsNeeded);
                    }
                    else
                    {
                        add = true;
                    }
                }
                // Scores from every subtask are summed, whether or not that subtask accepted.
                score2 += score;
            }
            if (add)
            {
                possibleActions.Add(potentialActions[j]);
            }
            else if (addAdditionalActions)
            {
                possibleActions.AddRange(addedActions);
            }
            if (add || addAdditionalActions)
            {
                // Only added actions count. For example, when maximising, sums of 2 and then 5 end
                // at 5. Because the starting value is infinite, any finite sum for an added action
                // sets heuristicSet.
                if (minimising)
                {
                    if (score2 < bestUnitHeuristic)
                    {
                        bestUnitHeuristic = score2;
                        heuristicSet = true;
                    }
                }
                else
                {
                    if (score2 > bestUnitHeuristic)
                    {
                        bestUnitHeuristic = score2;
                        heuristicSet = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sum of the own subtasks' values; EvaluateMinimisingStateValue does the same over
    /// antiSubTasks.
    /// </summary>
    public double EvaluateStateValue(GameState state, GameState startingState)
    {
        double value = 0;
        for (int i = 0; i < subTasks.Count; i++)
        {
            double subTaskValue = subTasks[i].EvaluateStateValue(state, startingState);
            value += subTaskValue;
        }
        return value;
    }

    public double EvaluateMinimisingStateValue(GameState state, GameState startingState)
    {
        double value = 0;
        for (int i = 0; i < antiSubTasks.Count; i++)
        {
            double subTaskValue = antiSubTasks[i].EvaluateStateValue(state, startingState);
            value += subTaskValue;
        }
        return value;
    }

    public double EvaluateFinalStateValue(SimulatedGameState state, GameState startingState, int totalStatesToEvaluate)
    {
        int totalSubTreeStates;
        // No score-drop target is used, and the sub-tree state count is discarded.
        return EvaluateFinalStateValue(state, startingState, out totalSubTreeStates, double.NegativeInfinity, totalStatesToEvaluate);
    }

    public double EvaluateFinalStateValue(SimulatedGameState state, GameState startingState, out int subTreeStates, double targetScoreDrop, int totalStatesToEvaluate)
    {
        SimulatedGameState newState = new SimulatedGameState(state);
        int withholdStateDepth = 0;
        // Small budgets give a withhold depth of round((10 - n) / n), using Math.Round's default
        // round-half-to-even: n=3 gives 2.33 and so 2, n=4 gives 1.5 and so 2, n=7 gives 0.43 and
        // so 0. For 8 or more it stays 0.
        if (totalStatesToEvaluate < 8)
        {
            int depth = 10 - totalStatesToEvaluate;
            int numberOfStates = totalStatesToEvaluate;
            withholdStateDepth = Convert.ToInt32(Math.Round(Convert.ToDouble(depth) / Convert.ToDouble(numberOfStates)));
        }

        ActionsNamespace.Action endPhaseAction = new EndPhaseAction();
        // Phases are ended on the simulated state until its current alliance satisfies
        // CanActivelyBeAttackedByAlliance, so the tree starts from that point.
        while (!AI.AIAlliance.CanActivelyBeAttackedByAlliance(newState.GetScenarioState().currentAlliance))
        {
            endPhaseAction.Perform(newState);
        }

        // Build returns the state the tree selects, and it reports the number of states it built
        // through subTreeStates.
        MinimisingStateTree tree = new MinimisingStateTree(team, newState, targetScoreDrop, state, withholdStateDepth);
        SimulatedGameState worstState = tree.Build(out subTreeStates);
        // If the tree returns nothing, the original input state is scored instead of the advanced
        // one.
        if (worstState == null)
        {
            if (AI.loggingEnabled)
            {
                Debug.Log("WorstState = null");
            }
            worstState = state;
        }

        // The chosen state is scored with the own subtasks, and only after that does the tree
        // release its data through CleanUpForGc.
        double result = EvaluateStateValue(worstState, startingState);
        tree.CleanUpForGc();
        return result;
    }

    public virtual AITask Clone(AITeam newTeam)
    {
        // Subclasses that support copying override this; the base version refuses.
        throw new NotSupportedException();
    }
}
