// Stand-in for Prime31.Utils (shared helper of the Prime31 plug-ins): logObject writes an object to
// the log readably: dictionaries as { key: value }, lists as [ item, ... ], nested, and anything
// else by its ToString.
using System.Collections;
using System.Text;
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			StringBuilder sb = new StringBuilder();
			vAppend(sb, obj, 0);
			Debug.Log(sb.ToString());
		}

		private static void vAppend(StringBuilder sb, object obj, int nDepth)
		{
			if (obj == null)
			{
				sb.Append("null");
			}
			else if (obj is string)
			{
				sb.Append('"').Append((string)obj).Append('"');
			}
			else if (obj is IDictionary)
			{
				IDictionary dict = (IDictionary)obj;
				if (dict.Count == 0)
				{
					sb.Append("{}");
					return;
				}
				sb.Append("{\n");
				foreach (DictionaryEntry entry in dict)
				{
					sb.Append(new string('\t', nDepth + 1)).Append(entry.Key).Append(": ");
					vAppend(sb, entry.Value, nDepth + 1);
					sb.Append('\n');
				}
				sb.Append(new string('\t', nDepth)).Append('}');
			}
			else if (obj is IEnumerable)
			{
				bool bEmpty = true;
				sb.Append('[');
				foreach (object item in (IEnumerable)obj)
				{
					sb.Append(bEmpty ? "\n" : ",\n");
					bEmpty = false;
					sb.Append(new string('\t', nDepth + 1));
					vAppend(sb, item, nDepth + 1);
				}
				if (!bEmpty)
				{
					sb.Append('\n').Append(new string('\t', nDepth));
				}
				sb.Append(']');
			}
			else
			{
				sb.Append(obj);
			}
		}
	}
}
