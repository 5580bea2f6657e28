// Stand-in for NGUI's UIButtonPlayAnimation: when its trigger event reaches the button (OnClick by
// default; the events come from whoever plays the host's part), it plays clipName of the target
// Animation through ActiveAnimation, with its enable and disable conditions, and passes on
// eventReceiver and callWhenFinished.
using AnimationOrTween;
using UnityEngine;

public class UIButtonPlayAnimation : MonoBehaviour
{
	public Animation target;
	public string clipName;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public GameObject eventReceiver;
	public string callWhenFinished;

	private void Start()
	{
		if (target == null)
			target = GetComponentInChildren<Animation>();
	}

	private void OnHover(bool isOver) { vOnTrigger(Trigger.OnHover, Trigger.OnHoverTrue, Trigger.OnHoverFalse, isOver); }
	private void OnPress(bool isPressed) { vOnTrigger(Trigger.OnPress, Trigger.OnPressTrue, Trigger.OnPressFalse, isPressed); }
	private void OnActivate(bool isActive) { vOnTrigger(Trigger.OnActivate, Trigger.OnActivateTrue, Trigger.OnActivateFalse, isActive); }
	private void OnSelect(bool isSelected) { vOnTrigger(Trigger.OnSelect, Trigger.OnSelectTrue, Trigger.OnSelectFalse, isSelected); }

	private void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
			vPlay(true);
	}

	private void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
			vPlay(true);
	}

	private void vOnTrigger(Trigger both, Trigger onTrue, Trigger onFalse, bool state)
	{
		bool forward;
		if (enabled && UIButtonTween.bFires(trigger, both, onTrue, onFalse, state, out forward))
			vPlay(forward);
	}

	private void vPlay(bool forward)
	{
		if (target == null)
			return;
		Direction dir = forward ? playDirection : (Direction)(-(int)playDirection);
		ActiveAnimation anim = ActiveAnimation.Play(target, clipName, dir, ifDisabledOnPlay, disableWhenFinished);
		if (anim == null)
			return;
		if (resetOnPlay)
			anim.Reset();
		anim.eventReceiver = eventReceiver;
		anim.callWhenFinished = callWhenFinished;
	}
}
