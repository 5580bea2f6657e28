// Stand-in for NGUI's UICheckbox: a toggle. A click (sent by whoever plays the host's part) flips
// it; setting isChecked sets it. Before Start, setting isChecked only changes the state it starts
// in; Start applies that state and announces it. Each change shows or hides checkSprite (its
// alpha), plays checkAnimation, and sends functionName ("OnActivate" by default) with the new
// state to eventReceiver (its own object when none is set). With a radioButtonRoot it is one of a
// group: checking it unchecks the other checkboxes of the same root, and a click does not uncheck
// it unless optionCanBeNone.
using AnimationOrTween;
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	/// The checkbox whose change is being announced.
	public static UICheckbox current;

	public UISprite checkSprite;
	public Animation checkAnimation;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public bool optionCanBeNone;

	private bool mChecked = true;
	private bool mStarted;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (!mStarted)
			{
				startsChecked = value;
				mChecked = value;
				vShow(value);
				return;
			}
			vSet(value);
		}
	}

	private void Awake()
	{
		mChecked = startsChecked;
		vShow(mChecked);
	}

	private void Start()
	{
		mStarted = true;
		mChecked = !startsChecked;
		vSet(startsChecked);
	}

	private void OnClick()
	{
		if (!enabled)
			return;
		if (mChecked && radioButtonRoot != null && !optionCanBeNone)
			return;
		isChecked = !mChecked;
	}

	private void vShow(bool state)
	{
		if (checkSprite != null)
			checkSprite.alpha = state ? 1f : 0f;
	}

	private void vSet(bool state)
	{
		if (mChecked == state)
			return;

		if (state && radioButtonRoot != null)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
			{
				if (cb != this && cb.radioButtonRoot == radioButtonRoot)
					cb.vSet(false);
			}
		}

		mChecked = state;
		vShow(state);
		if (checkAnimation != null)
			ActiveAnimation.Play(checkAnimation, state ? Direction.Forward : Direction.Reverse);

		if (!string.IsNullOrEmpty(functionName))
		{
			GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
			UICheckbox previous = current;
			current = this;
			receiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
			current = previous;
		}
	}
}
