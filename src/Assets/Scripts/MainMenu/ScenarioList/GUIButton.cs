/*
 * Holds a menu button's id, styles and action, plus links to its left, right, up and down
 * neighbours that navigation code can follow. When the button is selected it swaps to a style
 * whose normal state copies the main style's hover state. Each direction keeps a history: a Change
 * call stores the current neighbour before replacing it, and the matching SetLast call restores
 * the most recent one. This lets neighbour changes be undone in reverse order.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIButton {

	private GUIStyle selectedStyle;
	private GUIStyle normalStyle;
	private GUIStyle currentStyle;
	private bool isSelected = false;

	/// <summary>
	/// Current neighbour links; null means no neighbour in that direction.
	/// </summary>
	private GUIButton currentLeftButton = null;
	private GUIButton currentRightButton = null;
	private GUIButton currentUpButton = null;
	private GUIButton currentDownButton = null;
	/// <summary>
	/// History stacks of replaced neighbours; SetNeighbors and RemoveNeighbour leave them
	/// untouched.
	/// </summary>
	private List<GUIButton> oldLeftButtons = new List<GUIButton>();
	private List<GUIButton> oldRightButtons = new List<GUIButton>();
	private List<GUIButton> oldUpButtons = new List<GUIButton>();
	private List<GUIButton> oldDownButtons = new List<GUIButton>();
	private BaseGUIButtonAction action;
	private int depth;
	private string id = string.Empty;
	private bool available = false;

	/// <summary>
	/// normalStyle and selectedStyle are separate copies, but currentStyle starts as the caller's
	/// mainStyle object itself until the first select or deselect. Depth defaults to int.MaxValue,
	/// and the button starts available.
	/// </summary>
	public GUIButton(string id, BaseGUIButtonAction action, GUIStyle mainStyle, int depth = int.MaxValue) {
		normalStyle = new GUIStyle(mainStyle);
		selectedStyle = new GUIStyle(mainStyle);
		selectedStyle.normal = mainStyle.hover;
		currentStyle = mainStyle;
		this.id = id;
		this.action = action;
		this.depth = depth;
		this.available = true;
	}
	public string GetId { get { return id; } }
	public int GetDepth { get { return depth; } }
	public GUIButton GetLeftButton { get { return currentLeftButton; } }
	public GUIButton GetRightButton { get { return currentRightButton; } }
	public GUIButton GetUpButton { get { return currentUpButton; } }
	public GUIButton GetDownButton { get { return currentDownButton; } }
	public GUIStyle GetCurrentStyle { get { return currentStyle; } }
	public bool IsAvailable { get { return this.available; } }

	public void SetNeighbors(GUIButton leftButton, GUIButton rightButton, GUIButton upButton, GUIButton downButton) {
		currentLeftButton = leftButton;
		currentRightButton = rightButton;
		currentUpButton = upButton;
		currentDownButton = downButton;
	}

	/// <summary>
	/// Restores the most recently replaced left neighbour; does nothing when there is no history,
	/// leaving the current link as it is.
	/// </summary>
	public void SetLastLeftButton() {
		if(oldLeftButtons.Count == 0)
			return;

		int index = oldLeftButtons.Count - 1;
		currentLeftButton = oldLeftButtons[index];
		oldLeftButtons.Remove(oldLeftButtons[index]);
	}

	public void SetLastRightButton() {
		if(oldRightButtons.Count == 0)
			return;

		int index = oldRightButtons.Count - 1;
		currentRightButton = oldRightButtons[index];
		oldRightButtons.Remove(oldRightButtons[index]);
	}

	public void SetLastUpButton() {
		if(oldUpButtons.Count == 0)
			return;

		int index = oldUpButtons.Count - 1;
		currentUpButton = oldUpButtons[index];
		oldUpButtons.Remove(oldUpButtons[index]);
	}

	public void SetLastDownButton() {
		if(oldDownButtons.Count == 0)
			return;

		int index = oldDownButtons.Count - 1;
		currentDownButton = oldDownButtons[index];
		oldDownButtons.Remove(oldDownButtons[index]);
	}

	/// <summary>
	/// A null link is not stored, so replacing an empty link leaves no history entry, and a later
	/// SetLastLeftButton restores the neighbour stored before it.
	/// </summary>
	public void ChangeLeftButton(GUIButton button) {
		if(currentLeftButton != null)
			oldLeftButtons.Add(currentLeftButton);

		currentLeftButton = button;
	}

	public void ChangeRightButton(GUIButton button) {
		if(currentRightButton != null)
			oldRightButtons.Add(currentRightButton);

		currentRightButton = button;
	}

	public void ChangeUpButton(GUIButton button) {
		if(currentUpButton != null)
			oldUpButtons.Add(currentUpButton);

		currentUpButton = button;
	}

	public void ChangeDownButton(GUIButton button) {
		if(currentDownButton != null)
			oldDownButtons.Add(currentDownButton);

		currentDownButton = button;
	}

    /// <summary>
    /// Clears every direction that points at the button; the history lists still hold it, so a
    /// later SetLast call can bring it back.
    /// </summary>
    public void RemoveNeighbour(GUIButton button) {
        if (currentLeftButton == button)
        {
            currentLeftButton = null;
        }
        if (currentRightButton == button)
        {
            currentRightButton = null;
        }
        if (currentUpButton == button)
        {
            currentUpButton = null;
        }
        if (currentDownButton == button)
        {
            currentDownButton = null;
        }
    }

	public void SetSelected() {
		currentStyle = selectedStyle;
		isSelected = true;
	}

	public void SetDeselected() {
		currentStyle = normalStyle;
		isSelected = false;
	}

	public void SetAvailable() {
		available = true;
	}
	public void SetUnavailable() {
		available = false;
	}

	/// <summary>
	/// Runs the action given to the constructor.
	/// </summary>
	public void Press() {
		action.Press();
	}

}
