// Stand-in for Unity's PlayerPrefs: a store of ints and strings by key, kept in the file
// PlayerPrefs.txt under Application.persistentDataPath and written there on Save(). It is read
// from that file on first use, and again whenever persistentDataPath has changed since.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string c_szFileName = "PlayerPrefs.txt";
		private const string c_szHeader = "# PlayerPrefs: one entry a line, type (i or s) TAB key TAB value";
		private static Dictionary<string, object> s_Store;
		private static string s_szLoadedFrom;

		private static Dictionary<string, object> dictStore()
		{
			string szDirectory = Application.persistentDataPath;
			if (s_Store == null || szDirectory != s_szLoadedFrom)
			{
				s_Store = dictLoad(Path.Combine(szDirectory, c_szFileName));
				s_szLoadedFrom = szDirectory;
			}
			return s_Store;
		}

		/// Drops the values in memory, unsaved ones too, as when the app starts again.
		internal static void vReset()
		{
			s_Store = null;
			s_szLoadedFrom = null;
		}

		public static bool HasKey(string key) { return dictStore().ContainsKey(key); }
		public static void DeleteKey(string key) { dictStore().Remove(key); }
		public static void DeleteAll() { dictStore().Clear(); }

		public static void SetInt(string key, int value) { dictStore()[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return dictStore().TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static void SetString(string key, string value) { dictStore()[key] = value ?? string.Empty; }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue)
		{
			object value;
			return dictStore().TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		/// Writes the store to its file (through a temporary file, so a failed write leaves the old one).
		public static void Save()
		{
			Dictionary<string, object> store = dictStore();
			StringBuilder sb = new StringBuilder();
			sb.Append(c_szHeader).Append('\n');
			foreach (KeyValuePair<string, object> entry in store)
			{
				string szType = entry.Value is int ? "i" : "s";
				string szValue = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
				sb.Append(szType).Append('\t').Append(szEscape(entry.Key)).Append('\t').Append(szEscape(szValue)).Append('\n');
			}
			string szPath = Path.Combine(s_szLoadedFrom, c_szFileName);
			string szTemp = szPath + ".tmp";
			try
			{
				File.WriteAllText(szTemp, sb.ToString());
				if (File.Exists(szPath))
					File.Delete(szPath);
				File.Move(szTemp, szPath);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Debug.LogError("PlayerPrefs.Save: cannot write " + szPath + ": " + e.Message);
			}
		}

		private static Dictionary<string, object> dictLoad(string szPath)
		{
			Dictionary<string, object> store = new Dictionary<string, object>();
			string[] aszLines;
			try
			{
				if (!File.Exists(szPath))
					return store;
				aszLines = File.ReadAllLines(szPath);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Debug.LogWarning("PlayerPrefs: cannot read " + szPath + ": " + e.Message);
				return store;
			}
			foreach (string szLine in aszLines)
			{
				string[] aszParts = szLine.Split('\t');
				// Only type, key and value lines are read: the header, a line with another number
				// of fields, an "i" value that does not parse as an int and any other type letter
				// are all dropped, with no message.
				if (aszParts.Length != 3 || szLine.StartsWith("#"))
					continue;
				string szKey = szUnescape(aszParts[1]);
				string szValue = szUnescape(aszParts[2]);
				int nValue;
				if (aszParts[0] == "i" && int.TryParse(szValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue))
					store[szKey] = nValue;
				else if (aszParts[0] == "s")
					store[szKey] = szValue;
			}
			return store;
		}

		private static string szEscape(string s)
		{
			// Backslashes are doubled first, so a key holding a backslash followed by t is written
			// with two backslashes and read back unchanged rather than as a tab; escaped tabs and
			// line breaks keep each entry to one line of three fields.
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string szUnescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; ++i)
			{
				char c = s[i];
				if (c != '\\' || i + 1 >= s.Length)
				{
					sb.Append(c);
					continue;
				}
				char next = s[++i];
				sb.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
			}
			return sb.ToString();
		}
	}
}
