public class Buttons
{
	public const SoundPlayer.enums sndShort = SoundPlayer.enums.buttonMain;
}
