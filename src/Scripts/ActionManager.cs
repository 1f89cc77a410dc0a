using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using ActionsNamespace;
using UnityEngine;
using Action = ActionsNamespace.Action;

// Holds the action buffer shared by play, replays, recordings and the network, and plays it back in order
public static class ActionManager
{
    public static List<int> actionBuffer = new List<int>();
    public static int bufferPosition;
    public static int actionsPlayedCount;
    public static int actionsInReplay;

    public static bool play;
    public static bool playOne;
    public static bool instantPlayback;
    public static bool skipKicked;

    private static readonly object bufferLock = new object();
    private static readonly List<KeyValuePair<System.Action, ManualResetEvent>> mainThreadActions = new List<KeyValuePair<System.Action, ManualResetEvent>>();
    private static Thread mainThread;
    private static float nextActionDelay;
    private static float nextActionTime;
    private static volatile bool playingVisibleAction;

    public static void Init()
    {
        lock (bufferLock)
        {
            actionBuffer.Clear();
            bufferPosition = 0;
            actionsPlayedCount = 0;
            actionsInReplay = 0;
        }
        play = false;
        playOne = false;
        instantPlayback = false;
        skipKicked = false;
        nextActionDelay = 0;
        nextActionTime = 0;
        playingVisibleAction = false;
        mainThread = Thread.CurrentThread;
        App.scenarioController.StartCoroutine(Run());
    }

