// Stand-in for Unity's TrackedReference and AnimationState. A state's time follows the game clock
// while it is enabled (worked out when read, from Time.time and speed); a state that does not loop
// stops and rewinds once the clock has moved on and its time has reached the clip's end (or 0 when
// played backwards). A state whose Animation is destroyed equals null, as in Unity.
namespace UnityEngine
{
	public class TrackedReference
	{
		protected TrackedReference() { }

		internal virtual bool bIsAlive { get { return true; } }

		private static bool bAlive(TrackedReference r) { return (object)r != null && r.bIsAlive; }

		public static bool operator ==(TrackedReference x, TrackedReference y)
		{
			bool bXNull = !bAlive(x);
			bool bYNull = !bAlive(y);
			if (bXNull || bYNull)
				return bXNull && bYNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(TrackedReference x, TrackedReference y) { return !(x == y); }

		public static implicit operator bool(TrackedReference exists) { return bAlive(exists); }

		public override bool Equals(object o) { return o is TrackedReference && this == (TrackedReference)o; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public sealed class AnimationState : TrackedReference
	{
		private readonly Animation m_Animation;
		private readonly AnimationClip m_Clip;
		private readonly string m_Name;
		private bool m_bEnabled;
		private float m_fTime;
		private float m_fClockMark;
		private float m_fSpeed = 1f;
		private WrapMode m_WrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name, WrapMode wrapMode)
		{
			m_Animation = owner;
			m_Clip = clip;
			m_Name = name;
			m_WrapMode = wrapMode;
		}

		internal override bool bIsAlive { get { return Object.bIsAlive(m_Animation); } }

		public string name { get { return m_Name; } }
		public AnimationClip clip { get { return m_Clip; } }
		public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }
		public float weight { get; set; }

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { vCatchUp(); m_WrapMode = value; }
		}

		public bool enabled
		{
			get { vCatchUp(); return m_bEnabled; }
			set
			{
				vCatchUp();
				m_bEnabled = value;
				m_fClockMark = Time.time;
			}
		}

		public float time
		{
			get { vCatchUp(); return m_fTime; }
			set
			{
				vCatchUp();
				m_fTime = value;
				m_fClockMark = Time.time;
			}
		}

		public float speed
		{
			get { return m_fSpeed; }
			set { vCatchUp(); m_fSpeed = value; }
		}

		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 0f; }
			set { time = value * length; }
		}

		private bool bLoops { get { return m_WrapMode == WrapMode.Loop || m_WrapMode == WrapMode.PingPong || m_WrapMode == WrapMode.ClampForever; } }

		/// Brings the time up to the game clock.
		private void vCatchUp()
		{
			float fNow = Time.time;
			if (!m_bEnabled || fNow == m_fClockMark)
			{
				m_fClockMark = fNow;
				return;
			}
			m_fTime += (fNow - m_fClockMark) * m_fSpeed;
			m_fClockMark = fNow;
			if (!bLoops && (m_fSpeed >= 0f ? m_fTime >= length : m_fTime <= 0f))
			{
				m_bEnabled = false;
				m_fTime = 0f;
			}
		}

		internal bool bPlaying { get { return enabled; } }

		/// Starts the state at full weight; one that was not playing starts from the beginning.
		internal void vPlay(float fWeight)
		{
			if (!enabled)
				m_fTime = 0f;
			m_bEnabled = true;
			m_fClockMark = Time.time;
			weight = fWeight;
		}

		/// Stops and rewinds the state.
		internal void vStop()
		{
			m_bEnabled = false;
			m_fTime = 0f;
			m_fClockMark = Time.time;
		}
	}
}
