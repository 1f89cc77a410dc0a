/*
 * Shows a popup where an alliance picks a colour from a grid of colors with four columns. Show
 * records the alliance and marks colours already held by the given alliances as used. OnGUI draws
 * the grid: a used colour becomes a dimmed button that only carries a tooltip, while clicking any
 * other colour assigns it and hides the panel. PickRandomUnused separately returns a random colour
 * that no alliance holds, or white if all are taken.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColourPickerPanel : MonoBehaviour
{
	public bool visible;
	public Texture2D background;
	public GUIStyle titleStyle;
	public GUIStyle subTitleStyle;
	public GUIStyle colourButton;
	private int posX = 10, posY = 10;
	private Alliance selectedAlliance;
	private List<Alliance> alliances;
	public Color[] colors;
	private bool[] used;
	private int rows;

	void Start()
	{
		posX = (Screen.width - background.width) / 2;
		posY = (Screen.height - background.height - GeneralUI.popupHeightOffset) / 2;
		// Rounds up for a partial last row; e.g. 10 colours give 3 rows.
		rows = Mathf.CeilToInt(colors.Length / 4f);
	}

	public void Show(Alliance alliance)
	{
		Show(alliance, null);
	}

	public void Show(Alliance alliance, List<Alliance> alliances)
	{
		visible = true;
		selectedAlliance = alliance;
		this.alliances = alliances;
		// The used flags are rebuilt on every Show. The one-argument Show passes null, so nothing
		// is marked used.
		used = new bool[colors.Length];

		if (alliances != null)
		{
			foreach (Alliance alliance2 in alliances)
			{
				for (int j = 0; j < colors.Length; j++)
				{
					if (alliance2.color == colors[j])
					{
						used[j] = true;
					}
				}
			}
		}
	}

	public void Hide()
	{
		visible = false;
	}

	public void Toggle()
	{
		// Reopening goes through the one-argument Show, so no colours are marked used.
		if (visible)
			Hide();
		else Show(selectedAlliance);
	}

	void Update()
	{
	}

	void OnGUI()
	{
		if (visible)
		{
			GUI.depth = -9;
			GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop, true, 0);
			GUI.Label(new Rect(posX + 28, posY + 31, 228, 24), Localisation.GetLocalText("select_colour"), titleStyle);

			// i maps to column i%4 and row i/4, so xx + yy*4 equals i; e.g. i=6 gives column 2,
			// row 1, drawn at posX+144.
			for (int i = 0; i < colors.Length - 1; i++)
			{
				int xx = i % 4;
				int yy = i / 4;

				// The current colour is checked before the used flag, so it stays clickable, drawn
				// at half alpha, even when marked used.
				if(selectedAlliance.color == colors[xx + yy * 4])
				{
					GUI.color = colors[xx + yy * 4] * new Color(1, 1, 1, 0.5f);
				}
				else if (!used[xx + yy * 4])
				{
					GUI.color = colors[xx + yy * 4];
				}
				else
				{
					GUI.color = colors[xx + yy * 4] * new Color(1, 1, 1, 0.5f);
					// The click result is ignored; this button exists only to carry the "already
					// used" tooltip.
					GUI.Button(new Rect(posX + 38 + xx * 53, posY + 56 + yy * 53, 48, 48), new GUIContent(GeneralUI.emptyString, "tooltip_colour_already_used"), colourButton);
					GUI.color = Color.white;
					continue;
				}

				if (GUI.Button(new Rect(posX + 38 + xx * 53, posY + 56 + yy * 53, 48, 48), GeneralUI.emptyString, colourButton))
				{
					selectedAlliance.color = colors[xx + yy * 4];
					SoundPlayer.Play(SoundPlayer.enums.checkBox);
					Hide();
				}
				GUI.color = Color.white;
			}

			//close
			if (GUI.Button(new Rect(posX + 28, posY + 392, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
			{
				Hide();
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			}

			Tooltip.Set(GUI.tooltip);
			// A blank button over the whole panel, drawn last, catches clicks that no earlier
			// control used.
			GUI.Button(new Rect(posX, posY, background.width, background.height), GeneralUI.emptyString, GeneralUI.instance.emptyStyle);
		}
	}

	public Color PickRandomUnused(List<Alliance> alliances)
	{
		List<Color> col = new List<Color>();

		foreach (Color color in colors)
		{
			bool used = false;

			foreach (Alliance alliance in alliances)
			{
				if (alliance.color == color)
				{
					used = true;
					break;
				}
			}
			if (!used)
				col.Add(color);
		}

		if (col.Count > 0)
			return col[(int)Random.Range(0, col.Count)];

		return Color.white;
	}
}
