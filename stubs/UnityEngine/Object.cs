// Stand-in for Unity's Object: names, identity, destroy with Unity's null semantics (a destroyed
// object equals null and converts to false), Instantiate, DontDestroyOnLoad and FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_NextInstanceID = 1;
		private readonly int m_InstanceID = s_NextInstanceID++;
		private string m_Name = string.Empty;
		// Properties, not fields: the save format reads every non-private field of a class and its bases.
		internal bool m_bDestroyed { get; set; }

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value ?? string.Empty; }
		}

		public int GetInstanceID() { return m_InstanceID; }

		internal static bool bIsAlive(Object o) { return (object)o != null && !o.m_bDestroyed; }

		public static implicit operator bool(Object o) { return bIsAlive(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool bANull = !bIsAlive(a);
			bool bBNull = !bIsAlive(b);
			if (bANull || bBNull)
				return bANull && bBNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
				return false;
			return this == o;
		}

		public override int GetHashCode() { return m_InstanceID; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// Marks the object destroyed at the end of the frame (or after t seconds of game time).
		public static void Destroy(Object obj, float t = 0f)
		{
			if (!bIsAlive(obj))
				return;
			Engine.vQueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!bIsAlive(obj))
				return;
			Engine.vDestroyNow(obj);
		}

		public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }

		/// There are no scene loads that unload objects here, so this only marks the object.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.transform.root.gameObject.m_bDontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Engine.poInstantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.poInstantiate(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.poInstantiate(original, null, null);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Component c in Engine.lstLiveComponents())
			{
				if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
					return c;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Component c in Engine.lstLiveComponents())
			{
				if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
					found.Add(c);
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}
	}
}
