// Stand-in for Unity's renderers (Renderer, SkinnedMeshRenderer, TrailRenderer): they keep their
// state and materials only; nothing is drawn here. As in Unity, material/materials give this
// renderer's own copies of the shared materials, named "<name> (Instance)".
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] private bool m_bEnabled = true;
		[SerializeField] private Material[] m_SharedMaterials = new Material[0];
		private Material[] m_Materials;

		public bool enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set { m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; m_Materials = null; }
		}

		public Material[] materials
		{
			get { return (Material[])aInstances().Clone(); }
			set { sharedMaterials = value; m_Materials = (Material[])m_SharedMaterials.Clone(); }
		}

		/// The first material; a renderer without one gets a plain default material first.
		public Material material
		{
			get
			{
				if (m_SharedMaterials.Length == 0 || m_SharedMaterials[0] == null)
					sharedMaterial = new Material("Default-Material");
				return aInstances()[0];
			}
			set { materials = new Material[] { value }; }
		}

		private Material[] aInstances()
		{
			if (m_Materials == null || m_Materials.Length != m_SharedMaterials.Length)
			{
				m_Materials = new Material[m_SharedMaterials.Length];
				for (int i = 0; i < m_SharedMaterials.Length; ++i)
				{
					Material shared = m_SharedMaterials[i];
					if (shared == null)
						continue;
					m_Materials[i] = new Material(shared);
					m_Materials[i].name = shared.name + " (Instance)";
				}
			}
			return m_Materials;
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField] private Transform m_RootBone;

		public Transform rootBone
		{
			get { return m_RootBone; }
			set { m_RootBone = value; }
		}
	}

	public class TrailRenderer : Renderer
	{
		[SerializeField] private bool m_bAutodestruct;
		[SerializeField] private float m_fStartWidth = 1f;
		[SerializeField] private float m_fEndWidth = 1f;
		[SerializeField] private float m_fTime = 5f;

		public bool autodestruct { get { return m_bAutodestruct; } set { m_bAutodestruct = value; } }
		public float startWidth { get { return m_fStartWidth; } set { m_fStartWidth = value; } }
		public float endWidth { get { return m_fEndWidth; } set { m_fEndWidth = value; } }
		public float time { get { return m_fTime; } set { m_fTime = value; } }
	}
}
