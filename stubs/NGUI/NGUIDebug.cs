// Stand-in for NGUI's NGUIDebug: on-screen debug lines. Nothing is drawn here; Log writes the line
// to the Unity log (standard output).
using UnityEngine;

public class NGUIDebug : MonoBehaviour
{
	public static void Log(string text)
	{
		Debug.Log(text);
	}
}
