// Stand-in for Unity's TextAsset: a text asset, made here from a string.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly string m_Text;

		public TextAsset() : this(string.Empty) { }

		public TextAsset(string text) { m_Text = text ?? string.Empty; }

		public string text { get { return m_Text; } }

		public override string ToString() { return m_Text; }
	}
}
