public class ChatTabLarge : ChatTabSmall
{
	void Awake()
	{
		lineHeight = 16;
		scale = 125;
	}
}
