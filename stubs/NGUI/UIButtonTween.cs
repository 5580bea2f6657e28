// Stand-in for NGUI's UIButtonTween: when its trigger event reaches the button (OnClick by default;
// the events come from whoever plays the host's part), or when Play is called, it plays the tweens
// of tweenGroup on tweenTarget (its own object when none is set; with includeChildren, the tweens
// under it too). It can activate an inactive target first (ifDisabledOnPlay), and when all those
// tweens have finished it can deactivate the target (disableWhenFinished) and sends
// callWhenFinished, with the last tween as the argument, to eventReceiver.
using AnimationOrTween;
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public bool includeChildren;
	public GameObject eventReceiver;
	public string callWhenFinished;

	private UITweener[] mTweens;
	private GameObject mTarget;
	private Direction mPlayedDirection = Direction.Forward;
	private bool mWaiting;

	private void OnHover(bool isOver) { vOnTrigger(Trigger.OnHover, Trigger.OnHoverTrue, Trigger.OnHoverFalse, isOver); }
	private void OnPress(bool isPressed) { vOnTrigger(Trigger.OnPress, Trigger.OnPressTrue, Trigger.OnPressFalse, isPressed); }
	private void OnActivate(bool isActive) { vOnTrigger(Trigger.OnActivate, Trigger.OnActivateTrue, Trigger.OnActivateFalse, isActive); }
	private void OnSelect(bool isSelected) { vOnTrigger(Trigger.OnSelect, Trigger.OnSelectTrue, Trigger.OnSelectFalse, isSelected); }

	private void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
			Play(true);
	}

	private void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
			Play(true);
	}

	private void vOnTrigger(Trigger both, Trigger onTrue, Trigger onFalse, bool state)
	{
		bool forward;
		if (enabled && bFires(trigger, both, onTrue, onFalse, state, out forward))
			Play(forward);
	}

	/// Whether an event pair (its both-ways, true-only and false-only triggers) fires for trigger,
	/// and which way: the both-ways trigger plays forward on true and in reverse on false, the
	/// others play forward.
	internal static bool bFires(Trigger trigger, Trigger both, Trigger onTrue, Trigger onFalse, bool state, out bool forward)
	{
		forward = true;
		if (trigger == both)
		{
			forward = state;
			return true;
		}
		return (trigger == onTrue && state) || (trigger == onFalse && !state);
	}

	/// Plays the tweens forward (or reversed, for a Reverse playDirection; toggled for Toggle).
	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		if (!go.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay)
				return;
			NGUITools.SetActive(go, true);
		}

		mTarget = go;
		mTweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
		bool bPlayForward = playDirection == Direction.Reverse ? !forward : forward;
		bool bAny = false;
		foreach (UITweener tw in mTweens)
		{
			if (tw.tweenGroup != tweenGroup)
				continue;
			bAny = true;
			if (playDirection == Direction.Toggle)
			{
				tw.Toggle();
				bPlayForward = tw.direction == Direction.Forward;
			}
			else
			{
				tw.Play(bPlayForward);
				if (resetOnPlay)
					tw.Reset();
			}
		}
		mPlayedDirection = bPlayForward ? Direction.Forward : Direction.Reverse;
		mWaiting = true;
		if (!bAny)
			vFinish(null);
	}

	private void Update()
	{
		if (!mWaiting)
			return;
		UITweener last = null;
		foreach (UITweener tw in mTweens)
		{
			if (tw == null || tw.tweenGroup != tweenGroup)
				continue;
			if (tw.enabled)
				return;
			last = tw;
		}
		vFinish(last);
	}

	private void vFinish(UITweener last)
	{
		mWaiting = false;
		if (disableWhenFinished != DisableCondition.DoNotDisable && (int)disableWhenFinished == (int)mPlayedDirection)
			NGUITools.SetActive(mTarget, false);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, last, SendMessageOptions.DontRequireReceiver);
	}
}
