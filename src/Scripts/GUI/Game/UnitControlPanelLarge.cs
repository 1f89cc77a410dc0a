public class UnitControlPanelLarge : UnitControlPanelSmall
{
	void Awake()
	{
		offsetX = 11;
		offsetY = 49;
		buttonSize = 55;
	}
}
