/*
 * Stores an order for one AI team as a flat list of integers and turns it back into a live task.
 * In the editor, EditorUI lets the user step through teams and task types. When the chosen type
 * differs from the panel's working task, it resets ints to -1 placeholders. It then lets the
 * shared AI settings panel edit the task and writes the task's settings back into ints at fixed
 * offsets for each type. At run time, Execute finds the team named in ints[0] and gives it the
 * task that GetAITaskFromData rebuilds from those same offsets, so the two methods must agree on
 * every layout. Throughout, -1 marks an empty slot that the reader skips or treats as null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ints[0] holds the AI team id and ints[1] the task selector; everything from ints[2] on is laid
/// out differently for each selector.
/// </summary>
public class TE_AITeamSetup : TriggerEffect {


    /// <summary>
    /// The given list is kept by reference, so later edits through this effect, including the
    /// aggression clamping in GetAITaskFromData, also change the caller's list.
    /// </summary>
    public TE_AITeamSetup(int id, List<int> ints)
    {
        this.id = id;
        type = TriggerEffectType.AITeamSetup;
        this.ints = ints;
    }

    public override TriggerEffect Clone()
    {
        // ints is copied, so editing or decoding the clone leaves this effect's list alone; the
        // clone also gets a fresh id from GetNextId.
        TE_AITeamSetup clone = new TE_AITeamSetup(GetNextId(), new List<int>(ints));
        return clone;
    }

    public override void Execute(Trigger parent)
    {
        GameState state = App.game.actualGameState;
        // If no team has id ints[0], the effect returns without changing anything.
        AITeam team = AI.GetAiTeamById(ints[0]);
        if (team == null)
            return;
        // The task is rebuilt from ints each time this runs, so every firing hands the team a new
        // task object.
        team.SetTask(GetAITaskFromData(team), App.game.actualGameState);
    }


    /// <summary>
    /// Checks ints[1] against each known selector in turn; the branches are separate if statements,
    /// and a selector that none of them matches leaves the result null. Several branches write
    /// clamped aggression values back into ints, so decoding can change the stored data.
    /// </summary>
    public AITask GetAITaskFromData(AITeam team)
    {
        GameState state = App.game.actualGameState;
        int taskId = ints[1];
        AITask aiTask = null;
        if (taskId == 1)
        {
            aiTask = new IdleTask(team);
        }
        if (taskId == 2)
        {
            Hex target = null;
            // ints[2] is the target hex id; -1 leaves the target null.
            if (ints[2] != -1)
                target = Map.GetHexById(ints[2]);
            Hex disembarkTarget = null;
            // The Count checks let shorter lists, without the disembark or aggression slots, still
            // decode; absent slots keep their defaults.
            if (ints.Count > 3 && ints[3] != -1)
                disembarkTarget = Map.GetHexById(ints[3]);
            // Aggression is 1 when the list has no slot for it. An explicit -1 in the slot becomes
            // 50, and values above 100 are capped: a stored 140 becomes 100 in both the task and
            // ints[4].
            double aggression = 1;
            if (ints.Count > 4)
            {
                if (ints[4] == -1)
                    ints[4] = 50;
                else if (ints[4] > 100)
                    ints[4] = 100;
                aggression = ints[4];
            }
            aiTask = new CaptureHexTask(team, target, false, disembarkTarget, aggression);
        }
        // Uses the same hex and disembark slots as selector 2, but reads no aggression slot.
        if (taskId == 13)
        {
            Hex target = null;
            if (ints[2] != -1)
                target = Map.GetHexById(ints[2]);
            Hex disembarkTarget = null;
            if (ints.Count > 3 && ints[3] != -1)
                disembarkTarget = Map.GetHexById(ints[3]);
            aiTask = new MoveToHexTask(team, target, disembarkTarget);
        }
        if (taskId == 3)
        {
            // Layout: ints[2] is the target hex, ints[3] the defensive range, ints[4..18] up to 15
            // defensive hex ids and ints[19] a unit id, so the list needs at least 20 entries.
            List<Hex> defensivePoints = new List<Hex>();
            Hex target = Map.GetHexById(ints[2]);
            // When a unit is found by id ints[19], it takes precedence: the hex and defensive
            // points are still gathered but are not passed to the task.
            Unit targetUnit = App.game.scenario.GetUnitById(ints[19], state);
            for (int i = 0; i < 15; i++)
            {
                // Empty slots are skipped, so the point list can hold fewer than 15 hexes.
                if (ints[4 + i] != -1)
                {
                    defensivePoints.Add(Map.GetHexById(ints[4 + i]));
                }
            }
            if (targetUnit != null)
            {

                aiTask = new DefendHexTask(team, targetUnit, ints[3]);
            }
            else
            {

                aiTask = new DefendHexTask(team, target, null, ints[3], defensivePoints);
            }
        }
        // ints[2] is the follow range and ints[3] the aggression slot, with the same rule that
        // turns -1 into 50 and caps values at 100.
        if (taskId == 4)
        {
            double aggression = 1;
            if (ints.Count > 3)
            {
                if (ints[3] == -1)
                    ints[3] = 50;
                else if (ints[3] > 100)
                    ints[3] = 100;
                aggression = ints[3];

            }
            aiTask = new AttackNearestTask(team, true, aggression);
            ((AttackNearestTask)aiTask).SetFollowRange(ints[2]);
        }
        // ints[2] is the target hex (-1 for none) and ints[3] the aggression slot.
        if (taskId == 5)
        {
            double aggression = 1;
            if (ints.Count > 3)
            {
                if (ints[3] == -1)
                    ints[3] = 50;
                else if (ints[3] > 100)
                    ints[3] = 100;
                aggression = ints[3];
            }
            Hex target = null;
            if (ints[2] != -1)
                target = Map.GetHexById(ints[2]);
            aiTask = new CaptureHexNavalTask(team, target, aggression);
        }
        // Uses the same 20-slot layout as selector 3, decoded into the naval defend task.
        if (taskId == 6)
        {
            List<Hex> defensivePoints = new List<Hex>();
            Hex target = Map.GetHexById(ints[2]);
            Unit targetUnit = App.game.scenario.GetUnitById(ints[19], state);
            int range = ints[3];
            for (int i = 0; i < 15; i++)
            {
                if (ints[4 + i] != -1)
                {
                    defensivePoints.Add(Map.GetHexById(ints[4 + i]));
                }
            }
            if (targetUnit != null)
            {

                aiTask = new DefendHexNavalTask(team, targetUnit, range);
            }
            else
            {

                aiTask = new DefendHexNavalTask(team, target, null, range, defensivePoints);
            }
        }
        // Variable-length layout: ints[2] is the follow range and ints[3] a count n of unit-class
        // slots at ints[4..3+n], followed by aggression at ints[4+n]. With n = 2, the classes sit
        // at 4 and 5 and aggression at 6.
        if (taskId == 7)
        {
            aiTask = new AttackNearestNavalTask(team, true);
            ((AttackNearestNavalTask)aiTask).SetFollowRange(ints[2]);
            int count = ints[3];
            for (int i = 0; i < count; i++)
            {
                if (ints[4 + i] != -1)
                    ((AttackNearestNavalTask)aiTask).AddTargetUnitClass(ints[4 + i]);
            }
            double aggression = 1;
            // Aggression is applied with SetAggressionModifier after construction, and stays 1 if
            // the list ends before the slot that follows the classes.
            if (ints.Count > 4 + count)
            {
                if (ints[4 + count] == -1)
                    ints[4 + count] = 50;
                else if (ints[4 + count] > 100)
                    ints[4 + count] = 100;
                aggression = ints[4 + count];
            }
            ((AttackNearestNavalTask)aiTask).SetAggressionModifier(aggression);
        }
        if (taskId == 8)
        {
            aiTask = new StaticDefenceTask(team);
        }
        // Layout: ints[2] is the refuel hex, ints[3] the refuel carrier unit and ints[4] the
        // patrol count p, with patrol hexes at 5..4+p. The target-class count t is at 5+p, classes
        // start at 6+p, the passive flag is at 6+p+t and aggression at 7+p+t. With p = 3 and t =
        // 1: the class count is at 8, the class at 9, the flag at 10 and aggression at 11.
        if (taskId == 9)
        {
            List<Hex> patrolPoints = new List<Hex>();
            int patrolCount = ints[4];
            for (int i = 0; i < patrolCount; i++)
            {
                if (ints[5 + i] != -1)
                    patrolPoints.Add(Map.GetHexById(ints[5 + i]));
            }
            List<int> targetTypes = new List<int>();
            int targetCount = ints[5 + patrolCount];
            for (int i = 0; i < targetCount; i++)
            {
                if (ints[6 + patrolCount + i] != -1)
                {

                    targetTypes.Add(ints[6 + patrolCount + i]);
                }
            }
            // Only a stored 1 makes the patrol passive, and a passive patrol drops any target
            // classes read above.
            bool passive = ints[6 + patrolCount + targetCount] == 1 ? true : false;
            if (passive)
                targetTypes = new List<int>();
            double aggression = 1;
            if (ints.Count > 7 + patrolCount + targetCount)
            {
                if (ints[7 + patrolCount + targetCount] == -1)
                    ints[7 + patrolCount + targetCount] = 50;
                else if (ints[7 + patrolCount + targetCount] > 100)
                    ints[7 + patrolCount + targetCount] = 100;
                aggression = ints[7 + patrolCount + targetCount];
            }
            aiTask = new AirPatrolTask(team, patrolPoints, 0, targetTypes, null, null, passive, aggression);
            // Refuel settings are applied after construction; -1 in either slot leaves them unset.
            if (ints[2] != -1)
                ((AirPatrolTask)aiTask).SetPreferredRefuelHex(Map.GetHexById(ints[2]));
            if (ints[3] != -1)
                ((AirPatrolTask)aiTask).SetPreferredRefuelCarrier(App.game.scenario.GetUnitById(ints[3], App.game.actualGameState));
        }
        // Layout: ints[2] is the refuel hex, ints[3] the refuel carrier, ints[4] the follow range
        // and ints[5] the class count n, with classes at 6..5+n and aggression at 6+n.
        if (taskId == 11)
        {
            aiTask = new AirAttackNearestTask(team, false, null, null, new List<int>());
            if (ints[2] != -1)
                ((AirAttackNearestTask)aiTask).SetPreferredRefuelHex(Map.GetHexById(ints[2]));
            if (ints[3] != -1)
                ((AirAttackNearestTask)aiTask).SetPreferredRefuelCarrier(App.game.scenario.GetUnitById(ints[3], App.game.actualGameState));
            ((AirAttackNearestTask)aiTask).SetFollowRange(ints[4]);
            int count = ints[5];
            for (int i = 0; i < count; i++)
            {
                if (ints[6 + i] != -1)
                    ((AirAttackNearestTask)aiTask).AddTargetUnitClass(ints[6 + i]);
            }
            double aggression = 1;
            if (ints.Count > 6 + count)
            {
                if (ints[6 + count] == -1)
                    ints[6 + count] = 50;
                else if (ints[6 + count] > 100)
                    ints[6 + count] = 100;
                aggression = ints[6 + count];
            }
            ((AirAttackNearestTask)aiTask).SetAggressionModifier(aggression);
        }
        // Layout: ints[2] is the refuel hex, ints[3] the refuel carrier, ints[4] the target hex,
        // ints[5] the defensive range and ints[6] the target unit. A found unit takes precedence
        // over the hex, and the point list handed over here is the new empty one.
        if (taskId == 10)
        {
            List<Hex> defensivePoints = new List<Hex>();
            Hex target = ints[4] != -1 ? Map.GetHexById(ints[4]) : null;
            Unit targetUnit = App.game.scenario.GetUnitById(ints[6], state);
            if (targetUnit != null)
            {
                aiTask = new AirDefendHexTask(team, targetUnit, ints[5], null, null);


            }
            else
            {
                aiTask = new AirDefendHexTask(team, target, defensivePoints, ints[5], null, null);

            }
            if (ints[2] != -1)
                ((AirDefendHexTask)aiTask).SetPreferredRefuelHex(Map.GetHexById(ints[2]));
            if (ints[3] != -1)
                ((AirDefendHexTask)aiTask).SetPreferredRefuelCarrier(App.game.scenario.GetUnitById(ints[3], App.game.actualGameState));
        }
        if (taskId == 14)
        {
            // Only the refuel slots ints[2] and ints[3] are read for this task.
            aiTask = new AirReturnToBaseTask(team, null, null);
            if (ints[2] != -1)
                ((AirReturnToBaseTask)aiTask).SetPreferredRefuelHex(Map.GetHexById(ints[2]));
            if (ints[3] != -1)
                ((AirReturnToBaseTask)aiTask).SetPreferredRefuelCarrier(App.game.scenario.GetUnitById(ints[3], App.game.actualGameState));
        }
        if (taskId == 15)
        {
            aiTask = new ExitMapTask(team);
        }
        // Layout: ints[2] is the range and ints[3] the pair count n, followed by n key/hex-id
        // pairs from ints[4]. Pair i sits at 4+2i and 5+2i, so with n = 2 the entries are 4/5 and
        // 6/7. Dictionary.Add throws on a repeated key.
        if (taskId == 16)
        {
            int range = ints[2];
            Dictionary<int, Hex> hexes = new Dictionary<int, Hex>();
            int count = ints[3];
            for (int i = 0; i < count; i++)
            {
                hexes.Add(ints[4 + i * 2], Map.GetHexById(ints[5 + i * 2]));
            }
            aiTask = new DefendStartingPositions(team, hexes, range);

        }
        return aiTask;
    }

    /// <summary>
    /// Draws the team and task selectors, keeps panel.triggerTask in step with ints[1], hands the
    /// task-specific fields to the AI settings panel, then writes the task back into ints.
    /// GUI.Button returns true only on the pass that sees the click, so each step adjusts state by
    /// at most one step per pass.
    /// </summary>
    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        // A team id that matches no current team is replaced by the first team's id, so the label
        // below has a team to show.
        if (AI.teams.Count > 0 && AI.GetAiTeamById(ints[0]) == null)
        {

            ints[0] = AI.teams[0].id;
        }
        // With no AI teams, the whole editor is skipped and ints is left untouched.
        if (AI.teams.Count > 0)
        {
            // The label shows ints[0] + 1, so a team with id 0 appears as [1].
            GUI.Label(new Rect(posX + 30, posY, 180, 30), "[" + (ints[0] + 1) + "] " + AI.GetAiTeamById(ints[0]).name, GeneralUI.editorUI.settingsPanel.textCenterStyle);
            if (GUI.Button(new Rect(posX + 0, posY, 30, 30), "<", GeneralUI.instance.panelButton))
            {
                // Stepping left from 0 wraps to AI.teams.Count - 1, and stepping right past that
                // value wraps to 0.
                ints[0]--;
                if (ints[0] < 0)
                {

                    ints[0] = AI.teams.Count - 1;
                }
            }
            if (GUI.Button(new Rect(posX + 210, posY, 30, 30), ">", GeneralUI.instance.panelButton))
            {
                ints[0]++;
                if (ints[0] > AI.teams.Count - 1)
                {

                    ints[0] = 0;
                }
            }
            // The task label text is looked up under the key ai_task_ followed by the selector
            // number.
            GUI.Label(new Rect(posX + 30, posY + 30, 180, 30), Localisation.GetLocalText("ai_task_" + ints[1]), GeneralUI.editorUI.settingsPanel.textCenterStyle);
            if (GUI.Button(new Rect(posX + 0, posY + 30, 30, 30), "<", GeneralUI.instance.panelButton))
            {
                ints[1]--;
                if (ints[1] < 0)
                {

                    // The selector ranges over the names in AITaskType and wraps at both ends: for
                    // a type with N names, stepping left from 0 gives N-1.
                    ints[1] = Enum.GetNames(typeof(AITasks.AITaskType)).Length - 1;
                }
            }
            if (GUI.Button(new Rect(posX + 210, posY + 30, 30, 30), ">", GeneralUI.instance.panelButton))
            {
                ints[1]++;
                if (ints[1] > Enum.GetNames(typeof(AITasks.AITaskType)).Length - 1)
                {

                    ints[1] = 0;
                }
            }
            // When the panel has no working task, or its task type differs from the selector read
            // as an AITaskType, ints is reset and a default task of the new type is created. The
            // previous task's slot data is discarded.
            if (panel.triggerTask == null || panel.triggerTask.type != (AITasks.AITaskType)ints[1])
            {
                // Keeps the team and selector and fills the rest with -1, which is long enough for
                // the fixed layouts that reach ints[19]; variable-length layouts grow the list
                // further below.
                ints = new List<int>() { ints[0], ints[1], -1, -1, -1 ,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 };
                // A selector with no case here leaves the old panel.triggerTask in place.
                switch (ints[1])
                {
                    case (int)AITasks.AITaskType.Idle:
                        panel.triggerTask = new IdleTask(panel.triggerTeam);
                        break;
                    case (int)AITasks.AITaskType.CaptureHex:
                        panel.triggerTask = new CaptureHexTask(panel.triggerTeam, null, true, null, 50);
                        break;
                    case (int)AITasks.AITaskType.DefendHex:
                        // Defend tasks start on the hex with id 0 and a range of 0.
                        panel.triggerTask = new DefendHexTask(panel.triggerTeam, Map.GetHexById(0), null, 0, null);
                        break;
                    case (int)AITasks.AITaskType.AttackNearest:
                        panel.triggerTask = new AttackNearestTask(panel.triggerTeam, true, 50);
                        break;
                    case (int)AITasks.AITaskType.CaptureHexNaval:
                        panel.triggerTask = new CaptureHexNavalTask(panel.triggerTeam, null, 50);
                        break;
                    case (int)AITasks.AITaskType.DefendHexNaval:
                        panel.triggerTask = new DefendHexNavalTask(panel.triggerTeam, Map.GetHexById(0), null, 0, null);
                        break;
                    case (int)AITasks.AITaskType.AttackNearestNaval:
                        panel.triggerTask = new AttackNearestNavalTask(panel.triggerTeam, true, new List<int>(), 50);
                        break;
                    case (int)AITasks.AITaskType.StaticDefense:
                        panel.triggerTask = new StaticDefenceTask(panel.triggerTeam);
                        break;
                    case (int)AITasks.AITaskType.AirPatrol:
                        panel.triggerTask = new AirPatrolTask(panel.triggerTeam, new List<Hex>(), 0, new List<int>(), null, null, false);
                        break;
                    case (int)AITasks.AITaskType.AirDefendHex:
                        panel.triggerTask = new AirDefendHexTask(panel.triggerTeam, Map.GetHexById(0), new List<Hex>(), 0, null, null);
                        break;
                    case (int)AITasks.AITaskType.AirAttackNearest:
                        panel.triggerTask = new AirAttackNearestTask(panel.triggerTeam, true,null, null, new List<int>());
                        break;
                    case (int)AITasks.AITaskType.MoveToHex:
                        panel.triggerTask = new MoveToHexTask(panel.triggerTeam, null, null, 50);
                        break;
                    case (int)AITasks.AITaskType.AirReturnToBase:
                        panel.triggerTask = new AirReturnToBaseTask(panel.triggerTeam, null, null);
                        break;
                    case (int)AITasks.AITaskType.ExitMapTask:
                        panel.triggerTask = new ExitMapTask(panel.triggerTeam);
                        break;
                    case (int)AITasks.AITaskType.NavalAssault:
                        panel.triggerTask = new NavalAssault(panel.triggerTeam, null, null);
                        break;
                    case (int)AITasks.AITaskType.DefendStartingPositions:
                        panel.triggerTask = new DefendStartingPositions(panel.triggerTeam, new Dictionary<int, Hex>(), 0);
                        break;

                }

            }
            // The settings panel may return a different task object, so its result replaces
            // panel.triggerTask before the fields are written back.
            panel.triggerTask = GeneralUI.editorUI.settingsPanel.aiPanel.tasks.AITaskSettings(panel.triggerTask, posX, posY + 90, 250, this);
            // From here on, ints is refreshed from the task on every call, so an edit made in the
            // settings panel reaches the stored data on the same pass.
            if (panel.triggerTask.type == AITasks.AITaskType.Idle)
            {
                // Idle clears ints[2..11].
                for (int i = 0; i < 10; i++)
                {
                    ints[i + 2] = -1;
                }
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.CaptureHex)
            {
                if (((CaptureHexTask)panel.triggerTask).GetTarget() != null)
                    ints[2] = ((CaptureHexTask)panel.triggerTask).GetTarget().id;
                else
                    ints[2] = -1;
                if (((CaptureHexTask)panel.triggerTask).GetDisembarkTarget() != null)
                    ints[3] = ((CaptureHexTask)panel.triggerTask).GetDisembarkTarget().id;
                else
                    ints[3] = -1;
                // Aggression is stored truncated to an int: 62.7 becomes 62.
                ints[4] = (int)((CaptureHexTask)panel.triggerTask).GetAggressionModifier();
                // The Count check guards against lists shorter than the reset length.
                for (int i = 5; i < 10; i++)
                {
                    if(ints.Count > i)
                        ints[i] = -1;
                }
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.MoveToHex)
            {
                if (((MoveToHexTask)panel.triggerTask).GetTarget() != null)
                    ints[2] = ((MoveToHexTask)panel.triggerTask).GetTarget().id;
                else
                    ints[2] = -1;
                if (((MoveToHexTask)panel.triggerTask).GetDisembarkTarget() != null)
                    ints[3] = ((MoveToHexTask)panel.triggerTask).GetDisembarkTarget().id;
                else
                    ints[3] = -1;
                // Clears ints[4..11] where present; the i + 2 offset starts the loop past the two
                // hex slots.
                for (int i = 2; i < 10; i++)
                {
                    if (ints.Count > i + 2)
                        ints[i + 2] = -1;
                }
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.DefendHex)
            {
                Hex target = ((DefendHexTask)panel.triggerTask).GetTarget();

                // A null target hex leaves ints[2] as it was instead of writing -1.
                if (target != null)
                    ints[2] = target.id;
                Unit targetUnit = ((DefendHexTask)panel.triggerTask).GetTargetUnit();
                if (targetUnit != null)
                    ints[19] = targetUnit.id;
                else
                    ints[19] = -1;

                // ints[3] holds the range and ints[19] the unit, matching the decoding of selector
                // 3.
                ints[3] = ((DefendHexTask)panel.triggerTask).GetDefensiveRange();
                List<Hex> pos = ((DefendHexTask)panel.triggerTask).GetEditorDefensivePositions();
                // Only the first 15 editor positions are stored; when there are fewer, the
                // remaining slots are padded with -1.
                for (int i = 0; i < 15; i++)
                {
                    if (pos.Count > i)
                        ints[i + 4] = pos[i].id;
                    else
                        ints[i + 4] = -1;
                }
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.AttackNearest)
            {

                // Follow range and truncated aggression go to ints[2] and ints[3]; the other slots
                // keep their values.
                ints[2] = ((AttackNearestTask)panel.triggerTask).GetFollowRange();
                ints[3] = (int)((AttackNearestTask)panel.triggerTask).GetAggressionModifier();
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.CaptureHexNaval)
            {
                // Starts at -1 so that a null target is stored as unset.
                ints[2] = -1;
                if(((CaptureHexNavalTask)panel.triggerTask).GetTarget() != null)
                    ints[2] = ((CaptureHexNavalTask)panel.triggerTask).GetTarget().id;
                ints[3] = (int)((CaptureHexNavalTask)panel.triggerTask).GetAggressionModifier();
                for (int i = 4; i < 10; i++)
                {
                    if (ints.Count > i)
                        ints[i] = -1;
                }
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.DefendHexNaval)
            {
                // Uses the same slots as the ground defend branch, with the range in ints[3] and
                // the unit in ints[19].
                Hex target = ((DefendHexNavalTask)panel.triggerTask).GetTarget();

                if (target != null)
                    ints[2] = target.id;
                Unit targetUnit = ((DefendHexNavalTask)panel.triggerTask).GetTargetUnit();
                if (targetUnit != null)
                    ints[19] = targetUnit.id;
                else
                    ints[19] = -1;

                ints[3] = ((DefendHexNavalTask)panel.triggerTask).GetDefensiveRange();
                List<Hex> pos = ((DefendHexNavalTask)panel.triggerTask).GetEditorDefensivePositions();
                for (int i = 0; i < 15; i++)
                {
                    if (pos.Count > i)
                        ints[i + 4] = pos[i].id;
                    else
                        ints[i + 4] = -1;
                }
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.AttackNearestNaval)
            {
                ints[2] = ((AttackNearestNavalTask)panel.triggerTask).GetFollowRange();
                List<int> classes = ((AttackNearestNavalTask)panel.triggerTask).GetTargetUnitClasses();
                // The list is grown before writing, so the count, each class and the trailing
                // aggression slot have room; with 3 classes it needs 8 entries, indices 0 through
                // 7.
                while (ints.Count < 5 + classes.Count)
                    ints.Add(-1);
                ints[3] = classes.Count;
                for (int i = 0; i < classes.Count; i++)
                {
                    ints[4 + i] = classes[i];
                }
                ints[4 + classes.Count] = (int)((AttackNearestNavalTask)panel.triggerTask).GetAggressionModifier();
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.StaticDefense)
            {

            }
            else if (panel.triggerTask.type == AITasks.AITaskType.AirPatrol)
            {
                if (((AirPatrolTask)panel.triggerTask).GetPreferredRefuelHex() != null)
                    ints[2] = ((AirPatrolTask)panel.triggerTask).GetPreferredRefuelHex().id;
                else
                    ints[2] = -1;
                if (((AirPatrolTask)panel.triggerTask).GetPreferredRefuelCarrier() != null)
                    ints[3] = ((AirPatrolTask)panel.triggerTask).GetPreferredRefuelCarrier().id;
                else
                    ints[3] = -1;
                List<Hex> patrolPoints = ((AirPatrolTask)panel.triggerTask).GetPatrolPoints();
                // Grows ints to 8 + p + t entries, one past the aggression slot at 7 + p + t.
                while (ints.Count < 8 + patrolPoints.Count + ((AirPatrolTask)panel.triggerTask).GetTargetUnitClasses().Count)
                    ints.Add(-1);
                ints[4] = patrolPoints.Count;
                for (int i = 0; i < ints[4]; i++)
                {
                    ints[5 + i] = patrolPoints[i].id;
                }
                List<int> targetTypes = ((AirPatrolTask)panel.triggerTask).GetTargetUnitClasses();
                ints[5 + patrolPoints.Count] = targetTypes.Count;
                for (int i = 0; i < targetTypes.Count; i++)
                {
                    ints[6 + patrolPoints.Count + i] = targetTypes[i];
                }

                // index is the passive-flag slot that GetAITaskFromData reads at 6 + p + t, and
                // aggression sits just after it.
                int index = 6 + patrolPoints.Count + targetTypes.Count;
                if (((AirPatrolTask)panel.triggerTask).GetPassive())
                {
                    ints[index] = 1;
                }
                else
                {
                    ints[index] = 0;
                }
                ints[index+1] = (int)((AirPatrolTask)panel.triggerTask).GetAggressionModifier();
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.AirDefendHex)
            {
                if (((AirDefendHexTask)panel.triggerTask).GetPreferredRefuelHex() != null)
                    ints[2] = ((AirDefendHexTask)panel.triggerTask).GetPreferredRefuelHex().id;
                else
                    ints[2] = -1;
                if (((AirDefendHexTask)panel.triggerTask).GetPreferredRefuelCarrier() != null)
                    ints[3] = ((AirDefendHexTask)panel.triggerTask).GetPreferredRefuelCarrier().id;
                else
                    ints[3] = -1;
                // Writes the same slots GetAITaskFromData reads for the air defend task: target
                // hex at 4, range at 5 and unit at 6.
                Hex target = ((AirDefendHexTask)panel.triggerTask).GetTarget();
                if (target != null)
                    ints[4] = target.id;
                else
                    ints[4] = -1;
                Unit targetUnit = ((AirDefendHexTask)panel.triggerTask).GetTargetUnit();
                if (targetUnit != null)
                    ints[6] = targetUnit.id;
                else
                    ints[6] = -1;
                ints[5] = ((AirDefendHexTask)panel.triggerTask).GetDefensiveRange();
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.AirAttackNearest)
            {
                if (((AirAttackNearestTask)panel.triggerTask).GetPreferredRefuelHex() != null)
                    ints[2] = ((AirAttackNearestTask)panel.triggerTask).GetPreferredRefuelHex().id;
                else
                    ints[2] = -1;
                if (((AirAttackNearestTask)panel.triggerTask).GetPreferredRefuelCarrier() != null)
                    ints[3] = ((AirAttackNearestTask)panel.triggerTask).GetPreferredRefuelCarrier().id;
                else
                    ints[3] = -1;
                ints[4] = ((AirAttackNearestTask)panel.triggerTask).GetFollowRange();
                List<int> classes = ((AirAttackNearestTask)panel.triggerTask).GetTargetUnitClasses();
                // Grows ints so that classes at 6..5+n and aggression at 6+n fit; with n = 1 that
                // needs 8 entries.
                while (ints.Count < 7 + classes.Count)
                    ints.Add(-1);
                ints[5] = classes.Count;
                for (int i = 0; i < classes.Count; i++)
                {
                    ints[6 + i] = classes[i];
                }
                ints[6 + classes.Count] = (int)((AirAttackNearestTask)panel.triggerTask).GetAggressionModifier();
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.AirReturnToBase)
            {
                // Only the two refuel slots are written; the rest of ints keeps its values.
                if (((AirReturnToBaseTask)panel.triggerTask).GetPreferredRefuelHex() != null)
                    ints[2] = ((AirReturnToBaseTask)panel.triggerTask).GetPreferredRefuelHex().id;
                else
                    ints[2] = -1;
                if (((AirReturnToBaseTask)panel.triggerTask).GetPreferredRefuelCarrier() != null)
                    ints[3] = ((AirReturnToBaseTask)panel.triggerTask).GetPreferredRefuelCarrier().id;
                else
                    ints[3] = -1;
            }
            else if (panel.triggerTask.type == AITasks.AITaskType.ExitMapTask)
            {

            }
            else if (panel.triggerTask.type == AITasks.AITaskType.DefendStartingPositions)
            {
                ints[2] = ((DefendStartingPositions)panel.triggerTask).GetDefensiveRange();
                Dictionary<int, Hex> pos = ((DefendStartingPositions)panel.triggerTask).GetDefensivePositions();
                // A null dictionary is stored as a count of zero.
                if (pos == null)
                {

                    ints[3] = 0;
                }
                else
                {
                    ints[3] = pos.Count;
                    // Pairs are written as key then hex id, starting at ints[4]. The list is not
                    // grown here, so every pair must fit within its current length.
                    int index = 4;
                    foreach (KeyValuePair<int, Hex> pair in pos)
                    {
                        ints[index] = pair.Key;
                        ints[index + 1] = pair.Value.id;
                        index += 2;
                    }
                }
            }
        }
        else
        {

        }
    }
}
