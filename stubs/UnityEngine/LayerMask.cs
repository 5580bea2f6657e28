// Stand-in for Unity's LayerMask: a bit mask of layers. NameToLayer knows Unity's built-in layers;
// any other name gets the next free user layer (8 up) the first time it is asked, kept for the run.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};
		private static int s_nNextUserLayer = 8;

		private int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		/// The layer of this name, or -1 once the 32 layers are used up (or for an empty name).
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			int nLayer;
			if (s_Layers.TryGetValue(layerName, out nLayer))
				return nLayer;
			if (s_nNextUserLayer > 31)
				return -1;
			nLayer = s_nNextUserLayer++;
			s_Layers[layerName] = nLayer;
			return nLayer;
		}
	}
}
