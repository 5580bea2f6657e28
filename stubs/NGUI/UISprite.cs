// Stand-in for NGUI's UISprite: a widget showing one sprite of an atlas. Nothing is drawn; it keeps
// its atlas and sprite name, and MakePixelPerfect sizes it to the sprite's rectangle when the atlas
// knows the sprite (there is no art here, so usually it does not).
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] private UIAtlas mAtlas;
	[SerializeField] private string mSpriteName = "";

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				MarkAsChanged();
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			string name = value ?? "";
			if (mSpriteName != name)
			{
				mSpriteName = name;
				MarkAsChanged();
			}
		}
	}

	/// The atlas entry for spriteName, or null.
	public UIAtlas.Sprite sprite { get { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; } }

	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite s = sprite;
		if (s != null && s.outer.width > 0f && s.outer.height > 0f)
			cachedTransform.localScale = new Vector3(Mathf.Round(s.outer.width), Mathf.Round(s.outer.height), 1f);
		base.MakePixelPerfect();
	}
}
