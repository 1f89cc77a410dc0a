/*
 * Shows a post-game statistics window drawn with Unity's immediate-mode GUI. It has a paper-style
 * chart assembled from atlas pieces, four tabs, a show/hide checkbox per alliance and, on the
 * kills tab, the highest-damage unit per unit category. ChangeTab builds a per-turn table from
 * alliance stats and clears each alliance's curve texture. Update then advances the animation one
 * pixel column per frame, and DrawDot stamps an alliance-coloured square into that alliance's
 * texture, so the curves grow over successive frames. Awake must run first, because it allocates
 * the per-alliance textures and arrays, all indexed by alliance.id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PostGameStatsPanel : MonoBehaviour
{
	/// <summary>
	/// Source of the background, tab, paper and unit-box images; the Rect fields below select parts
	/// of it in coordinates normalised to a 1024-pixel texture.
	/// </summary>
	public Texture2D atlas;
	public Texture2D tabImages;
	public Texture2D colourBox;
	/// <summary>
	/// Only the width and height of drawDot are used when stamping; every pixel in the square is
	/// set to the alliance colour.
	/// </summary>
	public Texture2D drawDot;
	Texture2D graphLine;
	Texture2D graphLineLight;
	public GUIStyle numberCenterStyle;
	public GUIStyle numberRightStyle;
	public GUIStyle textStyle;
	public GUIStyle textCenterStyle;
	public bool visible = true;

	/// <summary>
	/// One transparent diagramWidth x diagramHeight texture per alliance, indexed by alliance.id,
	/// so ids must run from 0 to alliances.Count - 1.
	/// </summary>
	Texture2D[] curvesPlains;
	/// <summary>
	/// Decides both whether an alliance's curve is drawn and whether its units compete in
	/// GetKillers.
	/// </summary>
	bool[] displayAlliance;

	/// <summary>
	/// Pixel measurements divided by 1024; e.g. backGround selects a 796 x 760 pixel region, the
	/// same size OnGUI draws it at.
	/// </summary>
	Rect backGround = new Rect(0, 0, 796.0f / 1024, 760.0f / 1024);
	Rect unitBox = new Rect(256.0f / 1024, 863.0f / 1024, 233.0f / 1024, 161.0f / 1024);
	Rect tabsBar = new Rect(256.0f / 1024, 768.0f / 1024, 768.0f / 1024, 64.0f / 1024);

	/// <summary>
	/// Highlighted tab images, in the same order as the tabs enum values.
	/// </summary>
	Rect[] tabParts = {
		new Rect(490.0f / 1024, 960.0f / 1024, 172.0f / 1024, 64.0f / 1024),
		new Rect(672.0f / 1024, 960.0f / 1024, 172.0f / 1024, 64.0f / 1024),
		new Rect(490.0f / 1024, 896.0f / 1024, 172.0f / 1024, 64.0f / 1024),
		new Rect(672.0f / 1024, 896.0f / 1024, 172.0f / 1024, 64.0f / 1024)
	};

	/// <summary>
	/// Nine-slice pieces: 0-3 are 16 px corners, 4-5 the top and bottom edges, 6-7 the left and
	/// right edges, 8 the centre; OnGUI stretches the edges and centre between the corners.
	/// </summary>
	Rect[] paperParts = {
		new Rect(0.0f / 1024, 1008.0f / 1024, 16.0f / 1024, 16.0f / 1024),
		new Rect(240.0f / 1024, 1008.0f / 1024, 16.0f / 1024, 16.0f / 1024),
		new Rect(0.0f / 1024, 768.0f / 1024, 16.0f / 1024, 16.0f / 1024),
		new Rect(240.0f / 1024, 768.0f / 1024, 16.0f / 1024, 16.0f / 1024),
		new Rect(16.0f / 1024, 1008.0f / 1024, 224.0f / 1024, 16.0f / 1024),
		new Rect(16.0f / 1024, 768.0f / 1024, 224.0f / 1024, 16.0f / 1024),
		new Rect(0.0f / 1024, 784.0f / 1024, 16.0f / 1024, 224.0f / 1024),
		new Rect(240.0f / 1024, 784.0f / 1024, 16.0f / 1024, 224.0f / 1024),
		new Rect(16.0f / 1024, 784.0f / 1024, 224.0f / 1024, 224.0f / 1024)
	};

	enum tabs { units = 0, kills = 1, territory = 2, resources = 3 }
	tabs tab = tabs.kills;
	/// <summary>
	/// Turn segment being animated; Update keeps it equal to 1 + curveTime / curveXDistance.
	/// </summary>
	int curveTurn = 1;
	int drawSpeed = 10;
	/// <summary>
	/// Pixels per turn, set in Awake with integer division, e.g. 709 / 25 turns = 28.
	/// </summary>
	int curveXDistance = 11;
	int curveYDistance = 11;
	int diagramWidth = 709;
	int diagramHeight = 330;
	int diagramPadding = 5;
	/// <summary>
	/// Top-left corner of the 796 x 760 panel, set once in Awake.
	/// </summary>
	int posX, posY;

	float totalTime;
	int curveTime;
	float prevCurveTime;
	int displayedTurns;

	string[] tabNames;
	/// <summary>
	/// One row per turn, each indexed by alliance.id; maxValue is the largest entry rounded up to a
	/// multiple of 10, never below 10.
	/// </summary>
	List<int[]> data;
	int maxValue;


	string[] killerTitles = new string[3];
	Unit[] killers = new Unit[3];
	/// <summary>
	/// [category id, alliance id] → that alliance's unit with the most total damage in that
	/// category; category ids 0-2 line up with killerTitles. killers holds the best across
	/// displayed alliances.
	/// </summary>
	Unit[,] killersPerAlliance;



	// Use this for initialization
	void Awake()
	{
		posX = (Screen.width - 796) / 2;
		// Centres the panel in the screen area left above the main UI bar.
		posY = (Screen.height - 760 - GeneralUI.gameUI.mainHeight) / 2;
		atlas.wrapMode = TextureWrapMode.Repeat;

		killersPerAlliance = new Unit[3, App.game.scenario.alliances.Count];

		killerTitles[0] = Localisation.GetLocalText("stats_killer_ground");
		killerTitles[1] = Localisation.GetLocalText("stats_killer_naval");
		killerTitles[2] = Localisation.GetLocalText("stats_killer_air");

		displayedTurns = App.game.scenario.state.turn;
		curveXDistance = diagramWidth / displayedTurns;

		displayAlliance = new bool[App.game.scenario.alliances.Count];
		curvesPlains = new Texture2D[App.game.scenario.alliances.Count];
		foreach (Alliance alliance in App.game.scenario.alliances)
		{
			// Alliances with id 0 and 1 start hidden; OnGUI also only offers checkboxes from index
			// 2 on.
			if (alliance.id > 1) displayAlliance[alliance.id] = true;
			else displayAlliance[alliance.id] = false;

			Texture2D tex = new Texture2D(diagramWidth, diagramHeight);
			Functions.FillTexture(tex, new Color(1.0f, 1.0f, 1.0f, 0));
			curvesPlains[alliance.id] = tex;

			foreach (Faction faction in alliance.factions)
			{
				foreach (Unit unit in faction.state.units)
				{
					// Only units that dealt damage compete; because the comparison is strict, the
					// first unit found wins a tie.
					if (unit.history.GetTotalDamage() > 0)
					{
						if (killersPerAlliance[unit.state.originalType.category.id, alliance.id] == null ||
							unit.history.GetTotalDamage() >
							killersPerAlliance[unit.state.originalType.category.id, alliance.id].history.GetTotalDamage())
						{
							killersPerAlliance[unit.state.originalType.category.id, alliance.id] = unit;
						}
					}
				}
			}
		}

		// Tiny semi-transparent textures that GUI.DrawTexture stretches into the chart's grid
		// lines.
		graphLine = new Texture2D(2, 2);
		Functions.FillTexture(graphLine, new Color(0.32f, 0.27f, 0.26f, 0.2f));
		graphLineLight = new Texture2D(2, 2);
		Functions.FillTexture(graphLineLight, new Color(0.32f, 0.27f, 0.26f, 0.1f));

		tabNames = new string[] {
			Localisation.GetLocalText("stats_tab_units")
			, Localisation.GetLocalText("stats_tab_kills")
			, Localisation.GetLocalText("stats_tab_territory")
			, Localisation.GetLocalText("stats_tab_resources")
		};

		// Fills data and killers before the first OnGUI call.
		ChangeTab(tabs.kills);
	}

	public void Show()
	{
		visible = true;
		// Rebuilds the data and clears the curves, so the animation replays from the first turn
		// each time the panel is shown.
		ChangeTab(tab);
	}

	public void Hide()
	{
		visible = false;
	}

	public void Toggle()
	{
		if (visible) Hide();
		else Show();
	}

	// Update is called once per frame
	void Update()
	{
		if (visible)
		{
			// Suspends map cursor and camera input while the panel is open.
			CursorActions.controlsActive = false;
			App.map.cameraControl.controlsActive = false;
		}
		// The animation also advances while the panel is hidden. The early return stops before the
		// last segment, because DrawDot reads data[curveTurn + 1]. E.g. with curveXDistance 28,
		// curveTime 28 gives curveTurn 2.
		if (curveTurn < App.game.scenario.state.turn - 1)
		{
			curveTime++;
			curveTurn = 1 + curveTime / curveXDistance;
			if (curveTurn >= App.game.scenario.state.turn - 1) return;
			foreach (Alliance alliance in App.game.scenario.alliances)
			{
				DrawDot(alliance, curvesPlains[alliance.id]);
			}
		}
	}

	void OnGUI()
	{
		if (visible)
		{
			// A lower depth draws on top of GUI code that uses a higher depth.
			GUI.depth = -5;

			GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 796, 760), atlas, backGround);
			GUI.DrawTextureWithTexCoords(new Rect(posX + 11, posY + 20, 768, 64), atlas, tabsBar);

			// Corners sit at fixed offsets; the edges and centre fill the 687 x 308 area between
			// them.
			GUI.DrawTextureWithTexCoords(new Rect(posX + 36, posY + 85, 16, 16), atlas, paperParts[0]);
			GUI.DrawTextureWithTexCoords(new Rect(posX + 739, posY + 85, 16, 16), atlas, paperParts[1]);
			GUI.DrawTextureWithTexCoords(new Rect(posX + 36, posY + 409, 16, 16), atlas, paperParts[2]);
			GUI.DrawTextureWithTexCoords(new Rect(posX + 739, posY + 409, 16, 16), atlas, paperParts[3]);

			GUI.DrawTextureWithTexCoords(new Rect(posX + 52, posY + 85, 687, 16), atlas, paperParts[4]);
			GUI.DrawTextureWithTexCoords(new Rect(posX + 52, posY + 409, 687, 16), atlas, paperParts[5]);
			GUI.DrawTextureWithTexCoords(new Rect(posX + 36, posY + 101, 16, 308), atlas, paperParts[6]);
			GUI.DrawTextureWithTexCoords(new Rect(posX + 739, posY + 101, 16, 308), atlas, paperParts[7]);
			GUI.DrawTextureWithTexCoords(new Rect(posX + 52, posY + 101, 687, 308), atlas, paperParts[8]);

			switch (tab)
			{
				case tabs.units:
					GUI.DrawTextureWithTexCoords(new Rect(posX + 18, posY + 20, 172, 64), atlas, tabParts[0], false);
					break;
				case tabs.kills:
					GUI.DrawTextureWithTexCoords(new Rect(posX + 212, posY + 20, 172, 64), atlas, tabParts[1], false);
					break;
				case tabs.territory:
					GUI.DrawTextureWithTexCoords(new Rect(posX + 407, posY + 20, 172, 64), atlas, tabParts[2], false);
					break;
				case tabs.resources:
					GUI.DrawTextureWithTexCoords(new Rect(posX + 601, posY + 20, 172, 64), atlas, tabParts[3], false);
					break;
			}

			if (GUI.Button(new Rect(posX + 18, posY + 23, 172, 40), tabNames[0], GeneralUI.instance.tabStyle))
			{
				ChangeTab(tabs.units);
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}
			if (GUI.Button(new Rect(posX + 212, posY + 23, 172, 40), tabNames[1], GeneralUI.instance.tabStyle))
			{
				ChangeTab(tabs.kills);
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}
			if (GUI.Button(new Rect(posX + 407, posY + 23, 172, 40), tabNames[2], GeneralUI.instance.tabStyle))
			{
				ChangeTab(tabs.territory);
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}
			if (GUI.Button(new Rect(posX + 601, posY + 23, 172, 40), tabNames[3], GeneralUI.instance.tabStyle))
			{
				ChangeTab(tabs.resources);
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}

			// X-axis label and line every 10 turns, spaced curveXDistance * 10 px apart; 25 turns
			// gives labels 0, 10 and 20.
			for (int i = 0; i <= displayedTurns / 10; i++)
			{
				GUI.Label(new Rect(posX + 60 + curveXDistance * i * 10, posY + 80 + curvesPlains[0].height, 20, 20), (i * 10).ToString(), numberCenterStyle);
				GUI.DrawTexture(new Rect(posX + 70 + curveXDistance * i * 10, posY + 80 + curvesPlains[0].height - diagramHeight, 2, diagramHeight - diagramPadding * 2), graphLine);
			}

			// maxValue is a multiple of 10 and at least 10, so the step is at least 1; e.g.
			// maxValue 40 gives step 4 and lines at 1, 5, ..., 37.
			int markerSpacing = maxValue / 10;
			for (int i = 1; i <= maxValue; i += markerSpacing)
			{
				GUI.Label(new Rect(posX + 50, posY + 69 + curvesPlains[0].height - (curvesPlains[0].height / (float)maxValue) * i, 20, 20), i.ToString(), numberRightStyle);
				GUI.DrawTexture(new Rect(posX + 72, posY + 78 + curvesPlains[0].height - (curvesPlains[0].height / (float)maxValue) * i, diagramWidth - diagramPadding * 2, 2), graphLineLight);
			}

			foreach (Alliance alliance in App.game.scenario.alliances)
			{
				// All visible curves are alpha-blended into the same rectangle, so later alliances
				// draw over earlier ones.
				if (displayAlliance[alliance.id]) GUI.DrawTexture(new Rect(posX + 41, posY + 90, curvesPlains[0].width, curvesPlains[0].height), curvesPlains[alliance.id], ScaleMode.ScaleAndCrop, true);
			}




			for (int i = 2; i < App.game.scenario.alliances.Count; i++)
			{
				Alliance alliance = App.game.scenario.alliances[i];
				DrawPlayerName(alliance, posX + 52 + 150 * (i - 2), posY + 623);
			}



			// index only advances for non-null killers, so an empty category leaves no gap between
			// boxes.
			if (tab == tabs.kills)
			{
				int index = 0;
				for (int k = 0; k < 3; k++)
				{
					int x = posX + 33 + (int)(245.5f * index);
					int y = posY + 440;

					if (killers[k] != null)
					{
						GUI.DrawTextureWithTexCoords(new Rect(x, y, 233, 161), atlas, unitBox);
						GUI.DrawTexture(new Rect(x + 12, y + 15, 211, 133), Memory.LoadUIUnit(killers[k].state.originalType));
						GUI.Label(new Rect(x + 16, y + 3, 202, 18), killerTitles[k], textCenterStyle);

						// Tints only the colour box, then resets to white so later draws keep
						// their own colours.
						GUI.color = killers[k].faction.alliance.color;
						GUI.DrawTexture(new Rect(x + 14, y + 131, 22, 16), GeneralUI.instance.colourBox, ScaleMode.ScaleAndCrop, false);
						GUI.color = Color.white;
						GUI.Label(new Rect(x + 42, y + 132, 233, 20), killers[k].history.GetOriginalName(), textStyle);
						index++;
					}
				}
			}


			if (GUI.Button(new Rect(posX  + 282, posY + 694, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
			{
				Hide();

				SoundPlayer.Play(SoundPlayer.enums.buttonMain);

				// When outcome is not -1, closing also shows the loading screen and exits the
				// scenario; otherwise it only hides the panel.
				if (App.game.scenario.outcome != -1)
				{
					GeneralUI.InitLoading(false);
					App.game.scenario.Exit();
				}
			}
			Tooltip.Set(GUI.tooltip);
		}
	}

	/// <summary>
	/// Stamps one square of alliance colour at column curveTime. Its height comes from linear
	/// interpolation between data[curveTurn] and data[curveTurn + 1], scaled so maxValue fills the
	/// inner height. SetPixel counts y from the bottom, so larger values plot higher.
	/// </summary>
	void DrawDot(Alliance alliance, Texture2D texture)
	{
		Color[] colors = drawDot.GetPixels();

		float x = diagramPadding + curveTime;
		float y = diagramPadding + data[curveTurn][alliance.id] * (texture.height - diagramPadding * 2) / (float)maxValue;

		// E.g. a 330 px texture gives an inner height of 320. With maxValue 20, values 4 → 8,
		// curveXDistance 35 and curveTime 52 (curveTurn 2), y = 5 + 64 + 17 * 4 * 320 / 20 / 35 ≈
		// 100.1, before subtracting half the dot height.
		y += curveTime % curveXDistance * (data[curveTurn + 1][alliance.id] - data[curveTurn][alliance.id]) * (texture.height - diagramPadding * 2) / (float)maxValue / curveXDistance;

		x -= drawDot.width / 2;
		y -= drawDot.height / 2;

		int originX = Mathf.FloorToInt(x);
		int originY = Mathf.FloorToInt(y);
		// A fractional position widens the square by one pixel so it covers both neighbouring
		// pixels.
		int drawWidth = Mathf.CeilToInt(x) - originX + drawDot.width;
		int drawHeight = Mathf.CeilToInt(y) - originY + drawDot.height;

		for (int j = 0; j < drawWidth; j++)
		{
			for (int k = 0; k < drawHeight; k++)
			{
				Color col = Color.white;
				texture.SetPixel(originX + j, originY + k, col * alliance.color);
			}
		}
		texture.Apply();
	}
	/// <summary>
	/// Places a drawDot-sized square using whole-pixel spacing, curveXDistance per turn and
	/// curveYDistance per unit, instead of DrawDot's float scaling.
	/// </summary>
	void DrawCurve(Alliance alliance, Texture2D texture)
	{
		Color[] colors = drawDot.GetPixels();

		int previousX = diagramPadding + (curveTurn - 1) * curveXDistance;
		int previousY = diagramPadding + data[curveTurn - 1][alliance.id] * curveYDistance;

		int x = previousX + curveTime * curveXDistance;
		int y = previousY + curveTime * (data[curveTurn][alliance.id] - data[curveTurn - 1][alliance.id]) * curveYDistance;

		x -= drawDot.width / 2;
		y -= drawDot.height / 2;

		for (int j = 0; j < drawDot.width; j++)
		{
			for (int k = 0; k < drawDot.height; k++)
			{
				Color col = Color.white;
				texture.SetPixel(previousX + j, previousY + k, col * alliance.color);
			}
		}
		texture.Apply();
	}
	void DrawPlayerName(Alliance alliance, int x, int y)
	{
		string name;

		// Outside single player, the label is the human player's name or an AI placeholder; in
		// single player it describes the alliance's relation to the player's alliance.
		if (App.game.gameType != App.gameTypes.SP)
		{
			if (alliance.control == AllianceControl.type.human) name = alliance.player.name;
			else name = Localisation.GetLocalText("pbem_ai_slot");
		}
		else
		{
			if (alliance.control == AllianceControl.type.human) name = Localisation.GetLocalText("player");
			else if (alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance)) name = Localisation.GetLocalText("ally");
			else if (alliance.IsHostileToAlliance(App.game.scenario.playerAlliance)) name = Localisation.GetLocalText("enemy");
			else name = Localisation.GetLocalText("neutral");
		}
		GUI.color = alliance.color;
		// When GeneralUI.CheckBox returns true, the killer boxes are recomputed so they only
		// consider displayed alliances.
		if (GeneralUI.CheckBox(new Rect(x, y, 150, 30), ref displayAlliance[alliance.id], name))
		{
			GetKillers();
		}
		GUI.color = Color.white;
	}

	void ChangeTab(tabs newTab)
	{
		tab = newTab;
		drawSpeed = App.game.scenario.turnLimit * 2;
		curveTime = 0;
		curveTurn = 1;
		// Starting at 10 keeps the axis at least 0-10 even when every value is zero.
		maxValue = 10;

		foreach (Alliance alliance in App.game.scenario.alliances)
		{
			Functions.FillTexture(curvesPlains[alliance.id], new Color(1.0f, 1.0f, 1.0f, 0.0f));
		}

		data = new List<int[]>();

		if (tab == tabs.resources)
		{
			// Resources read stats from turn 0; the other tabs leave row 0 as zeros and start
			// reading at turn 1.
			for (int i = 0; i < App.game.scenario.state.turn; i++)
			{
				data.Add(new int[App.game.scenario.alliances.Count]);
				foreach (Alliance alliance in App.game.scenario.alliances)
				{
					data[i][alliance.id] = alliance.stats.resources[i];
					if (maxValue < data[i][alliance.id])
					{
						maxValue = data[i][alliance.id];
					}
				}
			}
		}
		else if (tab == tabs.kills)
		{
			data.Add(new int[App.game.scenario.alliances.Count]);
			for (int i = 1; i < App.game.scenario.state.turn; i++)
			{
				data.Add(new int[App.game.scenario.alliances.Count]);
				foreach (Alliance alliance in App.game.scenario.alliances)
				{
					// Running total, e.g. per-turn kills 0, 2, 3 become 0, 2, 5.
					data[i][alliance.id] = data[i - 1][alliance.id] + alliance.stats.unitsKilled[i];
					if (maxValue < data[i][alliance.id])
					{
						maxValue = data[i][alliance.id];
					}
				}
			}

			GetKillers();
		}
		else if (tab == tabs.units)
		{
			data.Add(new int[App.game.scenario.alliances.Count]);
			for (int i = 1; i < App.game.scenario.state.turn; i++)
			{
				data.Add(new int[App.game.scenario.alliances.Count]);
				foreach (Alliance alliance in App.game.scenario.alliances)
				{
					// Alliances whose unitsOwned list is empty keep zeros for every turn.
					if (alliance.stats.unitsOwned.Count != 0)
					{
						data[i][alliance.id] = alliance.stats.unitsOwned[i];
						if (maxValue < data[i][alliance.id])
						{
							maxValue = data[i][alliance.id];
						}
					}
				}
			}
		}
		else if (tab == tabs.territory)
		{
			data.Add(new int[App.game.scenario.alliances.Count]);
			for (int turn = 1; turn < App.game.scenario.state.turn; turn++)
			{
				data.Add(new int[App.game.scenario.alliances.Count]);
				foreach (Alliance alliance in App.game.scenario.alliances)
				{
					data[turn][alliance.id] = alliance.stats.territory[turn];
					if (maxValue < data[turn][alliance.id])
					{
						maxValue = data[turn][alliance.id];
					}
				}
			}
		}
		// Rounds up to a multiple of 10: 37 becomes 40, and 40 stays 40.
		maxValue = Mathf.CeilToInt(maxValue / 10.0f) * 10;
		// Whole pixels per unit, e.g. (330 - 10) / 40 = 8.
		curveYDistance = (curvesPlains[0].height - diagramPadding * 2) / maxValue;
	}

	/// <summary>
	/// For each category, keeps the highest-damage unit among displayed alliances. An empty slot
	/// accepts the alliance's entry even when it is null, so later alliances can still fill it; if
	/// no displayed alliance has a unit in a category, that box is not drawn.
	/// </summary>
	void GetKillers()
	{
		for (int i = 0; i < 3; i++) killers[i] = null;
		foreach (Alliance alliance in App.game.scenario.alliances)
		{
			if (displayAlliance[alliance.id])
				for (int i = 0; i < 3; i++)
					if (killers[i] == null || killersPerAlliance[i, alliance.id] != null && killersPerAlliance[i, alliance.id].history.GetTotalDamage() > killers[i].history.GetTotalDamage())
						killers[i] = killersPerAlliance[i, alliance.id];
		}
	}
}
