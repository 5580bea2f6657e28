// Stand-in for Unity's AnimationEvent: the call a clip makes at a moment of its time, by function
// name with its parameters. No clip fires events here (the clips are empty art).
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName { get; set; } = string.Empty;
		public string stringParameter { get; set; } = string.Empty;
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public float time { get; set; }

		/// The state of the clip that fired the event (set by whoever fires it: no clip does here).
		public AnimationState animationState { get; set; }
	}
}
