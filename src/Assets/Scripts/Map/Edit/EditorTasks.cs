/*
 * Draws an AI task's editor UI, passing one shared scroll position by reference so it persists
 * across calls and tasks.
 */
using UnityEngine;

public class EditorTasks
{
	public float scrollPos;//AI tasks

	public AITask AITaskSettings(AITask task, int x, int y, int height)
	{
		return AITaskSettings(task, x, y, height, null);
	}

	public AITask AITaskSettings(AITask task, int x, int y, int height, TriggerEffect selectedEffect)
	{
		return task.EditorUI(x, y, height, selectedEffect, ref scrollPos);
	}
}
