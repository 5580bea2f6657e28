// Stand-in for the Unity player's main loop, the one public class beyond Unity's own surface: the
// start (host/) and the tests run frames with it. A frame advances Time, sends Start where it is
// due, then FixedUpdate, Update, the invokes and coroutines, LateUpdate, the end-of-frame
// coroutines, and carries out the destroys.
using System;

namespace UnityEngine
{
	public static class FrameLoop
	{
		/// Runs one frame.
		public static void Step() { Engine.vStep(); }

		/// Runs the given number of frames.
		public static void Run(int nFrames)
		{
			for (int i = 0; i < nFrames; ++i)
				Engine.vStep();
		}

		/// Runs frames until the condition holds, at most nMaxFrames; says whether it held.
		public static bool RunUntil(Func<bool> condition, int nMaxFrames = 100000)
		{
			for (int i = 0; i < nMaxFrames; ++i)
			{
				if (condition())
					return true;
				Engine.vStep();
			}
			return condition();
		}

		/// Destroys every object, drops every coroutine and invoke, sets the clock back to zero and
		/// forgets unsaved PlayerPrefs and the listener's pause and volume, as a new process would.
		public static void Reset() { Engine.vReset(); }
	}
}
