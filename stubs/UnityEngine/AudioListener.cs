// Stand-in for Unity's AudioListener: the global pause and volume, kept as state.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
		private static float s_fVolume = 1f;

		public static bool pause { get; set; }

		public static float volume
		{
			get { return s_fVolume; }
			set { s_fVolume = value; }
		}
	}
}
