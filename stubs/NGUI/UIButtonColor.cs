// Stand-in for NGUI's UIButtonColor: tints the widget of its tweenTarget (its own object by default)
// with the hover colour while the pointer is over it and the pressed colour while it is pressed,
// and back to the widget's own colour after. The colour changes at once (NGUI fades it). The
// events (OnHover, OnPress) come from whoever plays the host's part.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.white;

	private Color mColor;
	private bool mInitDone;
	private bool mStarted;
	private bool mHighlighted;

	/// The widget's own colour, taken when the button first needs it.
	public Color defaultColor
	{
		get
		{
			vInit();
			return mColor;
		}
		set
		{
			vInit();
			mColor = value;
		}
	}

	protected void vInit()
	{
		if (mInitDone)
			return;
		mInitDone = true;
		UIWidget w = poGetWidget();
		mColor = w != null ? w.color : Color.white;
	}

	private UIWidget poGetWidget()
	{
		GameObject target = tweenTarget != null ? tweenTarget : gameObject;
		return target.GetComponent<UIWidget>();
	}

	/// Shows the colour on the target's widget.
	protected void vShowColor(Color c)
	{
		UIWidget w = poGetWidget();
		if (w != null)
			w.color = c;
	}

	protected virtual void Start()
	{
		mStarted = true;
		vInit();
	}

	protected virtual void OnEnable()
	{
		if (mStarted && mHighlighted)
			OnHover(true);
	}

	protected virtual void OnDisable()
	{
		if (mStarted)
			vShowColor(defaultColor);
	}

	protected virtual void OnHover(bool isOver)
	{
		if (!enabled)
			return;
		vInit();
		mHighlighted = isOver;
		vShowColor(isOver ? hover : mColor);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled)
			return;
		vInit();
		vShowColor(isPressed ? pressed : (mHighlighted ? hover : mColor));
	}
}
