// Stand-in for Unity's AnimationClip and WrapMode: the clip is empty art here, with a name and a
// length (0 unless set).
namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public sealed class AnimationClip : Object
	{
		/// The length in seconds; settable, as there is no art to take it from.
		public float length { get; set; }
	}
}
