using System.Collections.Generic;
using UnityEngine;

public class ChatTabSmall : MonoBehaviour
{
	public bool visible;
	public int page;

	public Texture2D background;
	public GUIStyle textStyle;
	public GUIStyle editStyle;
	public GUIStyle tabStyle;
	public GUIStyle tabSelectedStyle;

	protected int lineHeight = 16;
	protected int scale = 100;

	private int recipients;
	private float scrollPos;
	private string[] recipientNames;

	void Start()
	{
		recipientNames = new string[] { Localisation.GetLocalText("chat_all"), Localisation.GetLocalText("chat_allies") };
		Hide();
	}

	public void Show()
	{
		Show(page);
	}

	public void Show(int setPage)
	{
		page = setPage;
		GameUITemplate template = GeneralUI.gameUI.UItemplate;
		if (template is GameUISmall)
		{
			((GameUISmall)template).selectionPanel.Hide();
		}
		else
		{
			((GameUILarge)template).selectionPanel.Hide();
		}
		GeneralUI.gameUI.mode = page == 0 ? GameUI.modes.addchat : GameUI.modes.viewchat;
		scrollPos = Mathf.Max(0, Messages().Count - 5);
		visible = true;
		enabled = true;
	}

	public void Hide()
	{
		visible = false;
		enabled = false;
		if (GeneralUI.gameUI.mode == GameUI.modes.addchat || GeneralUI.gameUI.mode == GameUI.modes.viewchat)
		{
			GameUITemplate template = GeneralUI.gameUI.UItemplate;
			if (template is GameUISmall)
			{
				((GameUISmall)template).selectionPanel.Show();
			}
			else
			{
				((GameUILarge)template).selectionPanel.Show();
			}
		}
	}

	public void Toggle()
	{
		if (visible)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	// the messages this player may read: in a TCP game, their own and those sent to all, to them or to their team
	List<ChatMessage> Messages()
	{
		return GeneralUI.gameUI.chat.messages.FindAll(m => App.game.gameType != App.gameTypes.TCP || m.IsMessageValidForPlayer(App.online.player));
	}

	private void Send()
	{
		if (GeneralUI.gameUI.chatText.Trim() != GeneralUI.emptyString)
		{
			GeneralUI.gameUI.chat.Add(App.game.scenario.playerAlliance.player, App.game.scenario.state.turn, GeneralUI.gameUI.chatText, recipients, GeneralUI.gameUI.selectedHex);
			GeneralUI.gameUI.chatText = GeneralUI.emptyString;
			SoundPlayer.Play(SoundPlayer.enums.morse);
		}
	}

	void OnGUI()
	{
		if (!visible)
		{
			return;
		}
		GUI.depth = 90;
		int width = GeneralUI.gameUI.centerWidth;
		int posX = (Screen.width - width) / 2;
		int posY = Screen.height - GeneralUI.gameUI.centerHeight;
		int s = scale;
		GUI.DrawTexture(new Rect(posX, posY, width, GeneralUI.gameUI.centerHeight), background, ScaleMode.StretchToFill);

		if (GUI.Button(new Rect(posX + 10 * s / 100, posY + 6 * s / 100, 100 * s / 100, 20 * s / 100), Localisation.GetLocalText("chat_write"), page == 0 ? tabSelectedStyle : tabStyle))
		{
			Show(0);
		}
		if (GUI.Button(new Rect(posX + 114 * s / 100, posY + 6 * s / 100, 100 * s / 100, 20 * s / 100), Localisation.GetLocalText("chat_messages"), page == 1 ? tabSelectedStyle : tabStyle))
		{
			Show(1);
		}

		if (page == 0)
		{
			recipients = GUI.Toolbar(new Rect(posX + 10 * s / 100, posY + 32 * s / 100, 200 * s / 100, 20 * s / 100), recipients, recipientNames, tabStyle);
			GeneralUI.gameUI.chatText = GUI.TextField(new Rect(posX + 10 * s / 100, posY + 58 * s / 100, width - 130 * s / 100, 24 * s / 100), GeneralUI.gameUI.chatText, editStyle);
			if (GUI.Button(new Rect(posX + width - 114 * s / 100, posY + 56 * s / 100, 104 * s / 100, 28 * s / 100), Localisation.GetLocalText("send"), GeneralUI.instance.mainButton) || (Event.current.isKey && Event.current.keyCode == KeyCode.Return))
			{
				Send();
			}
		}
		else
		{
			int rows = (GeneralUI.gameUI.centerHeight - 40 * s / 100) / (lineHeight * s / 100);
			List<ChatMessage> messages = Messages();
			if (messages.Count > rows)
			{
				scrollPos = GeneralUI.scrollBarPaper.Vertical(posX + width - 20, posY + 32 * s / 100, 16, rows * lineHeight * s / 100, 0f, messages.Count, scrollPos, rows);
			}
			for (int i = 0; i < Mathf.Min(rows, messages.Count - (int)scrollPos); i++)
			{
				ChatMessage message = messages[i + (int)scrollPos];
				GUI.Label(new Rect(posX + 10 * s / 100, posY + (32 + i * lineHeight) * s / 100, width - 40, lineHeight * s / 100), message.turn + " " + message.sender.name + ": " + message.text, textStyle);
			}
		}
	}
}
