// Stand-in for the part of the Unity engine that runs scripts: it keeps every live object, sends
// the messages (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy) found
// by reflection, runs coroutines and invokes, copies objects for Instantiate and destroys objects at
// the end of the frame. FrameLoop is its public face.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		private class InvokeEntry
		{
			public MonoBehaviour m_Owner;
			public string m_MethodName;
			public float m_fTime;
			public float m_fRepeatRate;
			public bool m_bCancelled;
		}

		private class DestroyEntry
		{
			public Object m_Object;
			public float m_fTime;
		}

		private const int c_nMaxSerializationDepth = 7;
		private static readonly List<GameObject> s_Objects = new List<GameObject>();
		private static readonly List<Component> s_Components = new List<Component>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		private static readonly List<DestroyEntry> s_Destroys = new List<DestroyEntry>();
		private static readonly Dictionary<string, MethodInfo[]> s_MethodCache = new Dictionary<string, MethodInfo[]>();
		private static bool s_bInEndOfFrame;

		#region Registry
		internal static void vRegister(GameObject go) { s_Objects.Add(go); }

		internal static GameObject[] lstLiveObjects()
		{
			return s_Objects.FindAll(go => !go.m_bDestroyed).ToArray();
		}

		internal static Component[] lstLiveComponents()
		{
			return s_Components.FindAll(c => !c.m_bDestroyed).ToArray();
		}
		#endregion

		#region Messages
		/// Methods of this name declared on the type or its bases below MonoBehaviour, any access.
		private static MethodInfo[] aFindMethods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + "::" + name;
			MethodInfo[] methods;
			if (s_MethodCache.TryGetValue(key, out methods))
				return methods;
			List<MethodInfo> found = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
						continue;
					// An override stands for the method it overrides.
					if (found.Exists(f => f.GetBaseDefinition() == m.GetBaseDefinition()))
						continue;
					found.Add(m);
				}
			}
			methods = found.ToArray();
			s_MethodCache[key] = methods;
			return methods;
		}

		internal static MethodInfo poFindMethod(Type type, string name, int nArgs)
		{
			foreach (MethodInfo m in aFindMethods(type, name))
			{
				if (m.GetParameters().Length == nArgs)
					return m;
			}
			return null;
		}

		/// The method that takes the value: one whose parameter accepts it, else one with none.
		private static MethodInfo poFindReceiver(Type type, string name, object value)
		{
			MethodInfo noArgs = null;
			foreach (MethodInfo m in aFindMethods(type, name))
			{
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == 0)
					noArgs = noArgs ?? m;
				else if (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value))
				{
					if (value != null || noArgs == null)
						return m;
				}
			}
			// With no value and no parameterless method, a one-parameter method is still called,
			// with a null argument (which reflection turns into the default for a value type).
			// Unity instead refuses messages such as Update or Start that take a parameter, with a
			// script error.
			return noArgs ?? (value == null ? poFindMethod(type, name, 1) : null);
		}

		private static object oInvoke(Component c, MethodInfo m, object value)
		{
			try
			{
				object[] args = m.GetParameters().Length == 1 ? new object[] { value } : new object[0];
				object result = m.Invoke(c, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && c is MonoBehaviour)
					poStartCoroutine((MonoBehaviour)c, routine, null);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// Sends a Unity message to one component, if it has the method.
		internal static void vSend(Component c, string name, object value = null)
		{
			if (!(c is MonoBehaviour))
				return;
			MethodInfo m = poFindReceiver(c.GetType(), name, value);
			if (m != null)
				oInvoke(c, m, value);
		}

		/// SendMessage: every script on the object that has the method receives it.
		internal static bool bSendMessage(GameObject go, string methodName, object value)
		{
			bool bReceived = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_bDestroyed || !(c is MonoBehaviour))
					continue;
				MethodInfo m = poFindReceiver(c.GetType(), methodName, value);
				if (m == null)
					continue;
				bReceived = true;
				oInvoke(c, m, value);
			}
			return bReceived;
		}
		#endregion

		#region Components and activation
		internal static Component poAddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent: cannot add " + type);
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (t != null && go.GetComponent(t) == null && !t.IsAbstract)
						poAddComponent(go, t);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			vInitSerializedDefaults(c, 0);
			go.m_Components.Add(c);
			s_Components.Add(c);
			if (go.activeInHierarchy)
				vAwakeAndEnable(c);
			return c;
		}

		private static void vAwakeAndEnable(Component c)
		{
			if (c.m_bDestroyed)
				return;
			if (!c.m_bAwakeCalled)
			{
				c.m_bAwakeCalled = true;
				vSend(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !b.m_bEnableSent && !b.m_bDestroyed && b.gameObject.activeInHierarchy)
			{
				b.m_bEnableSent = true;
				vSend(b, "OnEnable");
			}
		}

		private static void vDisable(Component c)
		{
			if (!c.m_bEnableSent)
				return;
			c.m_bEnableSent = false;
			vSend(c, "OnDisable");
		}

		internal static void vUpdateEnableState(Behaviour b)
		{
			if (b.m_bDestroyed || b.gameObject == null || !b.gameObject.activeInHierarchy)
				return;
			if (b.enabled)
				vAwakeAndEnable(b);
			else
				vDisable(b);
		}

		/// go and the objects under it whose own active flags are all set below go.
		private static List<GameObject> lstActiveSubtree(GameObject go)
		{
			List<GameObject> result = new List<GameObject>();
			Stack<GameObject> pending = new Stack<GameObject>();
			pending.Push(go);
			while (pending.Count > 0)
			{
				GameObject g = pending.Pop();
				if (g.m_bDestroyed || (g != go && !g.m_bActiveSelf))
					continue;
				result.Add(g);
				List<Transform> children = g.transform.m_Children;
				for (int i = children.Count - 1; i >= 0; --i)
					pending.Push(children[i].gameObject);
			}
			return result;
		}

		internal static void vHierarchyActiveChanged(GameObject go, bool bActive)
		{
			foreach (GameObject g in lstActiveSubtree(go))
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					if (bActive)
					{
						if (g.activeInHierarchy)
							vAwakeAndEnable(c);
					}
					else
					{
						vDisable(c);
						// Deactivating an object stops its coroutines, as in Unity.
						if (c is MonoBehaviour)
							vStopCoroutines((MonoBehaviour)c, null, null);
					}
				}
			}
		}
		#endregion

		#region Serialized fields
		private static bool bIsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
				return false;
			Type d = f.DeclaringType;
			if (d == typeof(Object) || d == typeof(Component) || d == typeof(Behaviour) || d == typeof(MonoBehaviour) || d == typeof(Transform))
				return false;
			// Any public field counts here, whatever its type. Unity serializes only the types it
			// supports. A field such as a Dictionary keeps its initial value in a Unity copy, but
			// here oCopyValue hands back the same instance, so the copy and the original share it.
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		private static IEnumerable<FieldInfo> lstSerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (bIsSerialized(f))
						yield return f;
				}
			}
		}

		private static bool bIsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t)
				&& t != typeof(string) && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType
				&& t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		private static bool bIsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		/// Unity never leaves a serialized field null: strings are empty, arrays and lists empty,
		/// serializable classes made, in arrays too.
		private static void vInitSerializedDefaults(object target, int nDepth)
		{
			if (nDepth > c_nMaxSerializationDepth)
				return;
			foreach (FieldInfo f in lstSerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				object current = f.GetValue(target);
				if (current is Array && bIsSerializableClass(t.GetElementType()) && nDepth < c_nMaxSerializationDepth)
				{
					// Nor an element of an array of serializable classes.
					Array items = (Array)current;
					for (int i = 0; i < items.Length; ++i)
					{
						if (items.GetValue(i) == null)
						{
							object item = Activator.CreateInstance(t.GetElementType(), true);
							vInitSerializedDefaults(item, nDepth + 1);
							items.SetValue(item, i);
						}
					}
				}
				if (current != null)
					continue;
				if (t == typeof(string))
					f.SetValue(target, string.Empty);
				else if (t.IsArray && t.GetArrayRank() == 1)
					f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (bIsList(t))
					f.SetValue(target, Activator.CreateInstance(t));
				else if (bIsSerializableClass(t) && nDepth < c_nMaxSerializationDepth)
				{
					object value = Activator.CreateInstance(t, true);
					vInitSerializedDefaults(value, nDepth + 1);
					f.SetValue(target, value);
				}
			}
		}

		private static object oCopyValue(object value, Type type, Dictionary<Object, Object> map, int nDepth)
		{
			if (value == null)
				return null;
			Object o = value as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsArray)
			{
				Array source = (Array)value;
				Array copy = (Array)source.Clone();
				for (int i = 0; i < copy.Length; ++i)
					copy.SetValue(oCopyValue(source.GetValue(i), t.GetElementType(), map, nDepth), i);
				return copy;
			}
			if (bIsList(t))
			{
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in source)
					copy.Add(oCopyValue(item, t.GetGenericArguments()[0], map, nDepth));
				return copy;
			}
			if (bIsSerializableClass(t) && nDepth < c_nMaxSerializationDepth)
			{
				object copy = Activator.CreateInstance(t, true);
				vCopySerializedFields(value, copy, map, nDepth + 1);
				return copy;
			}
			return value;
		}

		private static void vCopySerializedFields(object source, object target, Dictionary<Object, Object> map, int nDepth)
		{
			foreach (FieldInfo f in lstSerializedFields(source.GetType()))
				f.SetValue(target, oCopyValue(f.GetValue(source), f.FieldType, map, nDepth));
		}
		#endregion

		#region Instantiate
		internal static Object poInstantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.bIsAlive(original))
			{
				Debug.LogError("Instantiate: the object to copy is null.");
				return null;
			}
			GameObject sourceRoot = original as GameObject;
			if (sourceRoot == null && original is Component)
				sourceRoot = ((Component)original).gameObject;
			if (sourceRoot == null)
			{
				// An object that is neither a GameObject nor a component is copied member by
				// member, so each reference it holds, such as a list, is shared with the copy.
				// Unity's Instantiate gives the copy its own serialized data instead.
				Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> components = new List<KeyValuePair<Component, Component>>();
			GameObject root = poCloneObjects(sourceRoot, null, map, components);
			root.name = sourceRoot.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> pair in components)
				vCopySerializedFields(pair.Key, pair.Value, map, 0);
			if (position.HasValue)
				root.transform.position = position.Value;
			if (rotation.HasValue)
				root.transform.rotation = rotation.Value;
			if (sourceRoot.m_bActiveSelf)
				root.SetActive(true);
			return map[original];
		}

		/// Makes the copies, inactive at the root, so no message is sent before the fields are set.
		private static GameObject poCloneObjects(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> components)
		{
			GameObject clone = new GameObject(source.name, parent != null && source.m_bActiveSelf);
			clone.tag = source.tag;
			clone.layer = source.layer;
			map[source] = clone;
			map[source.transform] = clone.transform;
			if (parent != null)
				clone.transform.SetParent(parent, false);
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localRotation = source.transform.localRotation;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_bDestroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = clone;
				Behaviour b = c as Behaviour;
				if (b != null)
					((Behaviour)copy).vSetEnabledSilently(b.enabled);
				clone.m_Components.Add(copy);
				s_Components.Add(copy);
				map[c] = copy;
				components.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.transform.m_Children)
			{
				if (!child.m_bDestroyed)
					poCloneObjects(child.gameObject, clone.transform, map, components);
			}
			return clone;
		}
		#endregion

		#region Coroutines and invokes
		internal static Coroutine poStartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			c.m_MethodName = methodName;
			s_Coroutines.Add(c);
			vStep(c);
			return c;
		}

		private static void vStep(Coroutine c)
		{
			if (c.m_bDone)
				return;
			bool bMore;
			try
			{
				bMore = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				bMore = false;
			}
			if (!bMore)
				c.m_bDone = true;
			if (c.m_bDone)
				return;
			object y = c.m_Routine.Current;
			c.m_Waiting = y;
			c.m_bEndOfFrame = false;
			if (y is WaitForSeconds)
				c.m_fResumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
			else if (y is WaitForEndOfFrame)
			{
				c.m_bEndOfFrame = true;
				c.m_nResumeFrame = s_bInEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
			}
			else
				c.m_nResumeFrame = Time.frameCount + 1;
		}

		private static bool bReady(Coroutine c)
		{
			object y = c.m_Waiting;
			if (c.m_bEndOfFrame)
				return false;
			if (y is WaitForSeconds)
				return Time.time >= c.m_fResumeTime;
			if (y is Coroutine)
				return ((Coroutine)y).m_bDone;
			if (y is AsyncOperation)
				return ((AsyncOperation)y).isDone;
			if (y is CustomYieldInstruction)
				return !((CustomYieldInstruction)y).keepWaiting;
			// A WaitForFixedUpdate reaches this line and only waits for the next frame. Unity
			// resumes such a coroutine after the next FixedUpdate.
			return Time.frameCount >= c.m_nResumeFrame;
		}

		private static bool bOwnerGone(Coroutine c)
		{
			return c.m_bDone || !Object.bIsAlive(c.m_Owner) || !c.m_Owner.gameObject.activeInHierarchy;
		}

		private static void vRunCoroutines(bool bEndOfFrame)
		{
			s_bInEndOfFrame = bEndOfFrame;
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (bOwnerGone(c))
				{
					c.m_bDone = true;
					continue;
				}
				if (bEndOfFrame ? (c.m_bEndOfFrame && Time.frameCount >= c.m_nResumeFrame) : bReady(c))
					vStep(c);
			}
			s_Coroutines.RemoveAll(c => c.m_bDone);
			s_bInEndOfFrame = false;
		}

		internal static void vStopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
		{
			foreach (Coroutine c in s_Coroutines)
			{
				if (c.m_Owner != (object)owner)
					continue;
				if ((methodName == null && routine == null) || (methodName != null && c.m_MethodName == methodName) || (routine != null && c.m_Routine == routine))
					c.m_bDone = true;
			}
		}

		internal static void vInvoke(MonoBehaviour owner, string methodName, float fDelay, float fRepeatRate)
		{
			InvokeEntry e = new InvokeEntry();
			e.m_Owner = owner;
			e.m_MethodName = methodName;
			e.m_fTime = Time.time + fDelay;
			e.m_fRepeatRate = fRepeatRate;
			s_Invokes.Add(e);
		}

		internal static void vCancelInvoke(MonoBehaviour owner, string methodName)
		{
			foreach (InvokeEntry e in s_Invokes)
			{
				if (e.m_Owner == (object)owner && (methodName == null || e.m_MethodName == methodName))
					e.m_bCancelled = true;
			}
		}

		internal static bool bIsInvoking(MonoBehaviour owner, string methodName)
		{
			return s_Invokes.Exists(e => !e.m_bCancelled && e.m_Owner == (object)owner && e.m_MethodName == methodName);
		}

		private static void vRunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.m_bCancelled || !Object.bIsAlive(e.m_Owner))
				{
					e.m_bCancelled = true;
					continue;
				}
				if (Time.time < e.m_fTime)
					continue;
				if (e.m_fRepeatRate > 0f)
					e.m_fTime += e.m_fRepeatRate;
				else
					e.m_bCancelled = true;
				MethodInfo m = poFindMethod(e.m_Owner.GetType(), e.m_MethodName, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + e.m_Owner.GetType().Name + "." + e.m_MethodName + " couldn't be called.");
				else
					oInvoke(e.m_Owner, m, null);
			}
			s_Invokes.RemoveAll(e => e.m_bCancelled);
		}
		#endregion

		#region Destroy
		internal static void vQueueDestroy(Object obj, float fDelay)
		{
			DestroyEntry e = new DestroyEntry();
			e.m_Object = obj;
			e.m_fTime = fDelay > 0f ? Time.time + fDelay : float.NegativeInfinity;
			s_Destroys.Add(e);
		}

		private static void vRunDestroys()
		{
			foreach (DestroyEntry e in s_Destroys.ToArray())
			{
				if (e.m_fTime > Time.time)
					continue;
				s_Destroys.Remove(e);
				if (Object.bIsAlive(e.m_Object))
					vDestroyNow(e.m_Object);
			}
		}

		internal static void vDestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy)
					vHierarchyActiveChanged(go, false);
				vDestroyTree(go);
				Transform parent = go.transform.parent;
				if (parent != null)
					parent.m_Children.Remove(go.transform);
			}
			else if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed.");
					return;
				}
				vDestroyComponent(comp);
				comp.gameObject.m_Components.Remove(comp);
			}
			else
				obj.m_bDestroyed = true;
		}

		private static void vDestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.m_Children.ToArray())
				vDestroyTree(child.gameObject);
			foreach (Component c in go.m_Components.ToArray())
				vDestroyComponent(c);
			go.m_bDestroyed = true;
			s_Objects.Remove(go);
		}

		private static void vDestroyComponent(Component c)
		{
			if (c.m_bDestroyed)
				return;
			vDisable(c);
			if (c is MonoBehaviour)
			{
				vStopCoroutines((MonoBehaviour)c, null, null);
				vCancelInvoke((MonoBehaviour)c, null);
			}
			if (c.m_bAwakeCalled)
				vSend(c, "OnDestroy");
			c.m_bDestroyed = true;
			s_Components.Remove(c);
		}
		#endregion

		#region Frames
		private static void vSendToAll(string message)
		{
			foreach (Component c in s_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_bDestroyed && mb.m_bStartCalled && mb.isActiveAndEnabled)
					vSend(mb, message);
			}
		}

		internal static void vStep()
		{
			Time.vAdvance();
			foreach (Component c in s_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_bDestroyed && !mb.m_bStartCalled && mb.isActiveAndEnabled)
				{
					mb.m_bStartCalled = true;
					vSend(mb, "Start");
				}
			}
			// FixedUpdate is sent once in each frame whose time step is above zero, using that
			// frame's own step. Unity sends it on a fixed timestep, so one frame can have none or
			// several.
			if (Time.deltaTime > 0f)
				vSendToAll("FixedUpdate");
			// OnGUI and rendering callbacks such as OnWillRenderObject are never sent by this
			// frame loop. Unity sends them every frame.
			vSendToAll("Update");
			vRunInvokes();
			vRunCoroutines(false);
			vSendToAll("LateUpdate");
			vRunCoroutines(true);
			vRunDestroys();
		}

		internal static void vReset()
		{
			s_Destroys.Clear();
			foreach (GameObject go in lstLiveObjects())
			{
				if (!go.m_bDestroyed && go.transform.parent == null)
					vDestroyNow(go);
			}
			s_Objects.Clear();
			s_Components.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			Time.vReset();
			PlayerPrefs.vReset();
			AudioListener.pause = false;
			AudioListener.volume = 1f;
		}
		#endregion
	}
}
