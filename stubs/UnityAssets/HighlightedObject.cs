// Stand-in for the Highlighting System's per-object glow component (asset-store script): keeps the glow state and renderer list, draws nothing.
using UnityEngine;

public class HighlightedObject : MonoBehaviour
{
	private bool constantly;
	private Color constantColor = HighlightingEffect.defaultColour;
	private bool dead;
	private Renderer[] renderers;

	public void ConstantOn()
	{
		ConstantOn(HighlightingEffect.defaultColour);
	}

	public void ConstantOn(Color color)
	{
		if (dead) return;
		constantColor = color;
		constantly = true;
	}

	public void ConstantOff()
	{
		constantly = false;
	}

	public void ReinitMaterials()
	{
		renderers = GetComponentsInChildren<Renderer>();
	}

	public void Die()
	{
		ConstantOff();
		renderers = null;
		dead = true;
	}
}
