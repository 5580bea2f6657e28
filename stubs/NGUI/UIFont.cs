// Stand-in for NGUI's UIFont: a bitmap font. There are no glyphs here, so CalculatePrintedSize
// estimates the size from the text: each character is half a line wide, and a line is 1 high
// (NGUI's sizes are in lines; a label's scale turns them into pixels). A font can stand for
// another (replacement), as DeviceManager uses to swap fonts per screen size.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	/// The width of one character, in lines.
	internal const float c_fCharWidth = 0.5f;

	[SerializeField] private UIFont mReplacement;

	public UIFont replacement
	{
		get { return mReplacement; }
		set
		{
			// A font that would end up standing for itself keeps no replacement.
			for (UIFont f = value; f != null; f = f.mReplacement)
			{
				if (f == this)
				{
					Debug.LogError("UIFont: '" + name + "' can't be its own replacement.");
					return;
				}
			}
			mReplacement = value;
		}
	}

	/// The size the text would take when printed, in lines: x the widest line, y the line count.
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (mReplacement != null)
			return mReplacement.CalculatePrintedSize(text, encoding, symbolStyle);
		return vEstimatePrintedSize(text, encoding);
	}

	internal static Vector2 vEstimatePrintedSize(string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text))
			return new Vector2(0f, 0f);
		if (encoding)
			text = szStripCodes(text);
		string[] lines = text.Split('\n');
		int nWidest = 0;
		foreach (string line in lines)
			nWidest = Mathf.Max(nWidest, line.Length);
		return new Vector2(nWidest * c_fCharWidth, lines.Length);
	}

	/// Removes NGUI's colour codes: [RRGGBB] and [-].
	internal static string szStripCodes(string text)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			if (text[i] == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']')
				{
					i += 2;
					continue;
				}
				if (i + 7 < text.Length && text[i + 7] == ']' && bIsHex(text, i + 1, 6))
				{
					i += 7;
					continue;
				}
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	private static bool bIsHex(string text, int nStart, int nCount)
	{
		for (int i = nStart; i < nStart + nCount; ++i)
		{
			if (!System.Uri.IsHexDigit(text[i]))
				return false;
		}
		return true;
	}
}
