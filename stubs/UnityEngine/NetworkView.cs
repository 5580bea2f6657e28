// Stand-in for Unity's NetworkView component: the game only looks it up; there is no networking.
namespace UnityEngine
{
	public sealed class NetworkView : Behaviour
	{
	}
}
