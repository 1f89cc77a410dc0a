using UnityEngine;
using System.Collections.Generic;

public class ChatOverviewSmall : MonoBehaviour
{
	public bool updateChat;
	public List<ChatMessage> messages = new List<ChatMessage>();
	public GUIStyle textStyle;

	protected int lineHeight = 16;
	protected int lineWidth = 400;
	protected int maxLines = 4;
	protected float displayTime = 10f;

	private List<string> lines = new List<string>();
	private float timer;

	void Update()
	{
		if (updateChat)
		{
			updateChat = false;
			lines.Clear();
			for (int i = Mathf.Max(0, messages.Count - maxLines); i < messages.Count; i++)
			{
				if (App.game.gameType != App.gameTypes.TCP || messages[i].IsMessageValidForPlayer(App.online.player))
				{
					lines.Add(messages[i].sender.name + ": " + messages[i].text);
				}
			}
			timer = displayTime;
		}
		if (timer > 0f)
		{
			timer -= Time.deltaTime;
		}
	}

	void OnGUI()
	{
		if (timer <= 0f || !GeneralUI.gameUI.UItemplate.visible)
		{
			return;
		}
		GUI.depth = 95;
		int posY = GeneralUI.gameUI.UItemplate.posY - lineHeight * (lines.Count + 1);
		for (int i = 0; i < lines.Count; i++)
		{
			GUI.Label(new Rect((Screen.width - lineWidth) / 2, posY + i * lineHeight, lineWidth, lineHeight), lines[i], textStyle);
		}
	}
}
