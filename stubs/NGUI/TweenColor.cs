// Stand-in for NGUI's TweenColor: tweens the colour of the widget on its object from `from` to
// `to` (FullscreenFade fades the screen with it).
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	private UIWidget mWidget;
	private Color mColor = Color.white;

	/// The colour of the widget; with no widget the value is only kept.
	public Color color
	{
		get
		{
			if (mWidget == null)
				mWidget = GetComponent<UIWidget>();
			return mWidget != null ? mWidget.color : mColor;
		}
		set
		{
			mColor = value;
			if (mWidget == null)
				mWidget = GetComponent<UIWidget>();
			if (mWidget != null)
				mWidget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}
}
