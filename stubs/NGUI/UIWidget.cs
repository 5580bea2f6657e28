// Stand-in for NGUI's UIWidget: the base of every drawn element (sprite, label). Nothing is drawn
// here; the widget keeps its state (colour, alpha, pivot) for the game to read back, and
// knows its own rectangle (in NGUI 2.x a widget's size is its transform's scale) so tables and
// anchors can lay widgets out.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] private Color mColor = Color.white;
	[SerializeField] private Pivot mPivot = Pivot.Center;

	private Transform mTrans;
	private bool mChanged = true;

	public Color color
	{
		get { return mColor; }
		set
		{
			if (!mColor.Equals(value))
			{
				mColor = value;
				mChanged = true;
			}
		}
	}

	public float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			color = c;
		}
	}

	/// The alpha the widget would be drawn with: its own times that of each UIPanelAlpha above it.
	public float finalAlpha
	{
		get
		{
			float a = mColor.a;
			for (Transform t = cachedTransform; t != null; t = t.parent)
			{
				UIPanelAlpha panel = t.GetComponent<UIPanelAlpha>();
				if (panel != null && panel.enabled)
					a *= panel.alpha;
			}
			return a;
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				mPivot = value;
				mChanged = true;
			}
		}
	}

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
				mTrans = transform;
			return mTrans;
		}
	}

	/// Whether something changed since the widget was made; nothing draws here to clear it.
	internal bool bChanged { get { return mChanged; } }

	public virtual void MarkAsChanged() { mChanged = true; }

	/// Snaps position and size to whole pixels.
	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
		Vector3 scale = t.localScale;
		t.localScale = new Vector3(Mathf.Max(1f, Mathf.Round(scale.x)), Mathf.Max(1f, Mathf.Round(scale.y)), 1f);
		MarkAsChanged();
	}

	/// The widget's size in its own local units (scaled by the transform into pixels).
	internal virtual Vector2 relativeSize { get { return new Vector2(1f, 1f); } }

	/// The fractions of the size that lie left of and above the transform's origin.
	private Vector2 vPivotOffset()
	{
		float x = 0.5f;
		float y = 0.5f;
		if (mPivot == Pivot.TopLeft || mPivot == Pivot.Left || mPivot == Pivot.BottomLeft)
			x = 0f;
		else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight)
			x = 1f;
		if (mPivot == Pivot.TopLeft || mPivot == Pivot.Top || mPivot == Pivot.TopRight)
			y = 0f;
		else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight)
			y = 1f;
		return new Vector2(x, y);
	}

	/// The four corners of the widget's rectangle in world space.
	internal Vector3[] aWorldCorners()
	{
		Vector2 size = relativeSize;
		Vector2 offset = vPivotOffset();
		float xMin = -offset.x * size.x;
		float xMax = xMin + size.x;
		float yMax = offset.y * size.y;
		float yMin = yMax - size.y;
		Transform t = cachedTransform;
		return new Vector3[]
		{
			t.TransformPoint(new Vector3(xMin, yMin, 0f)),
			t.TransformPoint(new Vector3(xMin, yMax, 0f)),
			t.TransformPoint(new Vector3(xMax, yMax, 0f)),
			t.TransformPoint(new Vector3(xMax, yMin, 0f)),
		};
	}

	/// Bounds of the active widgets under content (content included), in relativeTo's local
	/// space. False when there are none.
	internal static bool bCalculateRelativeBounds(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
	{
		min = Vector3.zero;
		max = Vector3.zero;
		bool bFound = false;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled)
				continue;
			foreach (Vector3 corner in w.aWorldCorners())
			{
				Vector3 p = relativeTo.InverseTransformPoint(corner);
				if (!bFound)
				{
					min = p;
					max = p;
					bFound = true;
				}
				else
				{
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
			}
		}
		return bFound;
	}
}
