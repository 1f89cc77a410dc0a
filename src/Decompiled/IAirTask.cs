/// <summary>
/// Task that can give a preferred hex for refuelling.
/// </summary>
public interface IAirTask
{
	Hex GetPreferredRefuelHex();
}
