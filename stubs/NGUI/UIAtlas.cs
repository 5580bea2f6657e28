// Stand-in for NGUI's UIAtlas: a texture atlas and the list of sprites cut from it. There is no
// art here, so an atlas holds only the sprites a test adds to spriteList; GetSprite returns null for
// any other name. An atlas can stand for another (replacement), as DeviceManager uses to swap
// atlases per screen size.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	/// One sprite of the atlas: its name and its rectangle in the texture (outer) and the part
	/// that is not stretched when sliced (inner), in pixels.
	[Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	[SerializeField] private List<Sprite> sprites = new List<Sprite>();
	[SerializeField] private UIAtlas mReplacement;

	public List<Sprite> spriteList
	{
		get { return mReplacement != null ? mReplacement.spriteList : sprites; }
		set
		{
			if (mReplacement != null)
				mReplacement.spriteList = value;
			else
				sprites = value ?? new List<Sprite>();
		}
	}

	public UIAtlas replacement
	{
		get { return mReplacement; }
		set
		{
			// An atlas that would end up standing for itself keeps no replacement.
			for (UIAtlas a = value; a != null; a = a.mReplacement)
			{
				if (a == this)
				{
					Debug.LogError("UIAtlas: '" + name + "' can't be its own replacement.");
					return;
				}
			}
			mReplacement = value;
		}
	}

	/// The sprite of that name, or null when the atlas has none.
	public Sprite GetSprite(string name)
	{
		if (mReplacement != null)
			return mReplacement.GetSprite(name);
		if (string.IsNullOrEmpty(name))
			return null;
		foreach (Sprite s in sprites)
		{
			if (s != null && s.name == name)
				return s;
		}
		return null;
	}
}
