// Stand-in for Unity's ParticleSystem component: keeps its settings only (nothing is emitted here);
// the defaults are Unity's (5 s, looping, no delay, 5 s lifetime).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[SerializeField] private float m_fDuration = 5f;
		[SerializeField] private bool m_bLoop = true;
		[SerializeField] private float m_fStartDelay;
		[SerializeField] private float m_fStartLifetime = 5f;

		public float duration { get { return m_fDuration; } }
		public bool loop { get { return m_bLoop; } set { m_bLoop = value; } }
		public float startDelay { get { return m_fStartDelay; } set { m_fStartDelay = value; } }
		public float startLifetime { get { return m_fStartLifetime; } set { m_fStartLifetime = value; } }
	}
}
