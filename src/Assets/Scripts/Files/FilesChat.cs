/*
 * Saves and restores the in-game chat log as a binary block. CreateStream writes a message count
 * followed by one record per message, and Read seeks to the given offset and replays the same
 * records into the chat UI. Each record is sender id, turn, text, receiver string and hex id, with
 * -1 standing for no hex.
 */
using UnityEngine;
using System.IO;

public class FilesChat
{
  public static void Read(Game game, Stream stream, long position)
  {
    BinaryReader reader = new BinaryReader(stream);
    stream.Position = position;

    int counter = reader.ReadInt32();
    for (int i = 0; i < counter; i++)
    {
      int senderId = reader.ReadInt32();
      int turn = reader.ReadInt32();
      string text = reader.ReadString();
      string receiver = reader.ReadString();
      int hexId = reader.ReadInt32();
      Hex hex = null;
      if (hexId != -1) hex = Map.GetHexById(hexId);
      // Senders are looked up in App.game.scenario.players, which FilesHeader.Read fills, so the
      // header has to be loaded before the chat.
      Player sender = Player.GetPlayerById(senderId, App.game.scenario.players);

      GeneralUI.gameUI.chat.Add(sender, turn, text, receiver, hex);
    }
  }

  public static MemoryStream CreateStream()
  {
    MemoryStream result = new MemoryStream();
    BinaryWriter writer = new BinaryWriter(result);

    // game.version was already saved in FilesHeader

    writer.Write(GeneralUI.gameUI.chat.messages.Count);
    for (int i = 0; i < GeneralUI.gameUI.chat.messages.Count; i++)
    {
      ChatMessage message = GeneralUI.gameUI.chat.messages[i];
      writer.Write(message.sender.id);
      writer.Write(message.turn);
      writer.Write(message.text);
      writer.Write(message.receiver);
      if (message.hex != null) writer.Write(message.hex.id);
      else writer.Write(-1);
    }

    return result;
  }
}
