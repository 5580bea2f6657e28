// Stand-in for Unity's Texture and Texture2D: image assets with a size and no pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
		private int m_nWidth;
		private int m_nHeight;

		protected Texture() { }

		internal Texture(int width, int height) { m_nWidth = width; m_nHeight = height; }

		public int width { get { return m_nWidth; } }
		public int height { get { return m_nHeight; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : base(width, height) { }
	}
}
