// Stand-in for Unity's TextMesh and Font (UnityEngine): the text and its settings are kept, nothing is drawn.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public int fontSize;
		public float characterSize = 1f;
	}

	public class Font : Object
	{
		public Material material;

		internal Font(string name)
		{
			this.name = name;
			material = new Material((Shader)null) { name = "Font Material" };
		}
	}
}
