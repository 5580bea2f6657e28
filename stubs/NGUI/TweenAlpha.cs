// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget on its object (or, when there is
// none, of the UIPanelAlpha there) from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private UIWidget mWidget;
	private UIPanelAlpha mPanel;
	private float mAlpha = 1f;

	/// The alpha of the target; with no target the value is only kept.
	public float alpha
	{
		get
		{
			if (bFindTarget())
				return mWidget != null ? mWidget.alpha : mPanel.alpha;
			return mAlpha;
		}
		set
		{
			mAlpha = value;
			if (!bFindTarget())
				return;
			if (mWidget != null)
				mWidget.alpha = value;
			else
				mPanel.alpha = value;
		}
	}

	private bool bFindTarget()
	{
		if (mWidget == null && mPanel == null)
		{
			mWidget = GetComponent<UIWidget>();
			if (mWidget == null)
				mPanel = GetComponent<UIPanelAlpha>();
		}
		return mWidget != null || mPanel != null;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}
}
