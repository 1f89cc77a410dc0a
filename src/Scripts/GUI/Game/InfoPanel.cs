using UnityEngine;

public class InfoPanel : MonoBehaviour
{
	public bool visible;
	public Texture2D background;
	public GUIStyle titleStyle;
	public GUIStyle textStyle;

	private Unit unit;
	private Texture2D unitIcon;
	private int posX;
	private int posY;
	private Vector2 scrollPosition;

	public void Show(Unit setUnit)
	{
		unit = setUnit;
		unitIcon = Memory.LoadUIUnit(unit.state.unitType);
		posX = (Screen.width - background.width) / 2;
		posY = (Screen.height - background.height - GeneralUI.popupHeightOffset) / 2;
		scrollPosition = Vector2.zero;
		visible = true;
		gameObject.SetActive(visible);
	}

	public void Hide()
	{
		visible = false;
		gameObject.SetActive(visible);
	}

	public void Toggle(Unit setUnit)
	{
		if (visible && unit == setUnit)
		{
			Hide();
		}
		else
		{
			Show(setUnit);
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

	void OnGUI()
	{
		if (!visible)
		{
			return;
		}
		GUI.depth = 50;
		GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background);
		string name = unit.history.customName == GeneralUI.emptyString ? Localisation.GetLocalText("unit_" + unit.state.unitType.id) : unit.history.customName;
		GUI.Label(new Rect(posX + 20, posY + 20, background.width - 40, 24), name, titleStyle);
		if (unitIcon != null)
		{
			GUI.DrawTexture(new Rect(posX + 20, posY + 50, 169, 106), unitIcon, ScaleMode.ScaleToFit);
		}
		GUI.BeginGroup(new Rect(posX + 200, posY + 50, background.width - 220, background.height - 110));
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(background.width - 220), GUILayout.Height(background.height - 110));
		GUILayout.Label(Localisation.GetLocalText("unit_" + unit.state.unitType.id + "_descr"), textStyle);
		GUILayout.Label(Localisation.GetLocalText("unit_experience") + ": " + unit.state.experience, textStyle);
		GUILayout.Label(Localisation.GetLocalText("tooltip_strength") + ": " + unit.GetVisualStrength(App.game.actualGameState), textStyle);
		GUILayout.EndScrollView();
		GUI.EndGroup();
		if (GUI.Button(new Rect(posX + background.width - 248, posY + background.height - 50, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			Hide();
		}
	}
}
