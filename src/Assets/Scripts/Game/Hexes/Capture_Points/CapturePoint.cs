using UnityEngine;

// Script
public class CapturePoint
{
	public Hex hex;
	public int victoryPoint; // normal = 0, one victory point = 1, two victory points = 2
	public CapturePointMonoObject capturePointObject;

	public CapturePoint()
	{
	}

    public void UpdateFlag()
    {
        capturePointObject.UpdateFlag();
    }

    public void UpdateType()
    {
        capturePointObject.UpdateType();
    }
}
