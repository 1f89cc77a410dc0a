public class SequenceModelsWarp : SequenceModelsMove
{
	public SequenceModelsWarp()
	{
		animation = "warp";
	}
}
