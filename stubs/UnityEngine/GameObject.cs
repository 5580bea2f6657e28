// Stand-in for Unity's GameObject: components, active state, tags, Find by name or path, and
// messages sent by method name, found by reflection as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_bActiveSelf = true;
		internal bool m_bDontDestroyOnLoad;
		private readonly Transform m_Transform;
		private string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool bActive)
		{
			this.name = name;
			m_bActiveSelf = bActive;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.vRegister(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// The layer takes any int in this stub, unlike Unity, which logs an error for a value
		/// outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// The setter takes any string in this stub, unlike Unity, which throws for a tag that is
		/// not defined in the tag manager.
		/// </summary>
		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		/// <summary>
		/// An undefined tag just compares false here, unlike Unity, which also reports it as not
		/// defined.
		/// </summary>
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_bActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_bDestroyed || !m_bActiveSelf)
					return false;
				Transform parent = m_Transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_bActiveSelf == value || m_bDestroyed)
				return;
			bool bWasActive = activeInHierarchy;
			m_bActiveSelf = value;
			if (bWasActive != activeInHierarchy)
				Engine.vHierarchyActiveChanged(this, !bWasActive);
		}

		// The shortcuts of Unity 4.
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Light light { get { return GetComponent<Light>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) { return Engine.poAddComponent(this, componentType); }

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_bDestroyed)
					return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_bDestroyed)
					return c;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_bDestroyed && (c.GetType().Name == type || c.GetType().FullName == type))
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_bDestroyed)
					found.Add((T)(object)c);
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			vCollectInChildren(this, includeInactive, found);
			return found.ToArray();
		}

		private static void vCollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.m_Components)
			{
				if (c is T && !c.m_bDestroyed)
					found.Add((T)(object)c);
			}
			foreach (Transform child in go.m_Transform.m_Children)
				vCollectInChildren(child.gameObject, includeInactive, found);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy)
					continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.bSendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool bReceived = false;
			for (Transform t = m_Transform; t != null; t = t.parent)
				bReceived |= Engine.bSendMessage(t.gameObject, methodName, value);
			if (!bReceived && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool bReceived = bBroadcast(this, methodName, value);
			if (!bReceived && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		private static bool bBroadcast(GameObject go, string methodName, object value)
		{
			if (!go.activeInHierarchy)
				return false;
			bool bReceived = Engine.bSendMessage(go, methodName, value);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				bReceived |= bBroadcast(child.gameObject, methodName, value);
			return bReceived;
		}

		/// Finds an active object by name, or by a path such as "/Root/Child" (from a root) or
		/// "Parent/Child".
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			bool bFromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.lstLiveObjects())
			{
				if (go.name != parts[0] || (bFromRoot && go.transform.parent != null))
					continue;
				Transform found = go.transform;
				for (int i = 1; i < parts.Length && found != null; ++i)
					found = found.Find(parts[i]);
				if (found != null && found.gameObject.activeInHierarchy)
					return found.gameObject;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.lstLiveObjects())
			{
				if (go.m_Tag == tag && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
	}
}
