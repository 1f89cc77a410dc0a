using UnityEngine;

public class OptionsPanel : MonoBehaviour
{
	public enum tabs { game, video, audio, files, replays }
	public tabs tab;

	public bool visible;
	public bool saveFinalReplayMode;

	public Texture2D background;
	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public FilesPanel filesPanel;

	public delegate void CloseFunc();
	private CloseFunc closeFunc;

	private int posX;
	private int posY;
	private string[] tabNames;
	private string[] difficultyNames;

	void Start()
	{
		LoadStrings();
		gameObject.SetActive(false);
	}

	public void LoadStrings()
	{
		tabNames = new string[] {
			Localisation.GetLocalText("options_game"),
			Localisation.GetLocalText("options_video"),
			Localisation.GetLocalText("options_audio"),
			Localisation.GetLocalText("options_files"),
			Localisation.GetLocalText("replays")
		};
		difficultyNames = new string[] {
			Localisation.GetLocalText("difficulty_0"),
			Localisation.GetLocalText("difficulty_1"),
			Localisation.GetLocalText("difficulty_2"),
			Localisation.GetLocalText("difficulty_3")
		};
	}

	public bool AllowAccess()
	{
		return !GeneralUI.popupDialog.visible && !ConsolePanel.visible && (App.mode != App.modes.scenario || !App.scenarioController.phaseProcessing);
	}

	public void Show()
	{
		Show(tab);
	}

	public void Show(tabs setTab)
	{
		Show(setTab, null);
	}

	public void Show(tabs setTab, CloseFunc setCloseFunc)
	{
		closeFunc = setCloseFunc;
		saveFinalReplayMode = setCloseFunc != null;
		posX = (Screen.width - 1024) / 2;
		posY = (Screen.height - 700 - GeneralUI.popupHeightOffset) / 2;
		visible = true;
		gameObject.SetActive(visible);
		SetTab(setTab);
	}

	private void SetTab(tabs setTab)
	{
		tab = setTab;
		filesPanel.SetPosition(posX + 15, posY + 90);
		if (tab == tabs.files)
		{
			filesPanel.Show(FilesPanel.modes.saveGames, App.mode == App.modes.scenario && App.game.gameType != App.gameTypes.SP ? "MP" : "SP");
		}
		else if (tab == tabs.replays)
		{
			filesPanel.Show(FilesPanel.modes.replays, "SP");
		}
		else
		{
			filesPanel.Hide();
		}
	}

	public void Hide()
	{
		if (!visible)
		{
			return;
		}
		visible = false;
		gameObject.SetActive(visible);
		filesPanel.Hide();
		Settings.Save();
		Settings.Apply();
		if (closeFunc != null)
		{
			CloseFunc func = closeFunc;
			closeFunc = null;
			saveFinalReplayMode = false;
			func();
		}
	}

	public void Toggle()
	{
		Toggle(tab);
	}

	public void Toggle(tabs setTab)
	{
		if (visible)
		{
			Hide();
		}
		else
		{
			Show(setTab);
		}
	}

	void Update()
	{
		if (visible && App.mode == App.modes.scenario)
		{
			CursorActions.controlsActive = false;
			App.map.cameraControl.controlsActive = false;
		}
	}

	private float Slider(int y, string text, float value, float max)
	{
		GUI.Label(new Rect(posX + 60, y, 300, 24), Localisation.GetLocalText(text), textStyle);
		return GUI.HorizontalSlider(new Rect(posX + 380, y + 6, 300, 16), value, 0f, max);
	}

