using UnityEngine;

public static class EditBox
{
	public delegate void IntFunc(int value);

	public delegate void StringFunc(string value);

	public static Faction faction;

	private static bool editing;

	private static Rect editRect;

	private static string editText;

	private static Faction editFaction;

	public static void EditIntButton(Rect rect, int value, IntFunc func)
	{
		EditIntButton(rect, value, GeneralUI.emptyString, func);
	}

	public static void EditIntButton(Rect rect, int value, IntFunc func, string tooltip)
	{
		EditIntButton(rect, value, tooltip, func);
	}

	public static void EditIntButton(Rect rect, int value, string tooltip, IntFunc func)
	{
		string text = Edit(rect, value.ToString(), tooltip, null);
		int newValue;
		if (text != null && int.TryParse(text, out newValue))
		{
			func(newValue);
		}
	}

	public static void EditFactionButton(Rect rect, int value, Faction valueFaction, IntFunc func)
	{
		string text = Edit(rect, value.ToString(), GeneralUI.emptyString, valueFaction);
		int newValue;
		if (text != null && int.TryParse(text, out newValue))
		{
			faction = editFaction;
			func(newValue);
		}
	}

	public static void EditStringButton(Rect rect, string value, StringFunc func)
	{
		string text = Edit(rect, value, GeneralUI.emptyString, null);
		if (text != null)
		{
			func(text);
		}
	}

	// returns the entered text once it is confirmed, else null
	private static string Edit(Rect rect, string value, string tooltip, Faction valueFaction)
	{
		if (editing && editRect == rect)
		{
			editText = GUI.TextField(rect, editText, GeneralUI.instance.editStyle);
			if (Event.current != null && Event.current.type == EventType.KeyDown)
			{
				if (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter)
				{
					editing = false;
					return editText;
				}
				if (Event.current.keyCode == KeyCode.Escape)
				{
					editing = false;
				}
			}
		}
		else if (GUI.Button(rect, new GUIContent(value, tooltip), GeneralUI.instance.panelButton))
		{
			editing = true;
			editRect = rect;
			editText = value;
			editFaction = valueFaction;
		}
		return null;
	}
}
