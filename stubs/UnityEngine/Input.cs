// Stand-in for Unity's engine: Input, fed by the host (mouse position and button, keys) one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324 }

	public static class Input
	{
		static Vector3 sNextMouse, sMouse;
		static bool sNextButton, sButton, sButtonDown, sButtonUp;
		static readonly HashSet<KeyCode> sNextKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();

		/// <summary>Host feed: where the mouse is and whether its left button is held, from the next frame on.</summary>
		public static void SetMouse(Vector3 position, bool buttonHeld) { sNextMouse = position; sNextButton = buttonHeld; }
		/// <summary>Host feed: the key goes down in the next frame (and up again after it).</summary>
		public static void PressKey(KeyCode key) { sNextKeys.Add(key); }

		internal static void BeginFrame()
		{
			sMouse = sNextMouse;
			sButtonDown = sNextButton && !sButton;
			sButtonUp = !sNextButton && sButton;
			sButton = sNextButton;
			sKeysDown.Clear();
			sKeysDown.UnionWith(sNextKeys);
			sNextKeys.Clear();
		}

		internal static void Reset()
		{
			sNextMouse = sMouse = Vector3.zero;
			sNextButton = sButton = sButtonDown = sButtonUp = false;
			sNextKeys.Clear(); sKeysDown.Clear();
		}

		public static Vector3 mousePosition { get { return sMouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && sButton; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && sButtonDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && sButtonUp; }
		public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }
	}
}
