// Stand-in for NGUI's UILabel: a text widget. Nothing is drawn; it keeps its text, font, line
// width and effect settings, and its size is estimated from the text by UIFont.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] private UIFont mFont;
	[SerializeField] private string mText = "";
	[SerializeField] private int mMaxLineWidth;
	// Whether [RRGGBB] colour codes in the text are read as codes rather than shown.
	[SerializeField] private bool mEncoding = true;
	[SerializeField] private Vector2 mEffectDistance = new Vector2(1f, 1f);

	public string text
	{
		get { return mText; }
		set
		{
			string s = value ?? "";
			if (mText != s)
			{
				mText = s;
				MarkAsChanged();
			}
		}
	}

	public UIFont font
	{
		get { return mFont; }
		set
		{
			if (mFont != value)
			{
				mFont = value;
				MarkAsChanged();
			}
		}
	}

	/// Width in pixels at which lines wrap; 0 for no wrapping.
	public int lineWidth
	{
		get { return mMaxLineWidth; }
		set
		{
			if (mMaxLineWidth != value)
			{
				mMaxLineWidth = value;
				MarkAsChanged();
			}
		}
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set
		{
			mEffectDistance = value;
			MarkAsChanged();
		}
	}

	/// The printed size of the text, in lines (the transform's scale is the font size in pixels).
	internal override Vector2 relativeSize
	{
		get
		{
			Vector2 size = mFont != null
				? mFont.CalculatePrintedSize(mText, mEncoding, UIFont.SymbolStyle.None)
				: UIFont.vEstimatePrintedSize(mText, mEncoding);
			float fScale = cachedTransform.localScale.x;
			if (mMaxLineWidth > 0 && fScale > 0f)
			{
				// Wrapped text: as many lines as the width needs, each at most the line width.
				float fMaxWidth = mMaxLineWidth / fScale;
				if (size.x > fMaxWidth)
				{
					size = new Vector2(fMaxWidth, size.y * Mathf.Ceil(size.x / fMaxWidth));
				}
			}
			return new Vector2(Mathf.Max(size.x, 1f), Mathf.Max(size.y, 1f));
		}
	}

	/// A label's scale is its font size, which MakePixelPerfect keeps.
	public override void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
		MarkAsChanged();
	}
}
