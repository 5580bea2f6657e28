// Stand-in for Unity's Camera component: it keeps its settings (nothing is rendered here) and does
// the real math of the conversions between world, viewport (0..1, z = distance ahead) and screen
// points, through its transform, its projection (orthographic by default) and the Screen size.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] private bool m_bOrthographic = true;
		[SerializeField] private float m_fOrthographicSize = 5f;
		[SerializeField] private float m_fFieldOfView = 60f;
		[SerializeField] private float m_fNearClipPlane = 0.3f;
		[SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		private float m_fAspect = -1f;

		/// The first enabled camera on an active object tagged "MainCamera", or null.
		public static Camera main
		{
			get
			{
				foreach (Component c in Engine.lstLiveComponents())
				{
					Camera cam = c as Camera;
					if (cam != null && cam.isActiveAndEnabled && cam.gameObject.CompareTag("MainCamera"))
						return cam;
				}
				return null;
			}
		}

		/// Unity 3's name for main.
		public static Camera mainCamera { get { return main; } }

		public bool orthographic { get { return m_bOrthographic; } set { m_bOrthographic = value; } }
		public float orthographicSize { get { return m_fOrthographicSize; } set { m_fOrthographicSize = value; } }
		public float fieldOfView { get { return m_fFieldOfView; } set { m_fFieldOfView = value; } }
		public float nearClipPlane { get { return m_fNearClipPlane; } set { m_fNearClipPlane = value; } }
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

		/// Width over height of the camera's part of the screen, unless set.
		public float aspect
		{
			get
			{
				if (m_fAspect > 0f)
					return m_fAspect;
				float h = Screen.height * m_Rect.height;
				return h != 0f ? Screen.width * m_Rect.width / h : 1f;
			}
			set { m_fAspect = value; }
		}

		public void ResetAspect() { m_fAspect = -1f; }

		/// Half the height of the view at a distance ahead.
		private float fHalfHeight(float fDistance)
		{
			if (m_bOrthographic)
				return m_fOrthographicSize;
			return fDistance * (float)Math.Tan(m_fFieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float fHalfH = fHalfHeight(position.z);
			float fHalfW = fHalfH * aspect;
			Vector3 local = new Vector3((position.x * 2f - 1f) * fHalfW, (position.y * 2f - 1f) * fHalfH, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float fHalfH = fHalfHeight(local.z);
			float fHalfW = fHalfH * aspect;
			if (fHalfH == 0f || fHalfW == 0f)
				return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / fHalfW * 0.5f + 0.5f, local.y / fHalfH * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3((m_Rect.x + position.x * m_Rect.width) * Screen.width, (m_Rect.y + position.y * m_Rect.height) * Screen.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			float w = m_Rect.width != 0f ? m_Rect.width : 1f;
			float h = m_Rect.height != 0f ? m_Rect.height : 1f;
			return new Vector3((position.x / Screen.width - m_Rect.x) / w, (position.y / Screen.height - m_Rect.y) / h, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		/// The ray from the near plane through a screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 viewport = ScreenToViewportPoint(position);
			Vector3 origin = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, m_fNearClipPlane));
			Vector3 direction = m_bOrthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}
	}
}
