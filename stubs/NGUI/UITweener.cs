// Stand-in for NGUI's UITweener: the base of the tweens (TweenPosition, TweenAlpha, TweenColor,
// TweenScale, TweenRotation). A tween runs on the frame loop while enabled: after its delay it moves
// a factor from 0 to 1 (or back, when played in reverse) over its duration, in real time when
// ignoreTimeScale is set (the default, so tweens run while the game is paused) and in game time
// otherwise, and applies the eased value to its target. When a one-shot tween reaches its end it
// disables itself and sends callWhenFinished, with itself as the argument, to eventReceiver.
using UnityEngine;

public abstract class UITweener : IgnoreTimeScale
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	/// Seconds to wait, after the tween starts, before it moves.
	public float delay;
	/// Seconds from one end to the other.
	public float duration = 1f;
	/// Lets one UIButtonTween drive some tweens of an object and not others.
	public int tweenGroup;
	public GameObject eventReceiver;
	public string callWhenFinished;

	private float mFactor;
	private float mDirection = 1f;
	private bool mStarted;
	private float mStartTime;

	/// Where the tween is, from 0 (from) to 1 (to).
	public float tweenFactor { get { return mFactor; } }

	/// Forward or Reverse, the way it plays now.
	public AnimationOrTween.Direction direction
	{
		get { return mDirection < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
	}

	private float fAmountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * mDirection; } }

	private void Update()
	{
		float fDelta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
		float fTime = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = fTime + delay;
		}
		if (fTime < mStartTime)
			return;

		mFactor += fAmountPerDelta * fDelta;
		bool bFinished = false;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
				mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f)
				mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = -mDirection;
			}
		}
		else if (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			bFinished = true;
		}

		Sample(mFactor, bFinished);

		if (bFinished)
		{
			// Disabled before the callback, which may play the tween again.
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// Applies the tween at factor (0 to 1), eased by method.
	public void Sample(float factor, bool isFinished)
	{
		float f = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn:
				f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f));
				break;
			case Method.EaseOut:
				f = Mathf.Sin(0.5f * Mathf.PI * f);
				break;
			case Method.EaseInOut:
				f = f - Mathf.Sin(2f * Mathf.PI * f) / (2f * Mathf.PI);
				break;
		}
		OnUpdate(f, isFinished);
	}

	/// Applies the eased factor to the target.
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// Plays from where the tween is, forward (towards to) or in reverse (towards from).
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	/// Plays the other way from the way it played last.
	public void Toggle()
	{
		mDirection = -mDirection;
		enabled = true;
	}

	/// Goes back to the start of the way it plays (from, or to in reverse), applies that value,
	/// and waits out the delay again when next playing. It does not enable the tween.
	public void Reset()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}
}
