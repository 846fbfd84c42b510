// Stand-in for Unity's Time: frames of a fixed 1/30 s (captureFramerate 30), scaled by timeScale, and fixed steps.
namespace UnityEngine
{
	/// <summary>
	/// realtimeSinceStartup counts 1/30 s frames rather than wall time, and inside fixed steps time
	/// and deltaTime report the fixed values.
	/// </summary>
	public static class Time
	{
		public const float FrameLength = 1f / 30f;
		static float s_Time, s_FixedTime, s_Delta, s_Real;
		static bool s_InFixed;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_Delta; } }
		public static float fixedTime { get { return s_FixedTime; } }
		public static float realtimeSinceStartup { get { return s_Real; } }
		public static int frameCount { get { return Runtime.frameCount; } }

		internal static void BeginFrame()
		{
			s_Real += FrameLength;
			s_Delta = FrameLength * timeScale;
			s_Time += s_Delta;
		}

		internal static bool NextFixedStep()
		{
			if (s_FixedTime + fixedDeltaTime > s_Time) return false;
			s_FixedTime += fixedDeltaTime;
			s_InFixed = true;
			return true;
		}

		internal static void EndFixedStep() { s_InFixed = false; }
	}
}
