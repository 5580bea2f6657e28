// Stand-in for Unity's Rigidbody component: keeps its state only (there is no physics here).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		[SerializeField] private bool m_bDetectCollisions = true;

		public bool detectCollisions
		{
			get { return m_bDetectCollisions; }
			set { m_bDetectCollisions = value; }
		}
	}
}
