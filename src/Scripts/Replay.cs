/*
 * Keeps the static state for playing back a saved game's recorded actions and for ending the
 * current player's turn. SaveGameState snapshots the scenario into App.game.stream, and later
 * steps rewrite chosen sections of that stream with Files.UpdateFile. At turn end the stream is
 * either written to disk for hotseat games, after which the game exits, or uploaded on a
 * background thread for PBEM games. The playback controls set mode and toggle ActionManager flags,
 * and GetCompletedPercentage measures progress from playbackStartingAction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using UnityEngine;

// Manages savegame replay / playback system
public class Replay
{
    public enum modes : byte { inactive, playback, paused, uploading, completed };

    /// <summary>
    /// Shared playback state: Pause, Play, PlaybackNext, Skip, SkipKicked and Disable each
    /// overwrite it, and the PBEM turn end sets it to uploading.
    /// </summary>
    public static modes mode;
    public static long replayDataPosition=0;
    public static Alliance savedAlliance; // The current alliance of the saved game state the replay starts from.
    public static int playbackStartingPoint; // Where in the savegame data we start from.
    public static int playbackStartingAction; // Needed for percentage slider.

    public static void Init()
    {
        playbackStartingPoint = 0;
        playbackStartingAction = 0;
    }

    public static void SaveGameState()
    {
        // save gamestate before saving actionBuffer because of replay system
        savedAlliance = App.game.scenario.state.currentAlliance;
        // The cast assumes Files.SaveScenario returns a MemoryStream. When the turn end runs with
        // victoryChecked true, the alliance captured just before this is restored from
        // savedAlliance.
        App.game.stream = (System.IO.MemoryStream)Files.SaveScenario(Files.savegameSections);
    }

    public static void ApplyCurrentGameState(string fileName)
    {
        Alliance humanAlliance = App.game.scenario.playerAlliance;
        // The player alliance is switched to the next human alliance only while the sections below
        // are rewritten, and is put back afterwards.
        App.game.scenario.playerAlliance = App.game.scenario.playerAlliance.GetNextHumanAlliance(App.game.scenario);

        // Save header, chat & turn number
        App.game.stream = Files.UpdateFile(App.game.stream,
            new List<Files.sections>() { Files.sections.header, Files.sections.replay, Files.sections.chat, Files.sections.skip });

        App.game.scenario.playerAlliance = humanAlliance;
    }

    public static void DoFinalStuffWithStuffInMemoryStreamToFinishCurrentPlayerTurnBeforeExiting(string fileName)
    {
        DoFinalStuffWithStuffInMemoryStreamToFinishCurrentPlayerTurnBeforeExiting(fileName, false);
    }

    public static void DoFinalStuffWithStuffInMemoryStreamToFinishCurrentPlayerTurnBeforeExiting(string fileName, bool victoryChecked)
    {
        // Sent to the upload as 0 or 1; it stays 0 on the victoryChecked path.
        int resigned = 0;
        if (victoryChecked)
        {
            // This path restores the turn, the player and the current alliance from backups and
            // does not advance to the next human alliance.
            App.game.scenario.state.turn = App.scenarioController.backupTurn;
            App.game.scenario.playerAlliance = App.scenarioController.backupPlayer;
            App.game.scenario.state.currentAlliance = savedAlliance;
        
            App.game.stream = Files.UpdateFile(App.game.stream,
            new List<Files.sections>() { Files.sections.header });
        }
        else
        {
            App.game.scenario.state.turn = App.scenarioController.backupTurn;
            // Read before playerAlliance moves on, so it reflects the player ending the turn: 1
            // when that player is no longer active.
            resigned = (App.game.scenario.playerAlliance.player.active)?0:1;
            App.game.scenario.playerAlliance = App.game.scenario.playerAlliance.GetNextHumanAlliance(App.game.scenario);

            App.game.stream = Files.UpdateFile(App.game.stream,
            new List<Files.sections>() { Files.sections.header });
        }

        if (App.game.gameType == App.gameTypes.hotseat)
        {
            // The save extension is appended only when the loaded file is not already a savegame.
            if (App.game.fileType != Game.types.savegame)
            {
                fileName += App.extensionSave;
            }
            var docsFolder = App.docsFolder + "SaveGames/Hotseat/";
            Files.SaveToDisk(fileName, docsFolder, App.game.stream);

            // The callback captures fileName with any appended extension and the hotseat folder,
            // so after exiting, the same file is reopened in the hotseat launch panel.
            MainMenu.doAfterLoad = () => { var game = new Game(fileName, docsFolder); GeneralUI.menuUI.hotseatPanel.launchPanel.Show(game); };
            App.game.Exit();
        }
        else if (App.game.gameType == App.gameTypes.PBEM)
        {
            int gameOver = 0;
            // An outcome of -1 leaves gameOver at 0; any other outcome sends 1.
            if (App.game.scenario.outcome != -1)
            {
                gameOver = 1;
            }
            GeneralUI.gameUI.UItemplate.OnUploading();
            GeneralUI.gameUI.myTurn = false;
            GeneralUI.gameUI.mode = GameUI.modes.upload;
            Replay.mode = modes.uploading;
            // Read on the calling thread after playerAlliance was advanced or restored above, so
            // it names whoever moves next.
            var nextPlayer = App.game.scenario.playerAlliance.player.name;
            Debug.Log("nextPlayer: " + nextPlayer);
            // The upload runs off the calling thread. The turn number is read inside the lambda
            // when the thread runs, not when it is created.
            System.Threading.Thread t = new System.Threading.Thread(() =>
                {
                    PBEMFunctions.UploadMatch(fileName, nextPlayer, App.game.scenario.State(App.game.actualGameState).turn, gameOver, resigned);
                });
            t.Start();
        }
    }

    public static void ClosePBEM()
    {
        MainMenu.doAfterLoad = () => { GeneralUI.menuUI.pbemPanel.Show(); };
        App.game.Exit();
    }

    // Pauses the replay.
    public static void Pause()
    {
        mode = modes.paused;
        ActionManager.play = false;
        ActionManager.instantPlayback = false;
    }

    public static void Play()
    {
        mode = modes.playback;
        ActionManager.SetNextActionDelay(0.0f);
        ActionManager.play = true;
    }

    public static void PlaybackNext()
    {
        // playOne is set only when coming from paused, so a single action plays; otherwise
        // playback just continues.
        if (mode == modes.paused)
        {
            ActionManager.playOne = true;
        }
        mode = modes.playback;
        ActionManager.PlaybackNext();
    }

    public static void Skip()
    {
        mode = modes.playback;
        // instantPlayback stays set until Pause clears it.
        ActionManager.instantPlayback = true;
        ActionManager.PlaybackNext();
    }

    public static void SkipKicked()
    {
        // Does nothing unless ActionManager has flagged skipKicked.
        if (ActionManager.skipKicked == true)
        {
            Debug.Log("SKIP KICKED!!!!!!!!!!!!!!!!!!!!!!!!!");
            mode = modes.playback;
            ActionManager.instantPlayback = true;
            ActionManager.PlaybackNext();
        }
    }

    // Restarts the replay (currently easiest option).
    public static void Restart()
    {
        App.game.LoadAndPlay(App.game.gameType, true);
    }

    // Disables the replay, resuming the game.
    public static void Disable()
    {
        Debug.Log("DISABLE");
        mode = modes.inactive;
    }

    public static int GetCompletedPercentage()
    {
        // The guard avoids dividing by zero. For example, with a start action of 10, 35 actions
        // played and 60 in total, the result is (25*100)/50 = 50. Integer division truncates, and
        // when the total is 0 or equals the start, 100 is returned.
        if (ActionManager.actionsInReplay != 0 && ActionManager.actionsInReplay != playbackStartingAction)
        {
            return ((ActionManager.actionsPlayedCount - playbackStartingAction) * 100 / (ActionManager.actionsInReplay - playbackStartingAction));
        }
        else
        {
            return 100;
        }
    }

    public static void SetStreamPosition(long position)
    {
        // Only stores the position; nothing in this class reads it.
        replayDataPosition = position;
    }
}
