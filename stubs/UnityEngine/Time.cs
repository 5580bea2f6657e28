// Stand-in for Unity's Time: a game clock that the frame loop advances by a fixed 1/60 s step
// times timeScale; the unscaled figures advance by the step alone.
namespace UnityEngine
{
	public static class Time
	{
		public const float c_fFrameStep = 1f / 60f;
		private static float s_fTimeScale = 1f;

		public static float timeScale
		{
			get { return s_fTimeScale; }
			set { s_fTimeScale = value < 0f ? 0f : value; }
		}

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time; } }
		public static float fixedDeltaTime { get { return c_fFrameStep; } set { } }
		public static int frameCount { get; private set; }

		internal static void vAdvance()
		{
			++frameCount;
			unscaledDeltaTime = c_fFrameStep;
			unscaledTime += c_fFrameStep;
			deltaTime = c_fFrameStep * s_fTimeScale;
			time += deltaTime;
		}

		internal static void vReset()
		{
			s_fTimeScale = 1f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			time = 0f;
			unscaledTime = 0f;
			frameCount = 0;
		}
	}
}
