/*
 * Draws a column of portrait boxes near the top right of the screen for the player's commanders
 * that have no unit, and lets an available commander be picked for attaching. Refresh fills two
 * parallel lists, commanders and their portraits, so one index serves both while drawing. OnGUI
 * draws only under four conditions: the component is visible, the UI template is shown, no phase
 * is being processed, and it is the player's alliance's turn. It then picks the full or minimised
 * layout. While the mouse is over a box, the drawing code clears CursorActions.controlsActive so
 * the next Update ignores map clicks under the box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommanderBoxes : MonoBehaviour
{
	/// <summary>
	/// Kept index-aligned with portraits; the two lists are only rebuilt together in Refresh.
	/// </summary>
	private List<Commander> commanders = new List<Commander>();

	private List<Texture2D> portraits = new List<Texture2D>();

	public Texture2D atlas;

	public Texture2D clock;

	private bool minimised;

	public GUIStyle frameStyle;

	public GUIStyle timerStyle;

	public GUIStyle woundedStyle;

	public GUIStyle imprisonedStyle;

	public GUIStyle detachingStyle;

	public GUIStyle minimiseStyle;

	private GUIContent tooltip_maximise;

	private GUIContent tooltip_minimise;

	private GUIContent tooltip_attach;

	private GUIContent tooltip_imprisoned;

	private GUIContent tooltip_wounded;

	private GUIContent tooltip_deattaching;

	private int posX;

	private int posY;

	public bool visible;

	private void Awake()
	{
		// Anchors the 197-pixel-wide boxes 10 pixels from the right edge, e.g. a Screen.width of
		// 1920 gives posX 1713; the value is taken once here, so later resolution changes do not
		// move it.
		this.posX = Screen.width - 197 - 10;
		this.posY = 10;
		// The tooltip text goes in GUIContent's tooltip field; OnGUI reads GUI.tooltip after
		// drawing and hands it to Tooltip.Set.
		this.tooltip_maximise = new GUIContent(GeneralUI.emptyString, "tooltip_maximise_commanders");
		this.tooltip_minimise = new GUIContent(GeneralUI.emptyString, "tooltip_minimise_commanders");
		this.tooltip_attach = new GUIContent(GeneralUI.emptyString, "tooltip_attach_commander");
		this.tooltip_imprisoned = new GUIContent(GeneralUI.emptyString, "tooltip_imprisoned_commander");
		this.tooltip_wounded = new GUIContent(GeneralUI.emptyString, "tooltip_wounded_commander");
		this.tooltip_deattaching = new GUIContent(GeneralUI.emptyString, "tooltip_detaching_commander");
	}

	public void Show()
	{
		this.visible = true;
		// Refresh calls Hide when no commander qualifies.
		this.Refresh();
		this.enabled = true;
	}

	public void Hide()
	{
		this.visible = false;
		this.enabled = false;
	}

	private void OnGUI()
	{
		if (this.visible && GeneralUI.gameUI.UItemplate.visible && !App.scenarioController.phaseProcessing && App.game.scenario.State(App.game.actualGameState).currentAlliance.id == App.game.scenario.playerAlliance.id)
		{
			GUI.depth = -1;
			if (this.minimised)
			{
				this.MinGUI();
			}
			else
			{
				this.MaxGUI();
			}
			Tooltip.Set(GUI.tooltip);
		}
	}

	private void MaxGUI()
	{
		int num = 0;
		foreach (Commander current in this.commanders)
		{
			// Boxes are 202 pixels tall on a 212-pixel stride, so box n starts at posY + 212n,
			// leaving a 10-pixel gap.
			int num2 = this.posY + num * 212;
			if (GeneralUI.mouseX > this.posX && GeneralUI.mouseX < this.posX + 197 && GeneralUI.mouseY > num2 && GeneralUI.mouseY < num2 + 202)
			{
				// Unity runs OnGUI after Update, and CursorActions.Update sets this flag back to
				// true at its end, so this blocks only the following Update and must be repeated
				// every frame the mouse stays here.
				CursorActions.controlsActive = false;
			}
			// The frame is drawn from two atlas regions, one beneath and one above the portrait.
			GUI.DrawTextureWithTexCoords(new Rect((float)this.posX, (float)num2, 197f, 202f), this.atlas, new Rect(0f, 0.197265625f, 0.192382813f, 0.197265625f));
			GUI.DrawTexture(new Rect((float)(this.posX + 14), (float)(num2 + 15), 170f, 170f), this.portraits[num], ScaleMode.ScaleAndCrop, true, 0f);
			GUI.DrawTextureWithTexCoords(new Rect((float)this.posX, (float)num2, 197f, 202f), this.atlas, new Rect(0f, 0f, 0.192382813f, 0.197265625f));
			if (GUI.Button(new Rect((float)(this.posX + 160), (float)(num2 + 20), 19f, 19f), this.tooltip_minimise, this.minimiseStyle))
			{
				this.minimised = true;
			}
			// A time of zero makes the commander clickable: clicking enters attach mode, selects
			// it in the game UI and switches the map to the field of its category, after which
			// CursorActions handles the attach click on a unit.
			if (current.State(App.game.actualGameState).time == 0)
			{
				if (GUI.Button(new Rect((float)this.posX, (float)num2, 197f, 202f), this.tooltip_attach, this.frameStyle))
				{
					CursorActions.mode = CursorActions.modes.attach;
					GeneralUI.gameUI.OnCommanderSelect(current);
					Map.ChangeFieldView(current.type.category.field);
					GeneralUI.instance.tutorialPopup.Show("aux_commander", 1);
				}
			}
			else
			{
				// With a running timer the full-box button only carries a tooltip and style chosen
				// by status (2 imprisoned, 1 wounded, any other value detaching); its click result
				// is ignored.
				if (current.state.status == 2)
				{
					GUI.Button(new Rect((float)this.posX, (float)num2, 197f, 202f), this.tooltip_imprisoned, this.imprisonedStyle);
				}
				else if (current.state.status == 1)
				{
					GUI.Button(new Rect((float)this.posX, (float)num2, 197f, 202f), this.tooltip_wounded, this.woundedStyle);
				}
				else
				{
					GUI.Button(new Rect((float)this.posX, (float)num2, 197f, 202f), this.tooltip_deattaching, this.detachingStyle);
				}
				GUI.Label(new Rect((float)(this.posX + 16), (float)(num2 + 143), 40f, 40f), current.State(App.game.actualGameState).time.ToString(), this.timerStyle);
			}
			num++;
		}
	}

	private void MinGUI()
	{
		int num = 0;
		foreach (Commander current in this.commanders)
		{
			// Minimised boxes are 65 by 67 pixels, shifted 120 pixels right of posX and stacked on
			// a 71-pixel stride; the whole box is the maximise button.
			int num2 = this.posX + 120;
			int num3 = this.posY + num * 71;
			if (GeneralUI.mouseX > num2 && GeneralUI.mouseX < num2 + 65 && GeneralUI.mouseY > num3 && GeneralUI.mouseY < num3 + 67)
			{
				CursorActions.controlsActive = false;
			}
			GUI.DrawTextureWithTexCoords(new Rect((float)num2, (float)num3, 65f, 67f), this.atlas, new Rect(0f, 0.197265625f, 0.192382813f, 0.197265625f));
			GUI.DrawTexture(new Rect((float)(num2 + 5), (float)(num3 + 5), 56f, 56f), this.portraits[num], ScaleMode.ScaleAndCrop, true, 0f);
			GUI.DrawTextureWithTexCoords(new Rect((float)num2, (float)num3, 65f, 67f), this.atlas, new Rect(0f, 0f, 0.192382813f, 0.197265625f));
			if (GUI.Button(new Rect((float)num2, (float)num3, 65f, 67f), this.tooltip_maximise, this.frameStyle))
			{
				this.minimised = false;
			}
			if (current.State(App.game.actualGameState).time != 0)
			{
				GUI.Label(new Rect((float)(num2 + 15), (float)(num3 + 15), 30f, 30f), current.State(App.game.actualGameState).time.ToString(), this.timerStyle);
			}
			num++;
		}
	}

	public void Refresh()
	{
		this.portraits.Clear();
		this.commanders.Clear();
		// Keeps only commanders of the player's alliance whose state in the current game state has
		// no unit, loading a portrait for each.
		foreach (Commander commander in App.game.scenario.state.commanders)
		{
			if (commander.faction.alliance.id == App.game.scenario.playerAlliance.id && commander.State(App.game.actualGameState).unit == null)
			{
				this.commanders.Add(commander);
				this.portraits.Add(Memory.LoadUICommander(commander.type));
			}
		}
		// With nothing to show, the component hides and disables itself.
		if (this.portraits.Count == 0)
		{
			this.Hide();
		}
	}
}
