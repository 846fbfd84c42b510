// Stand-in for Unity's Input: touches, mouse, keys and the accelerometer, all set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None, LeftArrow, RightArrow, UpArrow, DownArrow, Space, Escape, Return }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly List<Touch> s_Touches = new List<Touch>();
		static readonly Queue<List<Touch>> s_TouchFrames = new Queue<List<Touch>>();
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static readonly Queue<KeyCode> s_KeyPresses = new Queue<KeyCode>();
		public static Vector3 acceleration = new Vector3(0f, -1f, 0f);
		public static Vector3 mousePosition = Vector3.zero;
		public static bool multiTouchEnabled;

		public static Touch[] touches { get { return s_Touches.ToArray(); } }
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static bool GetMouseButton(int button) { return button == 0 && s_Touches.Count > 0 && s_Touches[0].phase != TouchPhase.Ended; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Touches.Count > 0 && s_Touches[0].phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Touches.Count > 0 && s_Touches[0].phase == TouchPhase.Ended; }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

		/// Queues one frame of touches (the host plays a swipe as several frames).
		public static void QueueTouchFrame(List<Touch> frame) { s_TouchFrames.Enqueue(frame); }

		/// Queues a key press: down for one frame, up the next.
		public static void QueueKeyPress(KeyCode key) { s_KeyPresses.Enqueue(key); }

		public static bool Busy { get { return s_TouchFrames.Count > 0 || s_KeyPresses.Count > 0 || s_Held.Count > 0; } }

		internal static void BeginFrame()
		{
			s_Touches.Clear();
			if (s_TouchFrames.Count > 0)
			{
				s_Touches.AddRange(s_TouchFrames.Dequeue());
				if (s_Touches.Count > 0) mousePosition = new Vector3(s_Touches[0].position.x, s_Touches[0].position.y, 0f);
			}
			s_Up.Clear();
			foreach (KeyCode k in s_Held) s_Up.Add(k);
			s_Held.Clear();
			s_Down.Clear();
			if (s_Up.Count == 0 && s_KeyPresses.Count > 0)
			{
				KeyCode k = s_KeyPresses.Dequeue();
				s_Down.Add(k);
				s_Held.Add(k);
			}
		}

		internal static void EndFrame() { }
	}
}
