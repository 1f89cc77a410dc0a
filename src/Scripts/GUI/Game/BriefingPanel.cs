using UnityEngine;

public class BriefingPanel : MonoBehaviour
{
	public enum modes { briefing, allPowers, objectiveBriefing }
	public modes mode;

	public bool visible;
	public bool ready;

	public Texture2D background;
	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public GUIStyle buttonNext;

	protected int posX;
	protected int posY;
	protected int page;
	protected Objective objective;
	protected Texture2D avatar;

	public void Init(int x, int y)
	{
		posX = x;
		posY = y;
		ready = !App.scenarioController.briefing || App.game.scenario.playerAlliance.briefing.Count == 0;
		visible = false;
		enabled = false;
	}

	public void Show()
	{
		Show(objective);
	}

	public void Show(Objective setObjective)
	{
		objective = setObjective;
		if (objective != null)
		{
			mode = modes.objectiveBriefing;
		}
		else
		{
			mode = App.game.scenario.playerAlliance.factions.Count > 1 ? modes.allPowers : modes.briefing;
			page = 0;
			ShowPage();
		}
		OnShow();
		visible = true;
		enabled = true;
	}

	protected virtual void OnShow()
	{
		GeneralUI.gameUI.mode = GameUI.modes.briefing;
	}

	protected virtual void OnHide()
	{
		GeneralUI.gameUI.mode = GameUI.modes.selection;
	}

	public void Hide()
	{
		visible = false;
		enabled = false;
		if (mode != modes.objectiveBriefing)
		{
			ready = true;
		}
		GeneralUI.gameUI.ClearMarkers();
		OnHide();
	}

	protected void ShowPage()
	{
		GeneralUI.gameUI.ClearMarkers();
		if (page >= App.game.scenario.playerAlliance.briefing.Count)
		{
			return;
		}
		BriefingPage briefingPage = App.game.scenario.playerAlliance.briefing[page];
		avatar = LoadAsset.LoadContentTexture("Graphics/Avatars/avatar_" + briefingPage.avatar + ".png", false, false);
		if (briefingPage.hexes != null)
		{
			foreach (Hex hex in briefingPage.hexes)
			{
				GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.hexMarkerPrefab, HexActionMarker.Types.objective, hex);
			}
			if (briefingPage.hexes.Count > 0)
			{
				App.map.cameraControl.LookAt(briefingPage.hexes[0]);
			}
		}
	}

	protected string GetText()
	{
		if (mode == modes.objectiveBriefing)
		{
			return objective.text;
		}
		if (page >= App.game.scenario.playerAlliance.briefing.Count)
		{
			return Localisation.GetLocalScenarioText("scenario_descr");
		}
		return App.game.scenario.playerAlliance.briefing[page].text;
	}

	protected void Next()
	{
		SoundPlayer.Play(SoundPlayer.enums.buttonMain);
		page++;
		if (mode == modes.objectiveBriefing || page >= App.game.scenario.playerAlliance.briefing.Count)
		{
			Hide();
		}
		else
		{
			ShowPage();
		}
	}

	protected void Draw(int width, int height, int avatarSize)
	{
		GUI.DrawTexture(new Rect(posX, posY, width, height), background, ScaleMode.StretchToFill);
		int textX = posX + 16;
		if (mode != modes.objectiveBriefing && avatar != null)
		{
			GUI.DrawTexture(new Rect(posX + 12, posY + 14, avatarSize, avatarSize), avatar, ScaleMode.ScaleToFit);
			textX += avatarSize + 4;
		}
		string title = mode == modes.objectiveBriefing ? Localisation.GetLocalText(objective.primary ? "primary_objectives" : "secondary_objectives") : Localisation.GetLocalScenarioText("scenario_name");
		GUI.Label(new Rect(textX, posY + 12, posX + width - textX - 16, 20), title, titleStyle);
		GUI.Label(new Rect(textX, posY + 34, posX + width - textX - 16, height - 70), GetText(), textStyle);
		if (GUI.Button(new Rect(posX + width - 130, posY + height - 34, 118, 26), Localisation.GetLocalText(mode == modes.objectiveBriefing ? "close" : "continue"), buttonNext))
		{
			Next();
		}
	}
}
