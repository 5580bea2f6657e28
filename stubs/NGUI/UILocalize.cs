// Stand-in for NGUI's UILocalize: shows the text of its key (from Localization) on the UILabel of
// its object, or uses it as the sprite name of a UISprite. It localizes on Start, on each enable
// after that, and when Localize is called.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	/// The localization key; when empty, the label's text at the first Localize becomes the key.
	public string key;

	private bool mStarted;

	private void OnEnable()
	{
		if (mStarted)
			Localize();
	}

	private void Start()
	{
		mStarted = true;
		Localize();
	}

	/// Sent by NGUI when the language changes.
	private void OnLocalize(Localization loc)
	{
		Localize();
	}

	public void Localize()
	{
		Localization loc = Localization.instance;
		UIWidget w = GetComponent<UIWidget>();
		UILabel lbl = w as UILabel;
		UISprite sp = w as UISprite;
		if (string.IsNullOrEmpty(key) && lbl != null)
			key = lbl.text;
		string value = string.IsNullOrEmpty(key) ? "" : loc.Get(key);
		if (lbl != null)
			lbl.text = value;
		else if (sp != null)
			sp.spriteName = value;
	}
}
