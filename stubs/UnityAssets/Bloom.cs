// Stand-in for Unity's standard-asset Bloom image effect: holds its settings, renders nothing.
using UnityEngine;

public class Bloom : MonoBehaviour
{
	public float bloomIntensity = 0.5f;
	public float bloomThreshhold = 0.5f;
	public int bloomBlurIterations = 2;
	public float sepBlurSpread = 2.5f;
}
