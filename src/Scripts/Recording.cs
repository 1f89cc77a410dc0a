/*
 * Stores a match recording, a scenario snapshot in memory, and writes it to disk with the replay
 * section. It also holds the playback options for recordings: camera focus, fog of war, turn
 * reports and event popups. The query methods report a disabled option only while the loaded game
 * is a recording.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using UnityEngine;

// Manages Recording process
public class Recording
{
    public static bool focusActions = true;
    public static bool fowActive = true;
    public static bool showTurns = true;
    public static bool showEvents = true;

    public static void SaveGameState()
    {
        // save gamestate before saving actionBuffer because of replay system
        Debug.Log("Recording from current gamestate");
        // The snapshot is taken before actions are added to the buffer, so a replay can start from
        // this state.
        App.game.recording = (System.IO.MemoryStream)Files.SaveScenario(Files.scenarioSections);
    }

    public static bool DoesRecordingExist(Game game)
    {
        return game.recording != null && game.recording.Length > 0;
    }

    public static MemoryStream GetRecordingCopy()
    {
        // Returns a new stream each call; it stays empty when there is no recording.
        MemoryStream stream = new MemoryStream();
        if (DoesRecordingExist(App.game))
        {
            Functions.CopyStream(App.game.recording, stream);
        }
        return stream;
    }

    public static void LoadStream(Game game, Stream stream, long position, long length)
    {
        // The copied part of the stream is stored on App.game.
        App.game.recording = new MemoryStream();
        // take part of recording file after gamestate
        Functions.CopyStream(stream, App.game.recording, position, length);
    }

    public static void Save(string fileAndPath)
    {
        MemoryStream stream = GetRecordingCopy();
        // save actionBuffer position, it contains every played action
        int actionBufferPosition = ActionManager.bufferPosition;
        int actionsPlayedCount = ActionManager.actionsPlayedCount;
        int playbackStartingPoint = Replay.playbackStartingPoint;

        // The replay section is written with these counters at zero, and the live values are
        // restored right after, so saving doesn't disturb the game in progress.
        ActionManager.bufferPosition = 0;
        ActionManager.actionsPlayedCount = 0;
        Replay.playbackStartingPoint = 0;
        stream = Files.UpdateFile(stream, new List<Files.sections>() { Files.sections.replay });
        ActionManager.bufferPosition = actionBufferPosition;
        ActionManager.actionsPlayedCount = actionsPlayedCount;
        Replay.playbackStartingPoint = playbackStartingPoint;

        Files.SaveToDisk(fileAndPath, stream);
    }

    public static void ClearReplayData()
    {
        ActionManager.actionsInReplay = 0;
        ActionManager.bufferPosition = 0;
        ActionManager.actionsPlayedCount = 0;
        // The playback start markers are set from the counters just zeroed, so they also become
        // zero.
        Replay.playbackStartingAction = ActionManager.actionsPlayedCount;
        Replay.playbackStartingPoint = ActionManager.bufferPosition;
        ActionManager.actionBuffer.Clear();
    }

    public static void ToggleFoW()
    {
        fowActive = !fowActive;
        // noFoW is kept as the opposite of fowActive so the scenario and the toggle agree.
        App.game.scenario.noFoW = !fowActive;


        if (Recording.fowActive)
        {
            App.map.FoW.Show();
        }
        else
        {
            App.map.FoW.Hide();
        }

        // Running animations are stopped after the fog changes.
        Map.GetAnimationControl().TerminateAllAnimations();
    }

    public static void ToggleCameraFocus()
    {
        focusActions = !focusActions;
    }

    public static void ToggleShowEvents()
    {
        showEvents = !showEvents;
    }

    public static void ToggleShowTurns()
    {
        showTurns = !showTurns;
        // Turning turn reports off also hides a report already on screen; turning them on shows
        // nothing by itself.
        if (!showTurns)
        {
            GeneralUI.gameUI.turnReport.Hide();
        }
    }

    public static bool CameraFocusEnabled()
    {
        // Camera focus counts as enabled only during recording playback, whatever focusActions
        // holds in other games.
        if (App.game.fileType == Game.types.recording && focusActions)
        {
            return true;
        }

        return false;
    }

    public static bool CameraFocusDisabled()
    {
        if (App.game.fileType == Game.types.recording && !focusActions)
        {
            return true;
        }

        return false;
    }

    public static bool TurnReportDisabled()
    {
        if (App.game.fileType == Game.types.recording && !showTurns)
        {
            return true;
        }

        return false;
    }

    public static bool EventPopupsDisabled()
    {
        if (App.game.fileType == Game.types.recording && !showEvents)
        {
            return true;
        }

        return false;
    }
}
