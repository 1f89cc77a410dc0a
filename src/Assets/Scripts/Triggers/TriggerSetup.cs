/// <summary>
/// Creates triggers. An id of -1 takes the scenario's next trigger id and advances its counter.
/// Names use the localised word plus id + 1, so id 4 gets number 5.
/// </summary>
public class TriggerSetup
{
	public static Trigger CreateTrigger()
	{
		return CreateTrigger(-1);
	}

	public static Trigger CreateTrigger(int id)
	{
		Trigger trigger = new Trigger();
		if (id == -1)
		{
			trigger.id = App.game.scenario.currentTriggerId;
			App.game.scenario.currentTriggerId = trigger.id + 1;
		}
		else
		{
			trigger.id = id;
		}
		trigger.name = Localisation.GetLocalText("trigger") + " " + (trigger.id + 1).ToString();

		return trigger;
	}
}
