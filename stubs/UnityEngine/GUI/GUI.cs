// Stand-in for Unity's GUI (UnityEngine): draws nothing, records each control in screen coordinates and answers the scripted input.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class GUI
	{
		static GUISkin s_Skin;
		static Vector2 s_Offset;
		static readonly Stack<Vector2> s_Groups = new Stack<Vector2>();

		public static Color color = Color.white;
		public static Color contentColor = Color.white;
		public static int depth;
		public static string tooltip = "";

		public static GUISkin skin
		{
			get { return s_Skin ?? (s_Skin = new GUISkin()); }
			set { s_Skin = value; }
		}

		// before each OnGUI call: as in Unity, GUI.tooltip is that of the control under the mouse among those drawn (repainted) so far in the call
		internal static void ResetState()
		{
			tooltip = "";
			s_Groups.Clear();
			s_Offset = Vector2.zero;
			GUILayout.ResetState();
		}

		internal static void PushGroup(Vector2 delta)
		{
			s_Groups.Push(s_Offset);
			Shift(s_Offset + delta);
		}

		internal static void PopGroup()
		{
			if(s_Groups.Count > 0)
				Shift(s_Groups.Pop());
		}

		static void Shift(Vector2 offset)
		{
			if(Event.current != null)
				Event.current.mousePosition += s_Offset - offset;
			s_Offset = offset;
		}

		static bool Draw(string kind, Rect position, string text, string tip, Texture image, bool clickable, out Rect onScreen)
		{
			onScreen = new Rect(position.x + s_Offset.x, position.y + s_Offset.y, position.width, position.height);
			string name = image != null ? image.name : null;
			GUIRecorder.Record(kind, onScreen, text ?? "", tip ?? "", name);
			if(!string.IsNullOrEmpty(tip) && onScreen.Contains(ScriptedInput.guiMouse) && (Event.current == null || Event.current.type == EventType.Repaint))
				tooltip = tip;
			return clickable && ScriptedInput.Answer(kind, onScreen, text, tip, name);
		}

		static bool Draw(string kind, Rect position, GUIContent content, bool clickable)
		{
			Rect onScreen;
			return content == null ? Draw(kind, position, "", "", null, clickable, out onScreen) : Draw(kind, position, content.text, content.tooltip, content.image, clickable, out onScreen);
		}

		public static void Label(Rect position, string text) { Label(position, new GUIContent(text), GUIStyle.none); }
		public static void Label(Rect position, Texture image) { Label(position, new GUIContent(image), GUIStyle.none); }
		public static void Label(Rect position, GUIContent content) { Label(position, content, GUIStyle.none); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Label(position, new GUIContent(image), style); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Draw("Label", position, content, false); }

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), GUIStyle.none); }
		public static bool Button(Rect position, Texture image) { return Button(position, new GUIContent(image), GUIStyle.none); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content, GUIStyle.none); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Draw("Button", position, content, true); }

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, new GUIContent(text), style); }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return Draw("Toggle", position, content, true) ? !value : value; }

		static string Field(string kind, Rect position, string text, string shown)
		{
			Rect onScreen;
			if(Draw(kind, position, shown, "", null, true, out onScreen))
				ScriptedInput.focus = onScreen;
			return ScriptedInput.TypeInto(onScreen, text);
		}

		public static string TextField(Rect position, string text, GUIStyle style) { return Field("TextField", position, text, text); }
		public static string TextArea(Rect position, string text, GUIStyle style) { return Field("TextArea", position, text, text); }
		public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style) { return Field("PasswordField", position, password, new string(maskChar, (password ?? "").Length)); }

		static int Grid(string kind, Rect position, int selected, string[] texts, int xCount)
		{
			int n = texts == null ? 0 : texts.Length, columns = Math.Max(1, xCount), rows = Math.Max(1, (n + columns - 1) / columns);
			float w = position.width / columns, h = position.height / rows;
			for(int i = 0; i < n; i++)
			{
				Rect onScreen;
				if(Draw(kind, new Rect(position.x + i % columns * w, position.y + i / columns * h, w, h), texts[i], "", null, true, out onScreen))
					selected = i;
			}
			return selected;
		}

		public static int Toolbar(Rect position, int selected, string[] texts, GUIStyle style) { return Grid("Toolbar", position, selected, texts, texts == null ? 1 : texts.Length); }
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) { return Grid("SelectionGrid", position, selected, texts, xCount); }

		static float Scrollbar(string kind, Rect position, float value)
		{
			Rect onScreen;
			Draw(kind, position, "", "", null, false, out onScreen);
			return value;
		}

		// As Unity's scrollbars, the value stays within [start, end - size]
		static float Clamp(float value, float size, float start, float end)
		{
			return Mathf.Clamp(value, Mathf.Min(start, end - size), Mathf.Max(start, end - size));
		}

		public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue) { return Scrollbar("HorizontalScrollbar", position, Clamp(value, size, leftValue, rightValue)); }
		public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue) { return Scrollbar("VerticalScrollbar", position, Clamp(value, size, topValue, bottomValue)); }

		// As Unity's slider, a press inside it sets the value at that point
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Rect onScreen;
			if(Draw("HorizontalSlider", position, "", "", null, true, out onScreen))
				value = Mathf.Lerp(leftValue, rightValue, (ScriptedInput.guiMouse.x - onScreen.x) / onScreen.width);
			return value;
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill, bool alphaBlend = true, float imageAspect = 0f)
		{
			Rect onScreen;
			Draw("Texture", position, "", "", image, false, out onScreen);
		}

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend = true)
		{
			Rect onScreen;
			Draw("Texture", position, "", "", image, false, out onScreen);
		}

		public static void BeginGroup(Rect position) { PushGroup(position.position); }
		public static void EndGroup() { PopGroup(); }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
		{
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(0f, viewRect.width - position.width));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(0f, viewRect.height - position.height));
			PushGroup(position.position - scrollPosition + viewRect.position);
			return scrollPosition;
		}

		public static void EndScrollView() { PopGroup(); }
	}
}
