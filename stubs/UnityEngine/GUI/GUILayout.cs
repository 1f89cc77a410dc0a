// Stand-in for Unity's GUILayout (UnityEngine): controls flow top to bottom inside their area, recorded like GUI controls.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal readonly bool isWidth;
		internal readonly float value;

		internal GUILayoutOption(bool isWidth, float value)
		{
			this.isWidth = isWidth;
			this.value = value;
		}
	}

	public static class GUILayout
	{
		class Area
		{
			public Rect rect;
			public float y;
		}

		static readonly Stack<Area> s_Areas = new Stack<Area>();

		internal static void ResetState()
		{
			s_Areas.Clear();
		}

		static Area Top
		{
			get
			{
				if(s_Areas.Count == 0)
					s_Areas.Push(new Area { rect = new Rect(0f, 0f, Screen.width, Screen.height) });
				return s_Areas.Peek();
			}
		}

		static float Option(GUILayoutOption[] options, bool width, float fallback)
		{
			if(options != null)
				foreach(GUILayoutOption o in options)
					if(o != null && o.isWidth == width)
						fallback = o.value;
			return fallback;
		}

		static Rect Next(float width, float height)
		{
			Area a = Top;
			Rect r = new Rect(a.rect.x, a.rect.y + a.y, width, height);
			a.y += height;
			return r;
		}

		static void Pop()
		{
			if(s_Areas.Count > 0)
				s_Areas.Pop();
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(true, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(false, height); }

		public static void BeginArea(Rect screenRect)
		{
			GUI.BeginGroup(screenRect);
			s_Areas.Push(new Area { rect = new Rect(0f, 0f, screenRect.width, screenRect.height) });
		}

		public static void EndArea()
		{
			Pop();
			GUI.EndGroup();
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			Area a = Top;
			Rect r = Next(Option(options, true, a.rect.width), Option(options, false, Mathf.Max(0f, a.rect.height - a.y)));
			scrollPosition.x = Mathf.Max(0f, scrollPosition.x);
			scrollPosition.y = Mathf.Max(0f, scrollPosition.y);
			GUI.PushGroup(r.position - scrollPosition);
			s_Areas.Push(new Area { rect = new Rect(0f, 0f, r.width, float.MaxValue) });
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			Pop();
			GUI.PopGroup();
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIContent content = new GUIContent(text);
			float width = Option(options, true, Top.rect.width);
			GUI.Label(Next(width, Option(options, false, (style ?? GUIStyle.none).CalcHeight(content, width))), content, style);
		}
	}
}
