// Stand-in for Unity's GUIStyle and GUIStyleState (UnityEngine): style data plus a text size estimate (~0.55 em a character).
using System;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		static readonly GUIStyle s_None = new GUIStyle();

		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState();
		public RectOffset border = new RectOffset(), padding = new RectOffset();
		public TextAnchor alignment;
		public int fontSize;
		public bool richText = true;
		public Vector2 contentOffset;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			if(other == null)
				return;
			normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active);
			onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive);
			border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			alignment = other.alignment;
			fontSize = other.fontSize;
			richText = other.richText;
			contentOffset = other.contentOffset;
		}

		static GUIStyleState Copy(GUIStyleState s)
		{
			return new GUIStyleState { background = s.background };
		}

		public static GUIStyle none { get { return s_None; } }

		float size { get { return fontSize > 0 ? fontSize : 13; } }
		float charWidth { get { return size * 0.55f; } }

		public float lineHeight { get { return Mathf.Round(size * 1.15f); } }

		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content == null ? "" : content.text ?? "").Split('\n');
			int longest = 0;
			foreach(string l in lines)
				longest = Math.Max(longest, l.Length);
			Vector2 v = new Vector2(longest * charWidth + padding.horizontal, lines.Length * lineHeight + padding.vertical);
			if(content != null && content.image != null)
			{
				v.x += content.image.width;
				v.y = Math.Max(v.y, content.image.height + padding.vertical);
			}
			return v;
		}

		public float CalcHeight(GUIContent content, float width)
		{
			int perLine = Math.Max(1, (int)((width - padding.horizontal) / charWidth));
			int lines = 0;
			foreach(string paragraph in (content == null ? "" : content.text ?? "").Split('\n'))
			{
				int used = 0;
				lines++;
				foreach(string word in paragraph.Split(' '))
				{
					int need = used == 0 ? word.Length : used + 1 + word.Length;
					if(need <= perLine || used == 0)
						used = need;
					else
					{
						lines++;
						used = word.Length;
					}
					for(; used > perLine; used -= perLine)
						lines++;
				}
			}
			float h = lines * lineHeight + padding.vertical;
			if(content != null && content.image != null)
				h = Math.Max(h, content.image.height + padding.vertical);
			return h;
		}
	}
}
