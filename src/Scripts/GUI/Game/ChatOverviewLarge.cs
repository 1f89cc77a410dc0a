public class ChatOverviewLarge : ChatOverviewSmall
{
	void Awake()
	{
		lineHeight = 20;
		lineWidth = 500;
	}
}
