// Stand-in for Unity's Screen: a fixed tablet screen (2048 x 1536 pixels, 264 dpi).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 2048; } }
		public static int height { get { return 1536; } }
		public static float dpi { get { return 264f; } }
	}
}
