// Stand-in for Unity's coroutine types: what a coroutine may yield. Any plain value (null, true)
// waits one frame; WaitForSeconds waits game time; WaitForEndOfFrame waits for the end of the
// frame; a Coroutine waits for it to end; AsyncOperation and CustomYieldInstruction (WWW) wait
// until they are done.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_bDone;
		internal object m_Waiting;
		internal int m_nResumeFrame;
		internal float m_fResumeTime;
		internal bool m_bEndOfFrame;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; }

		internal AsyncOperation(bool bDone) { isDone = bDone; allowSceneActivation = true; }
	}

	/// A yield that waits while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
}
