/*
 * Keeps the chat history. Each Add builds a ChatMessage, stores it and notifies GeneralUI. When
 * tcp is on and the sender is the local online player, Add also serialises the message and sends
 * it to the lobby or to the game participants. AddTCP parses received bytes in the same layout and
 * passes them to Add, which re-sends only if the decoded sender is the local player.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Chat
{
	public List<ChatMessage> messages = new List<ChatMessage>();

	private bool tcp;
	private string[] recipientTypes = new string[] { "#all", "#allies" };

	public Chat(bool tcp)
	{
		this.tcp = tcp;
	}

	public void Add(Player sender, int turn, string text, int recipients, Hex hex)
	{
		// The integer indexes recipientTypes: 0 gives "#all" and 1 gives "#allies". Any other
		// value throws.
		Add(sender, turn, text, recipientTypes[recipients], hex);
	}

	public void Add(Player sender, string text, string recipients)
	{
		Add(sender, 0, text, recipients, null);
	}

	public void Add(Player sender, int turn, string text, string recipients, Hex hex)
	{
		ChatMessage message = new ChatMessage();
		message.sender = sender;
		message.turn = turn;
		message.text = text;
		message.receiver = recipients;
		message.hex = hex;
		messages.Add(message);
		GeneralUI.OnChatMessageAdded(message);

		//send data to tcpip participants       
		if (tcp && sender == App.online.player)
		{
			TCPData data = new TCPData();
			data.content = TCPData.contents.chat;
			List<byte> byteData = new List<byte>();
			// The layout is sender id, turn, text length, text bytes, recipient length, recipient
			// bytes, then hex id or -1. Each int is 4 bytes in BitConverter's machine byte order.
			byteData.AddRange(BitConverter.GetBytes(sender.id));
			byteData.AddRange(BitConverter.GetBytes(turn));
			// ASCII encoding turns non-ASCII characters into '?'.
			byte[] textBytes = Encoding.ASCII.GetBytes(text);
			byteData.AddRange(BitConverter.GetBytes(textBytes.Length));
			byteData.AddRange(textBytes);
			byte[] recipientBytes = Encoding.ASCII.GetBytes(recipients);
			byteData.AddRange(BitConverter.GetBytes(recipientBytes.Length));
			byteData.AddRange(recipientBytes);

			if (hex != null)
			{
				byteData.AddRange(BitConverter.GetBytes(hex.id));
			}
			else
			{
				byteData.AddRange(BitConverter.GetBytes(-1));
			}

			data.data = byteData.ToArray();

			// With no joined game, the message goes to the lobby.
			if (App.tcpip.joinedTcpGame == null)
				App.tcpip.SendLobby(data);
			else
				App.tcpip.SendParticipants(data);
		}
	}

	public void AddTCP(TCPData data)
	{
		int senderId = BitConverter.ToInt32(data.data, 0);
		int turn = BitConverter.ToInt32(data.data, 4);
		int textLength = BitConverter.ToInt32(data.data, 8);
		string text = Encoding.ASCII.GetString(data.data, 12, textLength);
		// Offsets follow the variable text; e.g. for text "hi" (2 bytes), the recipient length is
		// read at 14, the recipients start at 18, and the hex id follows them.
		int recipientLength = BitConverter.ToInt32(data.data, 12 + textLength);
		string recipients = Encoding.ASCII.GetString(data.data, 16 + textLength, recipientLength);
		int hexId = BitConverter.ToInt32(data.data, 16 + textLength + recipientLength);
		Hex hex = null;

		if (hexId != -1)
			hex = Map.GetHexById(hexId);

		Player sender = Player.GetPlayerById(senderId, App.tcpip.players);
		Debug.Log(sender.name + " " + text);
		Add(sender, turn, text, recipients, hex);
	}

	public bool IsMessageValidForPlayer(int messageId, Player player)
	{
		return messages[messageId].IsMessageValidForPlayer(player);
	}
}
