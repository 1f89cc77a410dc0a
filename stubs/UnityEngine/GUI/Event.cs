// Stand-in for Unity's Event and EventType (UnityEngine): the loop hands each OnGUI the frame's event from ScriptedInput.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12,
		[Obsolete] mouseDown = 0,
		[Obsolete] keyDown = 4
	}

	public class Event
	{
		static Event s_Current;

		public EventType type;
		public KeyCode keyCode;
		public char character;
		public int button;
		public int clickCount;
		public Vector2 mousePosition;
		public Vector2 delta;
		public bool shift, control, alt, command;

		public static Event current
		{
			get { return s_Current; }
			set
			{
				s_Current = value;
				if(value != null)
					value.mousePosition = ScriptedInput.guiMouse;
				GUI.ResetState();
			}
		}

		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }

		public void Use()
		{
			if(type != EventType.Repaint && type != EventType.Layout)
				type = EventType.Used;
		}
	}
}
