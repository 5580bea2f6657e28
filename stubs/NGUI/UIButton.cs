// Stand-in for NGUI's UIButton: a UIButtonColor that can be switched off. isEnabled is its
// collider's enabled state (kept by the button itself when it has no collider); a disabled button
// shows disabledColor and ignores hover and press.
using UnityEngine;

public class UIButton : UIButtonColor
{
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	private bool mEnabled = true;

	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			mEnabled = value;
			Collider col = collider;
			if (col != null)
				col.enabled = value;
			UpdateColor(value, false);
		}
	}

	/// The game's own one-argument form (TutorialScreen): as UpdateColor(shouldBeEnabled, false).
	public void UpdateColor(bool shouldBeEnabled)
	{
		UpdateColor(shouldBeEnabled, false);
	}

	/// Shows the normal or the disabled colour. The change is always immediate here.
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		vInit();
		vShowColor(shouldBeEnabled ? defaultColor : disabledColor);
	}

	protected override void OnEnable()
	{
		if (isEnabled)
			base.OnEnable();
		else
			UpdateColor(false, true);
	}

	protected override void OnHover(bool isOver)
	{
		if (isEnabled)
			base.OnHover(isOver);
	}

	protected override void OnPress(bool isPressed)
	{
		if (isEnabled)
			base.OnPress(isPressed);
	}
}
