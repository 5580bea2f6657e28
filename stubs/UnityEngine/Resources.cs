// Stand-in for Unity's Resources: there are no assets here, so nothing is found.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return null; }
		public static Object Load(string path, Type systemTypeInstance) { return null; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }
	}
}