	void OnGUI()
	{
		if (!visible)
		{
			return;
		}
		GUI.depth = -5;
		GUI.DrawTexture(new Rect(posX, posY, 1024, 700), background, ScaleMode.StretchToFill);
		GUI.Label(new Rect(posX + 30, posY + 20, 964, 30), Localisation.GetLocalText("options"), titleStyle);
		if (!saveFinalReplayMode)
		{
			int selected = GUI.Toolbar(new Rect(posX + 30, posY + 55, 964, 30), (int)tab, tabNames, GeneralUI.instance.tabStyle);
			if (selected != (int)tab)
			{
				SoundPlayer.Play(SoundPlayer.enums.tab);
				SetTab((tabs)selected);
			}
		}

		int y = posY + 110;
		switch (tab)
		{
			case tabs.game:
				GeneralUI.CheckBox(new Rect(posX + 60, y, 400, 24), ref Settings.tutorial, Localisation.GetLocalText("tutorial_setting"));
				GeneralUI.CheckBox(new Rect(posX + 60, y + 30, 400, 24), ref Settings.autoSaveTurn, Localisation.GetLocalText("options_autosave_turn"));
				GeneralUI.CheckBox(new Rect(posX + 60, y + 60, 400, 24), ref Settings.openQueue, Localisation.GetLocalText("options_open_queue"));
				GeneralUI.CheckBox(new Rect(posX + 60, y + 90, 400, 24), ref Settings.warning_unmoved, Localisation.GetLocalText("options_warning_unmoved"));
				GeneralUI.CheckBox(new Rect(posX + 60, y + 120, 400, 24), ref Settings.warning_fuel, Localisation.GetLocalText("options_warning_fuel"));
				GeneralUI.CheckBox(new Rect(posX + 60, y + 150, 400, 24), ref Settings.autoNews, Localisation.GetLocalText("options_auto_news"));
				if (GeneralUI.CheckBox(new Rect(posX + 60, y + 180, 400, 24), ref Settings.rightClickActions, Localisation.GetLocalText("options_right_click_actions")))
				{
					Settings.SetRightClickActions(Settings.rightClickActions);
				}
				Settings.playerAnimSpeed = Slider(y + 220, "options_player_speed", Settings.playerAnimSpeed, Settings.maxAnimSpeed);
				Settings.AIAnimSpeed = Slider(y + 250, "options_ai_speed", Settings.AIAnimSpeed, Settings.maxAnimSpeed);
				Settings.scrollSpeed = Slider(y + 280, "options_scroll_speed", Settings.scrollSpeed, 30f);
				GUI.Label(new Rect(posX + 60, y + 320, 300, 24), Localisation.GetLocalText("scenario_difficulty"), textStyle);
				Settings.scenarioDifficulty = (byte)GUI.Toolbar(new Rect(posX + 380, y + 320, 400, 24), Settings.scenarioDifficulty, difficultyNames, GeneralUI.instance.tabStyle);
				break;
			case tabs.video:
				GeneralUI.CheckBox(new Rect(posX + 60, y, 400, 24), ref Settings.fullScreen, Localisation.GetLocalText("options_fullscreen"));
				GeneralUI.CheckBox(new Rect(posX + 60, y + 30, 400, 24), ref Settings.bloom, Localisation.GetLocalText("options_bloom"));
				GeneralUI.CheckBox(new Rect(posX + 60, y + 60, 400, 24), ref Settings.enableGrid, Localisation.GetLocalText("options_grid"));
				GeneralUI.CheckBox(new Rect(posX + 60, y + 90, 400, 24), ref Settings.weather, Localisation.GetLocalText("options_weather"));
				GeneralUI.CheckBox(new Rect(posX + 60, y + 120, 400, 24), ref Settings.hardwareCursor, Localisation.GetLocalText("options_hardware_cursor"));
				GeneralUI.CheckBox(new Rect(posX + 60, y + 150, 400, 24), ref Settings.disableLoadingVideos, Localisation.GetLocalText("options_disable_videos"));
				Settings.renderQuality = (int)Slider(y + 190, "options_render_quality", Settings.renderQuality, 5f);
				break;
			case tabs.audio:
				Settings.volumeMusic = Slider(y, "options_volume_music", Settings.volumeMusic, 1f);
				Settings.volumeSFX = Slider(y + 30, "options_volume_sfx", Settings.volumeSFX, 1f);
				Settings.volumeAmbient = Slider(y + 60, "options_volume_ambient", Settings.volumeAmbient, 1f);
				break;
		}

		if (GUI.Button(new Rect(posX + 766, posY + 640, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			Hide();
		}
		Tooltip.Set(GUI.tooltip);
	}
}
