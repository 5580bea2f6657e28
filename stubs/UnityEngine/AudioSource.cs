// Stand-in for Unity's AudioSource component: it keeps its settings and whether it is playing
// (Play until Stop); nothing is heard here.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_Clip;
		[SerializeField] private float m_fVolume = 1f;
		[SerializeField] private float m_fPitch = 1f;
		[SerializeField] private float m_fPan;
		[SerializeField] private bool m_bLoop;
		[SerializeField] private bool m_bMute;
		[SerializeField] private bool m_bIgnoreListenerPause;
		private bool m_bPlaying;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_fVolume; } set { m_fVolume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_fPitch; } set { m_fPitch = value; } }
		public float pan { get { return m_fPan; } set { m_fPan = Mathf.Clamp(value, -1f, 1f); } }
		public bool loop { get { return m_bLoop; } set { m_bLoop = value; } }
		public bool mute { get { return m_bMute; } set { m_bMute = value; } }
		public bool ignoreListenerPause { get { return m_bIgnoreListenerPause; } set { m_bIgnoreListenerPause = value; } }
		public bool isPlaying { get { return m_bPlaying; } }

		public void Play() { m_bPlaying = true; }
		public void Stop() { m_bPlaying = false; }

		/// A one-shot plays beside the source's own clip and is not recorded.
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		/// Unity plays the clip from a temporary object at the point; nothing is made or heard here.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
	}
}