    private static IEnumerator Run()
    {
        while (true)
        {
            RunMainThreadActions();
            playingVisibleAction = Time.time < nextActionTime;
            if (!playingVisibleAction)
            {
                if (instantPlayback || play)
                {
                    try
                    {
                        PlaybackNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                if (!HasNextAction() && Replay.mode != Replay.modes.inactive && Replay.mode != Replay.modes.uploading && Replay.mode != Replay.modes.completed && (play || instantPlayback))
                {
                    instantPlayback = false;
                    if (App.game.fileType == Game.types.recording)
                    {
                        Replay.mode = Replay.modes.completed;
                        play = false;
                    }
                    else
                    {
                        Replay.Disable();
                        GeneralUI.gameUI.UItemplate.OnReplayFinished();
                        Alliance alliance = App.game.scenario.state.currentAlliance;
                        if (alliance.control == AllianceControl.type.ai && AI.CheckRunAI(alliance))
                        {
                            AI.MakeTurn(alliance);
                        }
                        GeneralUI.gameUI.OnPhaseStart(alliance);
                    }
                }
            }
            yield return null;
        }
    }

    public static bool HasNextAction()
    {
        lock (bufferLock)
        {
            return bufferPosition < actionBuffer.Count;
        }
    }

    public static void AddAction(Action action)
    {
        AddAction(action.ToIntList());
    }

    public static void AddAction(List<int> data)
    {
        lock (bufferLock)
        {
            actionBuffer.AddRange(data);
            actionsInReplay++;
        }
        if (App.game.gameType == App.gameTypes.TCP)
        {
            byte[] bytes = new byte[data.Count * 4];
            for (int i = 0; i < data.Count; i++)
            {
                Array.Copy(BitConverter.GetBytes(data[i]), 0, bytes, i * 4, 4);
            }
            TCPData tcpData = new TCPData(TCPData.contents.action);
            tcpData.data = bytes;
            App.tcpip.SendParticipants(tcpData);
        }
    }

    public static void AddAction(byte[] data)
    {
        lock (bufferLock)
        {
            for (int i = 0; i + 4 <= data.Length; i += 4)
            {
                actionBuffer.Add(BitConverter.ToInt32(data, i));
            }
            actionsInReplay++;
        }
    }

    public static void SetNextActionDelay(float delay)
    {
        nextActionDelay = delay;
        nextActionTime = Time.time + delay;
    }

    public static bool IsPlayingVisibleAction()
    {
        return playingVisibleAction;
    }

    public static void PlaybackNext()
    {
        do
        {
            Action action;
            lock (bufferLock)
            {
                if (bufferPosition >= actionBuffer.Count)
                {
                    break;
                }
                action = ActionFactory.CreateActionFromBuffer(actionBuffer, ref bufferPosition);
            }
            actionsPlayedCount++;
            bool visible = action.PerformWithVisibilityCheck(App.game.scenario.playerAlliance);
            if (visible && !instantPlayback)
            {
                SetNextActionDelay(action.GetDelay() + nextActionDelay);
                nextActionDelay = 0;
            }
        }
        while (instantPlayback);

        if (playOne)
        {
            playOne = false;
            Replay.mode = Replay.modes.paused;
        }
    }

    public static void ClearFuture()
    {
        lock (bufferLock)
        {
            actionBuffer.RemoveRange(bufferPosition, actionBuffer.Count - bufferPosition);
            actionsInReplay = actionsPlayedCount;
        }
    }

    public static void Conclude()
    {
        playOne = false;
        instantPlayback = false;
        skipKicked = false;
        Replay.Disable();
        play = true;
        GeneralUI.gameUI.OnPhaseStart(App.game.scenario.state.currentAlliance);
    }

    public static void CommitAction(Action action, GameState gameState)
    {
        if (action is CombinedAction combined)
        {
            combined.SplitIntoActions(gameState).ForEach(part => CommitAction(part, gameState));
            return;
        }
        if (gameState.IsSimulated())
        {
            AddAction(action);
        }
        else
        {
            InvokeActionInMainThread(() =>
            {
                AddAction(action);
                PlaybackNext();
            }, true);
        }
    }

    public static void PerformOrCommitActionInMainThread(Action action, GameState gameState)
    {
        CommitAction(action, gameState);
        if (gameState.IsSimulated())
        {
            InvokeActionInMainThread(() => action.Perform(gameState), true);
        }
    }

    public static void InvokeActionInMainThread(System.Action action, bool blockForCompletion)
    {
        if (mainThread == null || Thread.CurrentThread == mainThread)
        {
            action();
            return;
        }
        ManualResetEvent done = blockForCompletion ? new ManualResetEvent(false) : null;
        lock (mainThreadActions)
        {
            mainThreadActions.Add(new KeyValuePair<System.Action, ManualResetEvent>(action, done));
        }
        if (done != null)
        {
            done.WaitOne();
        }
    }

    private static void RunMainThreadActions()
    {
        List<KeyValuePair<System.Action, ManualResetEvent>> actions;
        lock (mainThreadActions)
        {
            if (mainThreadActions.Count == 0)
            {
                return;
            }
            actions = new List<KeyValuePair<System.Action, ManualResetEvent>>(mainThreadActions);
            mainThreadActions.Clear();
        }
        for (int i = 0; i < actions.Count; i++)
        {
            try
            {
                actions[i].Key();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                if (actions[i].Value != null)
                {
                    actions[i].Value.Set();
                }
            }
        }
    }

    public static bool IsHexAdjacentToEnemy(Hex hex, int field, Alliance alliance, GameState gameState)
    {
        Hex[] neighbours = hex.GetNeighboursArray();
        for (int i = 0; i < neighbours.Length; i++)
        {
            Unit unit = neighbours[i].State(gameState).units[field];
            if (unit != null && unit.faction.alliance.IsHostileToAlliance(alliance))
            {
                return true;
            }
        }
        return false;
    }

    public static List<Action> GetAllPossibleActions(Unit unit, GameState gameState)
    {
        List<Action> actions = new List<Action>();
        if (!unit.IsDeployed(gameState) || unit.alliance.id != App.game.scenario.State(gameState).currentAlliance.id)
        {
            return actions;
        }

        List<Hex> hexes = unit.State(gameState).steps > 0 ? GameMovement.GetUnitMoves(unit, true, false, gameState) : new List<Hex>();
        for (int i = 0; i < hexes.Count; i++)
        {
            if (hexes[i].id != unit.State(gameState).hex.id)
            {
                actions.Add(new MoveUnitAction(unit, hexes[i]));
            }
        }

        hexes = GameTransports.CanUseTransport(unit, gameState) ? GameMovement.GetTransportMoves(unit, true, gameState) : new List<Hex>();
        for (int i = 0; i < hexes.Count; i++)
        {
            actions.Add(new TransportUnitAction(unit, hexes[i]));
        }

        hexes = GameTargetting.GetUnitTargets(unit, gameState);
        for (int i = 0; i < hexes.Count; i++)
        {
            actions.Add(new AttackUnitAction(unit, hexes[i], 0));
        }

        if (AbilityTorpedo.CanUnitFireTorpedo(unit, gameState))
        {
            hexes = AbilityTorpedo.GetTargets(unit, gameState);
            for (int i = 0; i < hexes.Count; i++)
            {
                actions.Add(new TorpedoLaunchAction(unit, hexes[i].State(gameState).units[0]));
            }
        }

        hexes = GameEmbark.GetUnitEmbarks(unit, gameState);
        for (int i = 0; i < hexes.Count; i++)
        {
            actions.Add(new EmbarkUnitAction(unit, hexes[i]));
        }

        hexes = GameEmbark.GetUnitDisembarks(unit, gameState) ?? new List<Hex>();
        for (int i = 0; i < hexes.Count; i++)
        {
            actions.Add(new DisembarkUnitAction(unit, hexes[i]));
        }

        return actions;
    }
}
