// Stand-in for Unity's AudioClip: a sound asset with a name and a length, and no samples.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private float m_fLength;

		private AudioClip() { }

		/// The length in seconds of a sound of this many samples.
		public float length { get { return m_fLength; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_fLength = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return clip;
		}
	}
}
