// Stand-in recorder of the headless GUI: every control drawn this frame and last frame, in screen coordinates.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class GUIRecorder
	{
		public class Control
		{
			public string kind;
			public Rect rect;
			public string text;
			public string tooltip;
			public string image;

			public override string ToString()
			{
				return kind + " " + rect + " '" + text + "'" + (string.IsNullOrEmpty(tooltip) ? "" : " tip '" + tooltip + "'") + (image == null ? "" : " image " + image);
			}
		}

		public static List<Control> current = new List<Control>();
		public static List<Control> last = new List<Control>();

		public static void Record(string kind, Rect rect, string text, string tooltip, string image)
		{
			current.Add(new Control { kind = kind, rect = rect, text = text, tooltip = tooltip, image = image });
		}

		public static void SwapFrame()
		{
			last = current;
			current = new List<Control>();
		}
	}
}
