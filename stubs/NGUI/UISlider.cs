// Stand-in for NGUI's UISlider: a value from 0 to 1, shown by its foreground (a UIFilledSprite's
// fill amount, or else the foreground's scale along the slider, of fullSize at 1) and by the
// position of its thumb. With numberOfSteps above 1 the value snaps to that many evenly spaced
// values. A change of value is shown at once and sends functionName ("OnSliderChange") with the
// value to eventReceiver.
using UnityEngine;

public class UISlider : IgnoreTimeScale
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	/// The slider whose change is being announced.
	public static UISlider current;

	public Transform foreground;
	public Transform thumb;
	public Direction direction = Direction.Horizontal;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public int numberOfSteps;
	/// The foreground's scale at value 1; taken from the foreground when left at zero.
	public Vector2 fullSize = new Vector2(0f, 0f);

	[SerializeField] private float rawValue = 1f;
	private bool mInitDone;

	public float sliderValue
	{
		get { return fStepped(rawValue); }
		set { vSet(value, false); }
	}

	private float fStepped(float value)
	{
		if (numberOfSteps > 1)
			return Mathf.Round(value * (numberOfSteps - 1)) / (numberOfSteps - 1);
		return value;
	}

	private void vInit()
	{
		if (mInitDone || foreground == null)
			return;
		mInitDone = true;
		if (fullSize.x == 0f && fullSize.y == 0f)
		{
			Vector3 scale = foreground.localScale;
			fullSize = new Vector2(scale.x, scale.y);
		}
	}

	private void Start()
	{
		vInit();
		vApply(sliderValue);
	}

	/// Shows the value again, as when it had just been set.
	public void ForceUpdate()
	{
		vSet(rawValue, true);
	}

	private void vSet(float input, bool bForce)
	{
		vInit();
		if (float.IsNaN(input))
			input = 0f;
		float before = sliderValue;
		rawValue = Mathf.Clamp01(input);
		float after = sliderValue;
		if (!bForce && before == after)
			return;
		vApply(after);
		if (before != after && eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			UISlider previous = current;
			current = this;
			eventReceiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
			current = previous;
		}
	}

	private void vApply(float value)
	{
		if (foreground == null)
			return;
		bool bHorizontal = direction == Direction.Horizontal;
		UIFilledSprite filled = foreground.GetComponent<UIFilledSprite>();
		if (filled != null)
		{
			filled.fillAmount = value;
		}
		else
		{
			Vector3 scale = foreground.localScale;
			if (bHorizontal)
				scale.x = fullSize.x * value;
			else
				scale.y = fullSize.y * value;
			foreground.localScale = scale;
		}
		if (thumb != null)
		{
			Vector3 pos = thumb.localPosition;
			Vector3 origin = foreground.localPosition;
			if (bHorizontal)
				pos.x = origin.x + fullSize.x * value;
			else
				pos.y = origin.y + fullSize.y * value;
			thumb.localPosition = pos;
		}
	}
}
