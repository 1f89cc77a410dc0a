public class UnitQueueLarge : UnitQueue
{
	void Awake()
	{
		width = 290;
		rowHeight = 75;
		iconWidth = 100;
	}
}
