// Stand-in for Unity's colliders (Collider, BoxCollider, SphereCollider, CapsuleCollider,
// MeshCollider) and PhysicMaterial: they keep their shape and state, and give world bounds from
// their transform; there is no physics world here, so nothing collides.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Collider : Component
	{
		[SerializeField] private bool m_bEnabled = true;
		[SerializeField] private PhysicMaterial m_SharedMaterial;
		private PhysicMaterial m_Material;

		public bool enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
		}

		public PhysicMaterial sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; m_Material = null; }
		}

		/// This collider's own copy of the shared material, named "<name> (Instance)" as Unity names
		/// it (null when there is no shared material).
		public PhysicMaterial material
		{
			get
			{
				if (m_Material == null && m_SharedMaterial != null)
					m_Material = new PhysicMaterial(m_SharedMaterial.name + " (Instance)");
				return m_Material;
			}
		}

		/// The world box around the collider; a plain collider is a point at its position.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		/// The world axis-aligned box around a local box, through the transform.
		internal Bounds oWorldBox(Vector3 localCenter, Vector3 localSize)
		{
			Transform t = transform;
			Vector3 s = Vector3.Scale(t.lossyScale, localSize) * 0.5f;
			Vector3 ax = t.right * s.x;
			Vector3 ay = t.up * s.y;
			Vector3 az = t.forward * s.z;
			Vector3 extents = new Vector3(
				Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
				Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
				Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			return new Bounds(t.TransformPoint(localCenter), extents * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] private Vector3 m_Center = Vector3.zero;
		[SerializeField] private Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		public override Bounds bounds { get { return oWorldBox(m_Center, m_Size); } }
	}

	public class SphereCollider : Collider
	{
		[SerializeField] private float m_fRadius = 0.5f;

		public float radius { get { return m_fRadius; } set { m_fRadius = value; } }

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float fScale = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.position, Vector3.one * (2f * m_fRadius * fScale));
			}
		}
	}

	/// Upright (along its local Y axis).
	public class CapsuleCollider : Collider
	{
		[SerializeField] private float m_fHeight = 2f;
		[SerializeField] private float m_fRadius = 0.5f;

		public float height { get { return m_fHeight; } set { m_fHeight = value; } }
		public float radius { get { return m_fRadius; } set { m_fRadius = value; } }

		public override Bounds bounds
		{
			get { return oWorldBox(Vector3.zero, new Vector3(2f * m_fRadius, Mathf.Max(m_fHeight, 2f * m_fRadius), 2f * m_fRadius)); }
		}
	}

	/// There are no meshes here: its bounds are a point.
	public class MeshCollider : Collider
	{
	}
}
