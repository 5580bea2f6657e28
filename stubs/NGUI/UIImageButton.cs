// Stand-in for NGUI's UIImageButton: a button that swaps the sprite of its target UISprite for the
// normal, hover and pressed states. The events (OnHover, OnPress) come from whoever plays the
// host's part.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	private void Awake()
	{
		if (target == null)
			target = GetComponentInChildren<UISprite>();
	}

	private void OnEnable()
	{
		vSetSprite(normalSprite);
	}

	private void OnHover(bool isOver)
	{
		if (enabled)
			vSetSprite(isOver ? hoverSprite : normalSprite);
	}

	private void OnPress(bool pressed)
	{
		if (enabled)
			vSetSprite(pressed ? pressedSprite : normalSprite);
	}

	private void vSetSprite(string spriteName)
	{
		// A state with no sprite named leaves the sprite as it is.
		if (target == null || string.IsNullOrEmpty(spriteName) || target.spriteName == spriteName)
			return;
		target.spriteName = spriteName;
		target.MakePixelPerfect();
	}
}
