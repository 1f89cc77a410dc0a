// Stand-in for the Highlighting System's camera effect (asset-store script): holds its settings, renders no glow.
using UnityEngine;

public class HighlightingEffect : MonoBehaviour
{
	public static Color defaultColour = new Color(1f, 1f, 1f, 1f);
	public int downsampleFactor = 4;
	public int iterations = 2;
	public float blurMinSpread = 0.65f;
	public float blurSpread = 0.25f;
	public float blurIntensity = 0.3f;
}
