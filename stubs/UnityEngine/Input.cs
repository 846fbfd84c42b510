// Stand-in for Unity's Input: touches, the mouse button and the accelerometer, all set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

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
		public static Vector3 acceleration = new Vector3(0f, -1f, 0f);
		public static bool multiTouchEnabled;

		public static Touch[] touches { get { return s_Touches.ToArray(); } }
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static bool GetMouseButton(int button) { return button == 0 && s_Touches.Count > 0 && s_Touches[0].phase != TouchPhase.Ended; }

		/// Queues one frame of touches (the host plays a swipe as several frames).
		public static void QueueTouchFrame(List<Touch> frame) { s_TouchFrames.Enqueue(frame); }

		internal static void BeginFrame()
		{
			s_Touches.Clear();
			if (s_TouchFrames.Count > 0) s_Touches.AddRange(s_TouchFrames.Dequeue());
		}
	}
}
