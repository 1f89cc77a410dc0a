/*
 * Keeps the scenario's triggers and the folder tree that groups them, and evaluates triggers
 * against game events. Triggers and folders live both in flat scenario lists and in their parent
 * folder. Remove keeps the two in step; Add puts a trigger only in the flat list, and AddToFolder
 * places it in a folder. CheckTriggers clears every trigger's flags, then keeps firing the first
 * trigger whose conditions hold and rescanning from the start, until a full pass fires nothing.
 * During a check, eventData holds the current event's data. Trigger and folder ids come from
 * counters kept on the scenario.
 */
using System.Collections.Generic;

public class GameTriggers
{
	public static Unit markedUnit = null;

	public static Hex markedHex = null;

	public static List<List<int>> eventData;

	public static void Remove(Trigger trigger)
	{
		App.game.scenario.triggers.Remove(trigger);
		trigger.folder.triggers.Remove(trigger);
	}

	/// <summary>
	/// Recursive. The folder leaves both lists, and then every trigger and subfolder inside it is
	/// removed. Index 0 is taken each time because each nested Remove deletes that item from this
	/// folder's own list.
	/// </summary>
	public static void Remove(TriggerFolder folder)
	{
		App.game.scenario.folders.Remove(folder);
		folder.parent.folders.Remove(folder);
		while (folder.triggers.Count > 0)
		{
			Remove(folder.triggers[0]);
		}
		while (folder.folders.Count > 0)
		{
			Remove(folder.folders[0]);
		}
	}

	public static Trigger Add()
	{
		return Add(-1);
	}

	public static Trigger Add(int id)
	{
		Trigger trigger = TriggerSetup.CreateTrigger(id);
		App.game.scenario.triggers.Add(trigger);
		return trigger;
	}

	public static int AssignNextTriggerId()
	{
		// Post-increment: a counter at 5 returns 5 and is left at 6.
		App.game.scenario.currentTriggerId = App.game.scenario.currentTriggerId + 1;
		return App.game.scenario.currentTriggerId - 1;
	}

	/// <summary>
	/// Calls IsValid on every condition of every trigger against the actual state, with the third
	/// argument true; the results are discarded.
	/// </summary>
	public static void SetObjectiveTriggers()
	{
		foreach (Trigger trigger in App.game.scenario.triggers)
		{
			foreach (TriggerCondition condition in trigger.conditions)
			{
				condition.IsValid(trigger, App.game.actualGameState, true);
			}
		}
	}

	public static void CheckTriggers(GameState gameState)
	{
		CheckTriggers(gameState, Trigger.events.any, null, false);
	}

	public static void CheckTriggers(GameState gameState, Trigger.events eventType)
	{
		CheckTriggers(gameState, eventType, null, false);
	}

	public static void CheckTriggers(GameState gameState, Trigger.events eventType, List<List<int>> data)
	{
		CheckTriggers(gameState, eventType, data, false);
	}

	/// <summary>
	/// In preCheck mode the check runs even on simulated states and returns true at the first
	/// trigger whose conditions hold, without executing it. In normal mode a simulated state does
	/// nothing, and the method returns false.
	/// </summary>
	public static bool CheckTriggers(GameState gameState, Trigger.events eventType, List<List<int>> data, bool preCheck)
	{
		if (!preCheck && gameState.IsSimulated())
		{
			return false;
		}
		eventData = data;
		foreach (Trigger trigger2 in App.game.scenario.triggers)
		{
			trigger2.checkd = false;
			trigger2.executed = false;
		}
		bool flag = true;
		while (flag)
		{
			flag = false;
			// After an execution the break restarts the scan from the first trigger, so earlier
			// triggers are rechecked after each effect. The executed flag limits each trigger to
			// one execution per call.
			foreach (Trigger trigger in App.game.scenario.triggers)
			{
				if (!trigger.IsActiveHierarchy() || trigger.executed)
				{
					continue;
				}
				if (trigger.ConditionsMet(eventType, gameState, preCheck))
				{
					if (!preCheck)
					{
						trigger.Execute(eventType);
					}
					else
					{
						return true;
					}
					trigger.executed = true;
					flag = true;
					break;
				}
				// Marks triggers that were evaluated without firing during this call.
				trigger.checkd = true;
			}
		}
		return false;
	}

	public static Trigger GetTriggerById(int id)
	{
		foreach (Trigger trigger in App.game.scenario.triggers)
		{
			if (trigger.id == id)
			{
				return trigger;
			}
		}
		return null;
	}

	public static TriggerFolder CreateFolderUniqueId(string name, TriggerFolder parent)
	{
		int id = AssignNextFolderId();
		return CreateFolder(id, name, parent);
	}

	/// <summary>
	/// parent must not be null, because the new folder is added to its folders list as well as to
	/// the flat scenario list.
	/// </summary>
	public static TriggerFolder CreateFolder(int id, string name, TriggerFolder parent)
	{
		TriggerFolder triggerFolder = new TriggerFolder(id, name);
		triggerFolder.parent = parent;
		parent.folders.Add(triggerFolder);
		App.game.scenario.folders.Add(triggerFolder);
		return triggerFolder;
	}

	public static int AssignNextFolderId()
	{
		App.game.scenario.currentFolderId = App.game.scenario.currentFolderId + 1;
		return App.game.scenario.currentFolderId - 1;
	}

	public static void AddToFolder(Trigger trigger, int folderID)
	{
		AddToFolder(trigger, GetFolderById(folderID));
	}

	public static void AddToFolder(Trigger trigger, TriggerFolder folder)
	{
		// Detaching from the old folder first keeps the trigger in exactly one folder's list.
		if (trigger.folder != null)
		{
			trigger.folder.triggers.Remove(trigger);
		}
		folder.triggers.Add(trigger);
		trigger.folder = folder;
	}

	public static void AddToFolder(TriggerFolder folder, int targetID)
	{
		AddToFolder(folder, GetFolderById(targetID));
	}

	public static void AddToFolder(TriggerFolder folder, TriggerFolder target)
	{
		if (folder.parent != null)
		{
			folder.parent.folders.Remove(folder);
		}
		target.folders.Add(folder);
		folder.parent = target;
	}

	/// <summary>
	/// Returns null when no folder has the id.
	/// </summary>
	public static TriggerFolder GetFolderById(int id)
	{
		foreach (TriggerFolder folder in App.game.scenario.folders)
		{
			if (folder.id == id)
			{
				return folder;
			}
		}
		return null;
	}
}
