/*
 * Represents a node in a folder tree that groups triggers. Each folder links to its parent and
 * keeps lists of child folders and triggers. DeepOpen and GetLevel walk the parent chain upward.
 * Clone copies a whole subtree, registering the copied triggers with the current scenario.
 */
using System;
using System.Collections.Generic;

public class TriggerFolder
{
	public int id;
	public string name;
	public TriggerFolder parent;

	public bool open;
	public List<TriggerFolder> folders = new List<TriggerFolder>();
	public List<Trigger> triggers = new List<Trigger>();
	public bool active = true;

	public TriggerFolder(int id, string name)
	{
		this.id = id;
		this.name = name;
	}

	public void DeepOpen()
	{
		// Opens this folder and every ancestor up to the root, so the folder becomes visible in an
		// expanded tree.
		TriggerFolder currentFolder = this;
		while (currentFolder != null)
		{
			currentFolder.open = true;

			currentFolder = currentFolder.parent;
		}
	}

	public int GetLevel()
	{
		// Starts at -1 so a root folder, whose parent is null, gets 0 and each nesting step adds
		// one; a child of a root gets 1.
		int level = -1;
		TriggerFolder currentFolder = this;
		while (currentFolder != null)
		{
			level++;
			currentFolder = currentFolder.parent;
		}
		return level;
	}
	
	public TriggerFolder Clone()
	{
		string newName = name;
		// Adds the localised clone suffix only once. "Intro" becomes "Intro (clone)", and cloning
		// that copy again keeps the same name.
		if (!newName.EndsWith("(" + Localisation.GetLocalText("clone") + ")"))
		{
			newName = name + " (" + Localisation.GetLocalText("clone") + ")";
		}
        TriggerFolder newFolder = GameTriggers.CreateFolderUniqueId(newName, parent);
        newFolder.parent = parent;
        newFolder.active = active;
        newFolder.open = open;
        for (int j = 0; j < triggers.Count; j++)
        {
            Trigger oldTrigger = triggers[j];
            Trigger newTrigger = oldTrigger.Clone();
            GameTriggers.AddToFolder(newTrigger, newFolder);
            // Copied triggers go into the new folder and also into the scenario's flat trigger
            // list.
            App.game.scenario.triggers.Add(newTrigger);
        }
        for (int j = 0; j < folders.Count; j++)
        {
            TriggerFolder oldFolder = folders[j];
            // Subfolders are cloned recursively, so the copy includes the whole subtree.
            TriggerFolder newFolder2 = oldFolder.Clone();
            GameTriggers.AddToFolder(newFolder2, newFolder);
        }
        return newFolder;
	}
}
