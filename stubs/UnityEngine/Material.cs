// Stand-in for Unity's Material: named colour and texture properties kept in dictionaries (there
// is no shader here). Every material has "_Color" (white until set) and "_MainTex".
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private const string c_szColor = "_Color";
		private const string c_szMainTex = "_MainTex";
		private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		internal Material(string name) { this.name = name; }

		public Material(Material source)
		{
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
		}

		public Color color
		{
			get { return GetColor(c_szColor); }
			set { SetColor(c_szColor, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(c_szMainTex); }
			set { SetTexture(c_szMainTex, value); }
		}

		public bool HasProperty(string propertyName)
		{
			// "_Color" and "_MainTex" always count as present here, as there is no shader to ask,
			// whereas Unity answers from the material's shader and can say false for them.
			return propertyName == c_szColor || propertyName == c_szMainTex
				|| m_Colors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName);
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
	}
}
