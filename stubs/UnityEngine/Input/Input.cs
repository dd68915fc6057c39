// Stand-in for UnityEngine.Input, Touch and TouchPhase. There is no device: no touches and no button held unless a test sets them
// through the stand-in setters (Input.SetTouches, Input.SetMouseButton, Input.mousePosition, touchSupported, mousePresent).
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] s_Touches = new Touch[0];
		static readonly bool[] s_Buttons = new bool[3];

		public static bool touchSupported { get; set; }
		public static bool mousePresent { get; set; } = true;
		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }

		public static bool GetMouseButton(int button) { return button >= 0 && button < s_Buttons.Length && s_Buttons[button]; }

		// Stand-in only: what the device would report.
		public static void SetTouches(params Touch[] touches) { s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }
		public static void SetMouseButton(int button, bool held) { s_Buttons[button] = held; }

		// Stand-in only: back to no device input (mouse present, nothing pressed, no touches).
		public static void Reset()
		{
			s_Touches = new Touch[0];
			for (int i = 0; i < s_Buttons.Length; i++) s_Buttons[i] = false;
			touchSupported = false;
			mousePresent = true;
			mousePosition = Vector3.zero;
		}
	}
}
