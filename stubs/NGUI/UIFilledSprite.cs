// Stand-in for NGUI's UIFilledSprite: a UISprite drawn partly filled (progress bars, timers). It
// keeps the fill amount, which UISlider sets.
using UnityEngine;

public class UIFilledSprite : UISprite
{
	[SerializeField] private float mFillAmount = 1f;

	/// How much of the sprite shows, 0 to 1.
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float amount = Mathf.Clamp01(value);
			if (mFillAmount != amount)
			{
				mFillAmount = amount;
				MarkAsChanged();
			}
		}
	}
}
