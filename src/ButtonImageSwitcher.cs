/*
 * On enable, resets a sliced sprite to DefaultImageName, using this GameObject's sprite when none
 * is assigned.
 */
using UnityEngine;

public class ButtonImageSwitcher : MonoBehaviour
{
	public UISlicedSprite SpriteToChange;

	public string DefaultImageName = string.Empty;
	public string KindleImageName = string.Empty;

	void OnEnable()
	{
		if ( SpriteToChange == null )
		{
			SpriteToChange = GetComponent<UISlicedSprite>();
		}

		if ( SpriteToChange )
		{
			SpriteToChange.spriteName = DefaultImageName;
			SpriteToChange.MarkAsChanged();
		}
	}
}
