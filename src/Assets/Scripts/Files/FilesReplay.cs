using System;
using System.IO;

public class FilesReplay
{
    public static void Read(Game game, Stream stream, long position)
    {
        BinaryReader br = new BinaryReader(stream);
        stream.Position = position;

        ActionManager.actionsInReplay = br.ReadInt32();

        if (Files.CompareVersions(game.version, "3.1.8") == "newer")
        {
            ActionManager.bufferPosition = br.ReadInt32();
            ActionManager.actionsPlayedCount = br.ReadInt32();

            //If the game being loaded is a recording, start it from the beginning
            if (App.game.fileName.EndsWith(App.extensionRecording))
            {
                ActionManager.actionsPlayedCount = 0;
            }

            Replay.playbackStartingAction = ActionManager.actionsPlayedCount;
            Replay.playbackStartingPoint = ActionManager.bufferPosition;

            //Workaround bug in saves made before 3.3.8 where the save is made at turn 1 after the AI plays defensive actions
            if(Files.CompareVersions(game.version, "3.3.8") == "older" && game.scenario != null && game.scenario.state.turn == 1 &&  game.scenario.startingAlliance.GetNextAlliance() == game.scenario.playerAlliance)
            {
                UnityEngine.Debug.Log("Resetting playbackStartingAction to fix legacy bug");
                Replay.playbackStartingAction = 0;
                ActionManager.actionsPlayedCount = 0;
            }
        }

        int actionBufferCount = br.ReadInt32();
        for(int x = 0; x < actionBufferCount; x++)
        {
            ActionManager.actionBuffer.Add(br.ReadInt32());
        }
    }

    public static MemoryStream CreateStream()
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);

        bw.Write(ActionManager.actionsInReplay);

        //Always save the starting point and action, in case the player tries to save their game during their turn before the AI finishes
        //Because the player's current actions will be subtracted from the buffer, so they can be re-executed on load
        if (App.game.gameType == App.gameTypes.hotseat || App.game.gameType == App.gameTypes.PBEM)
        {
            bw.Write(Replay.playbackStartingPoint);
            bw.Write(Replay.playbackStartingAction);
        }
        else
        {
            bw.Write(ActionManager.bufferPosition);
            bw.Write(ActionManager.actionsPlayedCount);
        }

        bw.Write(ActionManager.actionBuffer.Count);
        for(int x = 0; x < ActionManager.actionBuffer.Count; x++)
        {
            bw.Write(ActionManager.actionBuffer[x]);
        }

        return ms;
    }

    //Specifically for skipped turns
    public static MemoryStream SkippedTurn()
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);

        bw.Write(2);
        bw.Write(0);
        bw.Write(0);

        //Instead of writing a standard action, we write an Axis move turn with tileID 255
        bw.Write(3);
        bw.Write(255);
        bw.Write(0);
        bw.Write(100);
        ms.Position = 0;

        return ms;
    }
}
