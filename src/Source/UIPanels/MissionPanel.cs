using UnityEngine;
using System.Collections.Generic;

public class MissionPanel
{
	private int selectedAlliance;
	private int selectedPage;
	private string[] allianceNames;

	public void Init()
	{
		allianceNames = new string[App.game.scenario.alliances.Count];
		for (int i = 0; i < allianceNames.Length; i++)
		{
			allianceNames[i] = Localisation.GetLocalText("alliance") + " " + App.game.scenario.alliances[i].id;
		}
		selectedAlliance = 0;
		selectedPage = 0;
	}

	public void DisplayContent(int posX, int posY)
	{
		if (allianceNames.Length != App.game.scenario.alliances.Count)
		{
			Init();
		}
		GUIStyle textStyle = GeneralUI.instance.metalTextDefault;
		GUIStyle editStyle = GeneralUI.instance.editStyle;

		selectedAlliance = GUI.Toolbar(new Rect(posX + 50, posY + 100, 900f, 30f), selectedAlliance, allianceNames, GeneralUI.instance.panelButton);
		Alliance alliance = App.game.scenario.alliances[selectedAlliance];
		selectedPage = Mathf.Min(selectedPage, Mathf.Max(0, alliance.briefing.Count - 1));

		// briefing pages
		GUI.Label(new Rect(posX + 50, posY + 140, 250f, 30f), Localisation.GetLocalText("editor_briefing"), textStyle);
		if (GUI.Button(new Rect(posX + 300, posY + 140, 30f, 30f), "<", GeneralUI.instance.panelButton) && selectedPage > 0)
		{
			selectedPage--;
		}
		GUI.Label(new Rect(posX + 335, posY + 140, 80f, 30f), (alliance.briefing.Count == 0 ? 0 : selectedPage + 1) + " / " + alliance.briefing.Count, textStyle);
		if (GUI.Button(new Rect(posX + 420, posY + 140, 30f, 30f), ">", GeneralUI.instance.panelButton) && selectedPage < alliance.briefing.Count - 1)
		{
			selectedPage++;
		}
		if (GUI.Button(new Rect(posX + 460, posY + 140, 30f, 30f), "+", GeneralUI.instance.panelButton))
		{
			alliance.briefing.Add(new BriefingPage(GeneralUI.emptyString, 0));
			selectedPage = alliance.briefing.Count - 1;
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
		}
		if (alliance.briefing.Count > 0 && GUI.Button(new Rect(posX + 495, posY + 140, 30f, 30f), "-", GeneralUI.instance.panelButton))
		{
			alliance.briefing.RemoveAt(selectedPage);
			selectedPage = Mathf.Max(0, selectedPage - 1);
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
		}
		if (selectedPage < alliance.briefing.Count)
		{
			BriefingPage page = alliance.briefing[selectedPage];
			page.text = GUI.TextArea(new Rect(posX + 50, posY + 175, 900f, 150f), page.text, GeneralUI.instance.editLargeStyle);
			GUI.Label(new Rect(posX + 50, posY + 330, 250f, 30f), Localisation.GetLocalText("editor_avatar"), textStyle);
			int.TryParse(GUI.TextField(new Rect(posX + 300, posY + 330, 60f, 24f), page.avatar.ToString(), editStyle), out page.avatar);
		}

		// objectives
		DisplayObjectives(posX + 50, posY + 370, alliance, alliance.objectives, true, "primary_objectives");
		DisplayObjectives(posX + 500, posY + 370, alliance, alliance.objectives2, false, "secondary_objectives");
	}

	private void DisplayObjectives(int x, int y, Alliance alliance, List<Objective> objectives, bool primary, string title)
	{
		GUI.Label(new Rect(x, y, 300f, 30f), Localisation.GetLocalText(title), GeneralUI.instance.metalTextDefault);
		if (GUI.Button(new Rect(x + 410, y, 30f, 30f), "+", GeneralUI.instance.panelButton))
		{
			objectives.Add(new Objective(alliance, GeneralUI.emptyString, GeneralUI.emptyString, primary));
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
		}
		for (int i = 0; i < objectives.Count; i++)
		{
			objectives[i].text = GUI.TextField(new Rect(x, y + 35 + i * 28, 400f, 24f), objectives[i].text, GeneralUI.instance.editStyle);
			if (GUI.Button(new Rect(x + 410, y + 33 + i * 28, 30f, 26f), "-", GeneralUI.instance.panelButton))
			{
				objectives.RemoveAt(i);
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				return;
			}
		}
	}
}
