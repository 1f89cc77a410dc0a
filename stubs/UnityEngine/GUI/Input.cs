// Stand-in for Unity's Input (UnityEngine): keys, mouse and axes as ScriptedInput set them for this frame.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Input
	{
		public static Vector3 mousePosition { get { return ScriptedInput.mousePosition; } }

		public static bool anyKey
		{
			get { return ScriptedInput.keys.Count > 0 || Array.IndexOf(ScriptedInput.buttons, true) >= 0; }
		}

		public static bool GetKey(KeyCode key)
		{
			return key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 ? GetMouseButton(key - KeyCode.Mouse0) : ScriptedInput.keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 ? GetMouseButtonDown(key - KeyCode.Mouse0) : ScriptedInput.keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 ? GetMouseButtonUp(key - KeyCode.Mouse0) : ScriptedInput.keysUp.Contains(key);
		}

		public static bool GetKeyDown(string name) { return GetKeyDown(KeyNamed(name)); }

		static KeyCode KeyNamed(string name)
		{
			string n = (name ?? "").Trim().ToLowerInvariant();
			KeyCode key;
			if(n.Length == 1 && Enum.IsDefined(typeof(KeyCode), (int)n[0]))
				return (KeyCode)n[0];
			if(n.Length == 3 && n[0] == '[' && char.IsDigit(n[1]))
				return KeyCode.Keypad0 + (n[1] - '0');
			switch(n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.KeypadEnter;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left cmd": return KeyCode.LeftCommand;
				case "right cmd": return KeyCode.RightCommand;
			}
			if(Enum.TryParse(n.Replace(" ", ""), true, out key))
				return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetMouseButton(int button) { return button >= 0 && button < 7 && ScriptedInput.buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 7 && ScriptedInput.buttonsDown[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 7 && ScriptedInput.buttonsUp[button]; }

		public static float GetAxis(string axisName)
		{
			float v;
			return ScriptedInput.axes.TryGetValue(axisName, out v) ? v : 0f;
		}
	}
}
