// Stand-in for Unity's Light component: the game only looks it up; nothing is lit here.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
	}
}
