/*
 * Keeps a set of GUI buttons that controller input can move between, and selects the one with the
 * smallest depth. Registering a button flood-fills through its left, right, up and down links, and
 * removal walks the same links. Both are followed by a fresh selection. RegisterButtonToIdOnSide
 * links buttons both ways by id without reselecting. Awake destroys the GameObject carrying this
 * component.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsoleControllerManager : MonoBehaviour
{
    private static ConsoleControllerManager instance;
    private List<GUIButton> forceFocusedButtons;
    private GUIButton lastCurrentButton;
    private GUIButton currentButton;
    private bool actioned = false;
    private List<GUIButton> currentUsedButtons = new List<GUIButton>();
    private GUIButton currentButtonDebug;


    public static ConsoleControllerManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Adds the button and every button reachable through its links, then reselects.
    /// </summary>
    public void RegisterButtonWithNeighbors(GUIButton button)
    {
        AddNeighborsToList(button);
        ChooseSelectedButton();
    }

    public void RemoveButtonWithNeighbor(GUIButton button)
    {
        RemoveNeighborsFromList(button);
        ChooseSelectedButton();
    }

    /// <summary>
    /// Removes only this button, leaving the buttons linked to it registered.
    /// </summary>
    public void RemoveButtonWithoutNeighbors(GUIButton button)
    {
        currentUsedButtons.Remove(button);
        ChooseSelectedButton();
    }

    /// <summary>
    /// Links the new button to each registered button with the given id on the chosen side, and
    /// links that button back on the opposite side. The new button is then added once, by
    /// reference. Its own neighbours are not added and the selection is not updated.
    /// </summary>
    public void RegisterButtonToIdOnSide(GUIButton button, string buttonIdToRegisterAt, ButtonNeighbour side)
    {
        foreach (GUIButton registeredButton in currentUsedButtons)
        {
            if (registeredButton.GetId == buttonIdToRegisterAt)
            {
                switch (side)
                {
                    case ButtonNeighbour.left:
                        registeredButton.ChangeLeftButton(button);
                        button.ChangeRightButton(registeredButton);
                        break;
                    case ButtonNeighbour.right:
                        registeredButton.ChangeRightButton(button);
                        button.ChangeLeftButton(registeredButton);
                        break;
                    case ButtonNeighbour.up:
                        registeredButton.ChangeUpButton(button);
                        button.ChangeDownButton(registeredButton);
                        break;
                    case ButtonNeighbour.down:
                        registeredButton.ChangeDownButton(button);
                        button.ChangeUpButton(registeredButton);
                        break;
                }
            }
        }

        if (!currentUsedButtons.Contains(button))
        {
            currentUsedButtons.Add(button);
        }
    }

    /// <summary>
    /// Applies the side's SetLast call to every registered button with the given id.
    /// </summary>
    public void SetLastNeighbourByIdOnSide(string id, ButtonNeighbour side)
    {
        foreach (GUIButton registeredButton in currentUsedButtons)
        {
            if (registeredButton.GetId == id)
            {
                switch (side)
                {
                    case ButtonNeighbour.left:
                        registeredButton.SetLastLeftButton();
                        break;
                    case ButtonNeighbour.right:
                        registeredButton.SetLastRightButton();
                        break;
                    case ButtonNeighbour.up:
                        registeredButton.SetLastUpButton();
                        break;
                    case ButtonNeighbour.down:
                        registeredButton.SetLastDownButton();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Empties the list and forgets the selection without calling SetDeselected on it.
    /// </summary>
    public void Clear()
    {
        currentUsedButtons.Clear();
        currentButton = null;
    }

    void Update()
    {
    }

    /// <summary>
    /// Buttons are matched by id, so a repeated id or a link cycle stops the recursion.
    /// </summary>
    void AddNeighborsToList(GUIButton button)
    {
        if (button == null)
        {
            return;
        }

        foreach (GUIButton listedButton in currentUsedButtons)
        {
            if (listedButton.GetId == button.GetId)
            {
                return;
            }
        }

        currentUsedButtons.Add(button);

        AddNeighborsToList(button.GetLeftButton);
        AddNeighborsToList(button.GetRightButton);
        AddNeighborsToList(button.GetUpButton);
        AddNeighborsToList(button.GetDownButton);
    }

    /// <summary>
    /// Buttons are matched by reference; the walk stops on null or on buttons already removed, so
    /// cycles end.
    /// </summary>
    void RemoveNeighborsFromList(GUIButton button)
    {
        if (button == null || !currentUsedButtons.Contains(button))
        {
            return;
        }

        currentUsedButtons.Remove(button);

        RemoveNeighborsFromList(button.GetLeftButton);
        RemoveNeighborsFromList(button.GetRightButton);
        RemoveNeighborsFromList(button.GetUpButton);
        RemoveNeighborsFromList(button.GetDownButton);
    }

    /// <summary>
    /// The first button with the strictly smallest depth wins ties. The old selection is deselected
    /// before the new one is selected, even when both are the same button; an empty list leaves
    /// nothing selected.
    /// </summary>
    void ChooseSelectedButton()
    {
        int smallestDepth = int.MaxValue;
        GUIButton topButton = null;

        foreach (GUIButton listedButton in currentUsedButtons)
        {
            if (listedButton.GetDepth < smallestDepth)
            {
                smallestDepth = listedButton.GetDepth;
                topButton = listedButton;
            }
        }

        if (currentButton != null)
        {
            currentButton.SetDeselected();
        }

        currentButton = topButton;

        if (currentButton != null)
        {
            currentButton.SetSelected();
        }
    }
}
