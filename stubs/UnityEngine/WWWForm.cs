// Stand-in for Unity's WWWForm: the fields of a form that WWW posts, sent as
// application/x-www-form-urlencoded.
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_lstFields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_lstFields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
		}
	}
}
