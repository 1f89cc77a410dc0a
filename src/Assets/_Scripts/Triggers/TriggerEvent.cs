public static class TriggerEvent
{
	public const int roundPlayerStart = (int)Trigger.events.turn;
	public const int hexCapture = (int)Trigger.events.capture;
}
