// Stand-in input source: the start scripts clicks, typing, keys, mouse and axes; each applies to the next frame. A mouse press clicks the first button drawn under the mouse.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class ScriptedInput
	{
		static string s_Click, s_Type, s_Hover;
		static readonly List<KeyCode> s_Keys = new List<KeyCode>(), s_HeldKeys = new List<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Vector3? s_Mouse;
		static int s_Button = -1, s_Release = -1, s_Held = -1, s_ClickMode;
		static bool s_Answered, s_Pressed;
		static Event s_Event = new Event { type = EventType.Repaint };

		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static readonly bool[] buttons = new bool[7], buttonsDown = new bool[7], buttonsUp = new bool[7];
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector3 mousePosition;
		internal static string clickTarget, typeText;
		internal static Rect? focus;

		public static bool lastClickMatched;

		internal static Vector2 guiMouse { get { return new Vector2(mousePosition.x, Screen.height - mousePosition.y); } }

		public static void Click(string target) { s_Click = target; }
		// the mouse onto a control (or point) without a press, as a pointer comes to rest before it clicks
		public static void Hover(string target) { s_Hover = target; }
		public static void Type(string text) { s_Type = text; }
		public static void Key(KeyCode k) { s_Keys.Add(k); }
		// a key held with a mouse press, down until the button's release
		public static void HoldKey(KeyCode k) { s_Keys.Add(k); s_HeldKeys.Add(k); }
		public static void Axis(string name, float value) { s_Axes[name] = value; }

		public static void Mouse(float x, float y, int button = -1)
		{
			s_Mouse = new Vector3(x, y, 0f);
			if(button >= 0 && button < 7)
				s_Button = button;
		}

		// a press that stays down across frames until Release
		public static void Hold(int button) { s_Button = s_Held = button; }
		public static void Release() { s_Release = s_Held; s_Held = -1; }

		// to the clicked point, or else the control's centre
		static void MoveTo(Rect guiRect)
		{
			Vector2 p;
			if(!Point(out p) || !guiRect.Contains(p))
				p = guiRect.center;
			mousePosition = new Vector3(p.x, Screen.height - p.y, 0f);
		}

		static bool IsField(string kind)
		{
			return kind == "TextField" || kind == "TextArea" || kind == "PasswordField";
		}

		static bool Clickable(string kind)
		{
			return kind == "Button" || kind == "Toggle" || kind == "SelectionGrid" || kind == "Toolbar" || kind == "HorizontalSlider" || IsField(kind);
		}

		static bool Matches(string s, int mode)
		{
			if(s == null || clickTarget == null)
				return false;
			s = s.Trim();
			return (mode != 1 && string.Equals(s, clickTarget, StringComparison.Ordinal)) || (mode != 0 && string.Equals(s, clickTarget, StringComparison.OrdinalIgnoreCase));
		}

		static bool Matches(string text, string tooltip, string image, int mode)
		{
			return Matches(text, mode) || Matches(tooltip, mode) || Matches(image, mode);
		}

		static bool Point(out Vector2 point)
		{
			string[] p = clickTarget != null && clickTarget.StartsWith("@") ? clickTarget.Substring(1).Split(',') : null;
			float x = 0f, y = 0f;
			bool given = p != null && p.Length == 2 && float.TryParse(p[0], out x) && float.TryParse(p[1], out y);
			point = new Vector2(x, y);
			return given;
		}

		static bool At(Rect rect)
		{
			Vector2 p;
			return Point(out p) && rect.Contains(p);
		}

		static GUIRecorder.Control Find(int mode)
		{
			return GUIRecorder.last.Find(c => Clickable(c.kind) && (Matches(c.text, c.tooltip, c.image, mode) || At(c.rect)));
		}

		public static void BeginFrame()
		{
			GUIRecorder.current.Clear();
			keysUp.Clear();
			keysUp.UnionWith(keys);
			keys.Clear();
			keysDown.Clear();
			keys.UnionWith(s_Keys);
			keys.UnionWith(s_HeldKeys);
			keysDown.UnionWith(s_Keys);
			keysUp.ExceptWith(keys);
			s_Keys.Clear();
			for(int b = 0; b < 7; b++)
				buttons[b] = buttonsDown[b] = buttonsUp[b] = false;
			if(s_Held >= 0)
				buttons[s_Held] = true;
			int released = s_Release;
			if(released >= 0)
			{
				buttonsUp[released] = true;
				s_HeldKeys.Clear();
			}
			s_Release = -1;
			axes.Clear();
			foreach(KeyValuePair<string, float> a in s_Axes)
				axes[a.Key] = a.Value;
			s_Axes.Clear();
			if(s_Mouse.HasValue)
				mousePosition = s_Mouse.Value;
			s_Mouse = null;
			int pressed = s_Button;
			s_Button = -1;
			if(pressed >= 0)
			{
				buttons[pressed] = buttonsDown[pressed] = true;
				s_Release = pressed == s_Held ? -1 : pressed;
			}
			if(focus.HasValue && !GUIRecorder.last.Exists(c => IsField(c.kind) && c.rect == focus.Value))
				focus = null;
			if(s_Hover != null)
			{
				clickTarget = s_Hover.Trim();
				GUIRecorder.Control h = Find(0) ?? Find(1);
				Vector2 p;
				if(h != null)
					MoveTo(h.rect);
				else if(Point(out p))
					mousePosition = new Vector3(p.x, Screen.height - p.y, 0f);
				s_Hover = null;
			}
			s_Pressed = pressed == 0 && s_Click == null;
			clickTarget = s_Click == null ? null : s_Click.Trim();
			s_Click = null;
			s_Answered = false;
			if(clickTarget != null)
			{
				GUIRecorder.Control c = Find(0);
				s_ClickMode = c != null ? 0 : (c = Find(1)) != null ? 1 : 2;
				if(c != null)
				{
					MoveTo(c.rect);
					if(IsField(c.kind))
						focus = c.rect;
				}
				buttons[0] = buttonsDown[0] = buttonsUp[0] = true;
				pressed = 0;
			}
			typeText = s_Type;
			s_Type = null;

			Event e = new Event();
			KeyCode key = KeyCode.None;
			foreach(KeyCode k in keysDown)
				if(key == KeyCode.None || (k < KeyCode.RightShift || k > KeyCode.RightWindows))
					key = k;
			float wheel;
			if(key != KeyCode.None && !(pressed >= 0 && key >= KeyCode.RightShift && key <= KeyCode.RightWindows))
			{
				e.type = EventType.KeyDown;
				e.keyCode = key;
			}
			else if(pressed >= 0)
			{
				e.type = EventType.MouseDown;
				e.button = pressed;
				e.clickCount = 1;
			}
			else if(released >= 0)
			{
				e.type = EventType.MouseUp;
				e.button = released;
			}
			else if(keysUp.Count > 0)
			{
				e.type = EventType.KeyUp;
				foreach(KeyCode k in keysUp)
					if(e.keyCode == KeyCode.None || (k < KeyCode.RightShift || k > KeyCode.RightWindows))
						e.keyCode = k;
			}
			else if(axes.TryGetValue("Mouse ScrollWheel", out wheel) && wheel != 0f)
			{
				e.type = EventType.ScrollWheel;
				e.delta = new Vector2(0f, -wheel * 30f);
			}
			else
				e.type = EventType.Repaint;
			e.shift = keys.Contains(KeyCode.LeftShift) || keys.Contains(KeyCode.RightShift);
			e.control = keys.Contains(KeyCode.LeftControl) || keys.Contains(KeyCode.RightControl);
			e.alt = keys.Contains(KeyCode.LeftAlt) || keys.Contains(KeyCode.RightAlt);
			e.command = keys.Contains(KeyCode.LeftCommand) || keys.Contains(KeyCode.RightCommand) || keys.Contains(KeyCode.LeftWindows) || keys.Contains(KeyCode.RightWindows);
			if(e.type == EventType.KeyDown)
				e.character = Character(e.keyCode, e.shift);
			e.mousePosition = guiMouse;
			s_Event = e;
		}

		static char Character(KeyCode k, bool shift)
		{
			if(k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9)
				return (char)('0' + (k - KeyCode.Keypad0));
			if(shift && k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9)
				return ")!@#$%^&*("[k - KeyCode.Alpha0];
			if(k == KeyCode.Return || k == KeyCode.KeypadEnter)
				return '\n';
			if((int)k < 32 || (int)k > 126)
				return '\0';
			char c = (char)k;
			return shift ? char.ToUpperInvariant(c) : c;
		}

		public static Event CurrentEvent()
		{
			return s_Event;
		}

		internal static bool Answer(string kind, Rect onScreen, string text, string tooltip, string image)
		{
			if(clickTarget == null && s_Pressed && !s_Answered && !IsField(kind) && onScreen.Contains(guiMouse))
				return s_Answered = true;
			if(clickTarget == null || s_Answered || !Matches(text, tooltip, image, s_ClickMode) && !At(onScreen))
				return false;
			s_Answered = true;
			if(!onScreen.Contains(guiMouse))
				MoveTo(onScreen);
			if(!IsField(kind))
				focus = null;
			return true;
		}

		internal static string TypeInto(Rect onScreen, string value)
		{
			if(typeText == null || (focus.HasValue && focus.Value != onScreen))
				return value;
			focus = onScreen;
			string t = typeText;
			typeText = null;
			return t;
		}

		public static void EndFrame()
		{
			GUIRecorder.SwapFrame();
			if(clickTarget != null)
				lastClickMatched = s_Answered;
			clickTarget = null;
			typeText = null;
		}
	}
}
