// Stand-in for NGUI's Localization: the text of each key in the current language. A language is a
// TextAsset of "key = value" lines, taken from the languages list or from Resources; there are no
// language assets here, so the dictionary stays empty and Get answers the key itself. The first
// call of Localization.instance makes a GameObject with the component when there is none.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	private static Localization mInstance;

	/// The language loaded on Awake when none is loaded yet.
	public string startingLanguage = "English";

	/// Languages that need no Resources look-up.
	public TextAsset[] languages;

	private readonly Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	private string mLanguage = "";

	/// The one Localization, found or made on first use.
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInstance == null)
				{
					GameObject go = new GameObject("_Localization");
					Object.DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	/// The name of the loaded language. Setting it loads that language from the languages list
	/// or from Resources; when neither has it, the dictionary is left empty.
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value)
				return;
			if (string.IsNullOrEmpty(value))
			{
				mLanguage = "";
				mDictionary.Clear();
				return;
			}
			TextAsset asset = null;
			if (languages != null)
			{
				foreach (TextAsset a in languages)
				{
					if (a != null && a.name == value)
					{
						asset = a;
						break;
					}
				}
			}
			if (asset == null)
				asset = Resources.Load(value, typeof(TextAsset)) as TextAsset;
			if (asset != null)
			{
				Load(asset);
			}
			else
			{
				mLanguage = value;
				mDictionary.Clear();
			}
		}
	}

	private void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (mInstance != this)
		{
			Destroy(gameObject);
			return;
		}
		if (string.IsNullOrEmpty(mLanguage) && !string.IsNullOrEmpty(startingLanguage))
			currentLanguage = startingLanguage;
	}

	private void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	/// Loads a language from "key = value" lines (the asset's name is the language's); "\n" in a
	/// value stands for a new line. Every UILocalize then shows the new language.
	public void Load(TextAsset asset)
	{
		mDictionary.Clear();
		mLanguage = asset.name;
		string text = asset.text ?? "";
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.Length == 0 || line.StartsWith("//"))
				continue;
			int nEquals = line.IndexOf('=');
			if (nEquals <= 0)
				continue;
			string key = line.Substring(0, nEquals).Trim();
			string value = line.Substring(nEquals + 1).Trim().Replace("\\n", "\n");
			if (key.Length > 0)
				mDictionary[key] = value;
		}
		foreach (Object o in Object.FindObjectsOfType(typeof(UILocalize)))
			((UILocalize)o).Localize();
	}

	/// The text of the key in the current language, or the key itself when there is none.
	public string Get(string key)
	{
		string value;
		if (key != null && mDictionary.TryGetValue(key, out value))
			return value;
		return key;
	}
}
