/*
 * Replays a dialog choice by looking up the trigger by id and executing it with the dialog event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class DialogTriggerAction : Action
	{
		private readonly int triggerId;

		private DialogTriggerAction() : base(ActionIds.action_dialog_trigger)
		{
			// Delay is 0, unlike the map actions beside it.
			delay = 0f;
		}

		public DialogTriggerAction(int triggerId) : this()
		{
			this.triggerId = triggerId;
		}

		public DialogTriggerAction(Trigger trigger) : this(trigger.id)
		{
		}


		public override List<int> ToIntList()
		{
			var list = new List<int>(2);
			list.Add((int) id);
			list.Add(triggerId);
			return list;
		}


		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			var trigger = GameTriggers.GetTriggerById(triggerId);
			trigger.Execute(Trigger.events.dialog);
			// Always returns false, since no visibility check is made.
			return false;
		}

		public override bool EquivalentTo(Action otherAction)
		{
			var otherDialogTriggerAction = otherAction as DialogTriggerAction;
			if (otherDialogTriggerAction == null)
			{
				return false;
			}

			return base.EquivalentTo(otherDialogTriggerAction) && triggerId == otherDialogTriggerAction.triggerId;
		}

		public override int GetHashCode()
		{
			return (base.GetHashCode() * 397) ^ triggerId;
		}
	}
}
