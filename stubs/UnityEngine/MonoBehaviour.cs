// Stand-in for Unity's MonoBehaviour: coroutines (started by routine or by method name), Invoke
// and InvokeRepeating on the game clock, and print. The messages (Awake, Start, Update...) are
// found by reflection and sent by the frame loop (Engine).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.poStartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Engine.poFindMethod(GetType(), methodName, value != null ? 1 : 0);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : new object[0];
			IEnumerator routine = (IEnumerator)method.Invoke(this, args);
			return Engine.poStartCoroutine(this, routine, methodName);
		}

		/// Stops the coroutines started by this method name (Unity stops only those started by name).
		public void StopCoroutine(string methodName) { Engine.vStopCoroutines(this, methodName, null); }

		public void StopCoroutine(IEnumerator routine) { Engine.vStopCoroutines(this, null, routine); }

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.m_bDone = true;
		}

		public void StopAllCoroutines() { Engine.vStopCoroutines(this, null, null); }

		public void Invoke(string methodName, float time) { Engine.vInvoke(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.vInvoke(this, methodName, time, repeatRate); }

		public void CancelInvoke() { Engine.vCancelInvoke(this, null); }

		public void CancelInvoke(string methodName) { Engine.vCancelInvoke(this, methodName); }

		public bool IsInvoking(string methodName) { return Engine.bIsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
