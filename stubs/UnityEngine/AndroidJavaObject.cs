// Stand-in for Unity's AndroidJavaObject: the game only declares fields of it; there is no Java VM.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
	}
}
