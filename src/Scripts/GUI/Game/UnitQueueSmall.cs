public class UnitQueueSmall : UnitQueue
{
	void Awake()
	{
		width = 230;
		rowHeight = 60;
		iconWidth = 80;
	}
}
