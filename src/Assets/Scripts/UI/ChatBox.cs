using System.Collections.Generic;
using UnityEngine;

public class ChatBox
{
	public int totalLineCount;

	public int messagesTotalPrevious;
	
	public List<ChatMessage> messages = new List<ChatMessage>();
	public List<int> lines = new List<int>();
	public List<string> senders = new List<string>();

	public int longestPlayerNameLength;

	private int posX;
	private int posY;
	private int width;
	private int height;
	private float scrollChat;
	private int maxLines = 8;
	private Game game;
	private Chat chat;

	public ChatBox(Chat chat, int posX, int posY, int width, int height, int maxLines)
	{
		this.chat = chat;
		this.posX = posX;
		this.posY = posY;
		this.width = width;
		this.height = height;
		this.maxLines = maxLines;
	}

	public void SetGame(Game game)
	{
		this.game = game;
	}

	public void Display()
	{
		scrollChat = GeneralUI.scrollBarDefault.Vertical((posX + width) - 4, posY, width, height, 0, totalLineCount, scrollChat, Mathf.Min(maxLines, totalLineCount));

		//offset when only few messages is needed
		int offset = 0;

		if (totalLineCount < maxLines)
			offset = (maxLines - totalLineCount) * 20;

		for (int i = 0; i < Mathf.Min(totalLineCount, maxLines); i++)
		{
			int j = (i + (int)scrollChat);
			ChatMessage message = messages[j];
			int lineCount = lines[j];

			if (lineCount == 0)
			{
				if (game != null && message.sender.allianceId != -1)
				{
					GUI.color = game.scenario.GetAllianceById(message.sender.allianceId).color;
				}
				else
				{
					GUI.color = Color.black;
				}
				GUI.Label(new Rect(posX, posY + 7 + i * 20 + offset, longestPlayerNameLength, 20), senders[j], GeneralUI.instance.chatPlayerStyle);
				GUI.color = Color.white;
				GUI.Label(new Rect(posX + longestPlayerNameLength, posY + 7 + i * 20 + offset, width - 5 - longestPlayerNameLength, 20), message.text, GeneralUI.instance.chatTextStyle);
			}
			else if (i == 0)
			{
				//since we have automatic scrolling we don't need to print everything
				GUI.Label(new Rect(posX + longestPlayerNameLength, posY + 7 + (i- lineCount) * 20 + offset, width - 5, 20), message.text, GeneralUI.instance.chatTextStyle);
			}
		}
	}

	public void UpdateChat()
	{
		for (int i = messagesTotalPrevious; i < chat.messages.Count; i++)
		{
			ChatMessage message = chat.messages[i];

			if (message.IsMessageValidForPlayer(App.online.player))
			{
				string sender = "<" + message.sender.name + ">";
				int nameLength = (int)GeneralUI.instance.chatPlayerStyle.CalcSize(new GUIContent(sender)).x + 5;
			
				//Does it need to be bigger?
				if (longestPlayerNameLength < nameLength)
				{
					longestPlayerNameLength = nameLength;

					//If messages have already been printed, we need to clear the box and go through all messages again
					if (messagesTotalPrevious > 0)
					{
						i = -1;
						Clear();
						continue;
					}
				}

				float linesToRender = GeneralUI.instance.chatTextStyle.CalcHeight(new GUIContent(message.text), 490 - longestPlayerNameLength) / GeneralUI.instance.chatTextStyle.lineHeight;

				//Add lines and store data which can be used when displaying
				for (int j = 0; j < linesToRender; j++)
				{
					messages.Add(message);
					lines.Add(j);
					senders.Add(sender);
				}

				totalLineCount += Mathf.CeilToInt(linesToRender);
			}
			else
			{
				Debug.Log("invalid");
			}
			
		}

		//store nr of messages so that we can continue later
		messagesTotalPrevious = chat.messages.Count;

		//scroll to bottom
		scrollChat = totalLineCount;
	}

	public void Clear()
	{
		totalLineCount = 0;
		messagesTotalPrevious = 0;
		messages.Clear();
		lines.Clear();
		senders.Clear();
	}
}
