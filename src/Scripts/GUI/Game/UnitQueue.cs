using UnityEngine;
using System.Collections.Generic;

public class UnitQueue : MonoBehaviour
{
	public enum Type { all, deployed, undeployed, dead, import }

	public bool visible;
	public int filter;

	public Texture2D background;
	public GUIStyle tabStyle;
	public GUIStyle tabSelectedStyle;
	public GUIStyle boxStyle;
	public GUIStyle textStyle;

	protected int width = 230;
	protected int rowHeight = 60;
	protected int iconWidth = 80;

	private Alliance alliance;
	private bool callFromDeployUI;
	private float scrollPos;
	private List<Unit> units = new List<Unit>();
	private Dictionary<int, Texture2D> icons = new Dictionary<int, Texture2D>();

	public void Show(int setFilter, Alliance setAlliance)
	{
		Show(setFilter, setAlliance, false);
	}

	public void Show(Alliance setAlliance, bool setCallFromDeployUI)
	{
		Show(filter, setAlliance, setCallFromDeployUI);
	}

	public void Show(int setFilter, Alliance setAlliance, bool setCallFromDeployUI)
	{
		if (!setCallFromDeployUI)
		{
			scrollPos = 0;
		}
		filter = setFilter;
		alliance = setAlliance;
		callFromDeployUI = setCallFromDeployUI;
		visible = true;
		gameObject.SetActive(visible);
		Refresh(alliance);
	}

	public void Hide()
	{
		visible = false;
		gameObject.SetActive(visible);
	}

	public void Toggle()
	{
		Toggle(filter, alliance);
	}

	public void Toggle(int setFilter, Alliance setAlliance)
	{
		if (visible)
		{
			Hide();
		}
		else
		{
			Show(setFilter, setAlliance);
		}
		SoundPlayer.Play(SoundPlayer.enums.tab);
	}

	public void Clear()
	{
		units.Clear();
		foreach (Texture2D icon in icons.Values)
		{
			LoadAsset.Unload(icon);
		}
		icons.Clear();
		Hide();
	}

	public void Refresh()
	{
		Refresh(alliance);
	}

	public void Refresh(Alliance setAlliance)
	{
		alliance = setAlliance;
		units.Clear();
		foreach (Unit unit in GetAllUnits())
		{
			if (alliance != null && unit.faction.alliance.id != alliance.id)
			{
				continue;
			}
			bool add = false;
			switch ((Type)filter)
			{
				case Type.all: add = !unit.IsDead(); break;
				case Type.deployed: add = unit.IsDeployed(); break;
				case Type.undeployed: add = !unit.IsDeployed() && !unit.IsDead(); break;
				case Type.dead: add = unit.IsDead(); break;
				case Type.import: add = unit.IsImported(); break;
			}
			if (add)
			{
				units.Add(unit);
			}
		}
		scrollPos = Mathf.Min(scrollPos, Mathf.Max(0, units.Count - 1));
	}

	private List<Unit> GetAllUnits()
	{
		if (App.mode == App.modes.campaign)
		{
			List<Unit> list = new List<Unit>();
			foreach (Core core in App.game.campaign.cores)
			{
				foreach (Faction faction in core.factions)
				{
					list.AddRange(faction.state.units);
				}
			}
			return list;
		}
		return App.game.scenario.state.units;
	}

	void Update()
	{
		if (visible && App.mode != App.modes.campaign && Input.mousePosition.x < width)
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
		GUI.depth = 80;
		int height = Screen.height - GeneralUI.popupHeightOffset;
		GUI.DrawTexture(new Rect(0, 0, width, height), background, ScaleMode.StretchToFill);

		int tabWidth = width / 4;
		for (int i = 0; i < 4; i++)
		{
			if (GUI.Button(new Rect(i * tabWidth, 4, tabWidth, 24), new GUIContent(Localisation.GetLocalText("queue_" + ((Type)i).ToString()), "tooltip_queue_" + ((Type)i).ToString()), i == filter ? tabSelectedStyle : tabStyle))
			{
				SoundPlayer.Play(SoundPlayer.enums.tab);
				Show(i, alliance, callFromDeployUI);
			}
		}

		int rows = (height - 36) / rowHeight;
		if (units.Count > rows)
		{
			scrollPos = GeneralUI.scrollBarDefault.Vertical(width - 18, 34, 16, height - 40, 0f, units.Count, scrollPos, rows);
		}
		for (int i = 0; i < Mathf.Min(rows, units.Count - (int)scrollPos); i++)
		{
			Unit unit = units[i + (int)scrollPos];
			Rect rect = new Rect(4, 34 + i * rowHeight, width - 24, rowHeight - 4);
			string name = unit.history.customName == GeneralUI.emptyString ? Localisation.GetLocalText("unit_" + unit.state.unitType.id) : unit.history.customName;
			if (GUI.Button(rect, new GUIContent(GeneralUI.emptyString, name), boxStyle) && App.mode != App.modes.campaign)
			{
				SoundPlayer.Play(SoundPlayer.enums.unitSelect);
				CursorActions.SetSelectedUnit(unit);
				if (unit.IsDeployed())
				{
					App.map.cameraControl.LookAt(unit.state.hex);
				}
			}
			if (!icons.ContainsKey(unit.state.unitType.id))
			{
				icons.Add(unit.state.unitType.id, Memory.LoadUIUnit(unit.state.unitType));
			}
			GUI.DrawTexture(new Rect(rect.x + 4, rect.y + 4, iconWidth, rowHeight - 12), icons[unit.state.unitType.id], ScaleMode.ScaleToFit);
			GUI.Label(new Rect(rect.x + iconWidth + 8, rect.y + 4, rect.width - iconWidth - 12, rowHeight / 2 - 4), name, textStyle);
			GUI.Label(new Rect(rect.x + iconWidth + 8, rect.y + rowHeight / 2, rect.width - iconWidth - 12, rowHeight / 2 - 4), unit.GetVisualStrength(App.game.actualGameState).ToString(), textStyle);
		}
		Tooltip.Set(GUI.tooltip);
	}
}
