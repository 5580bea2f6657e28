// Stand-in for NGUI's UIAnchor: keeps its object on a side or corner of a widget (widgetContainer)
// or, without one, of the UI camera's view. Each frame it moves its object there, plus
// relativeOffset (a fraction of the widget or view size).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Camera uiCamera;
	public UIWidget widgetContainer;
	public Side side = Side.Center;
	public Vector2 relativeOffset = new Vector2(0f, 0f);

	/// Where the side lies, from 0 (left, bottom) to 1 (right, top).
	private Vector2 vSideFraction()
	{
		float x = 0.5f;
		float y = 0.5f;
		if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft)
			x = 0f;
		else if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight)
			x = 1f;
		if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight)
			y = 0f;
		else if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight)
			y = 1f;
		return new Vector2(x + relativeOffset.x, y + relativeOffset.y);
	}

	private void Update()
	{
		Vector2 f = vSideFraction();
		Transform t = transform;
		Vector3 target;
		if (widgetContainer != null)
		{
			// Corners: bottom-left, top-left, top-right, bottom-right.
			Vector3[] c = widgetContainer.aWorldCorners();
			Vector3 bottom = c[0] + (c[3] - c[0]) * f.x;
			Vector3 top = c[1] + (c[2] - c[1]) * f.x;
			target = bottom + (top - bottom) * f.y;
		}
		else
		{
			Camera cam = uiCamera != null ? uiCamera : UICamera.mainCamera;
			if (cam == null)
				return;
			target = cam.ViewportToWorldPoint(new Vector3(f.x, f.y, 0f));
		}
		// Only the plane position moves; the object keeps its depth.
		Vector3 local = t.parent != null ? t.parent.InverseTransformPoint(target) : target;
		t.localPosition = new Vector3(local.x, local.y, t.localPosition.z);
	}
}
