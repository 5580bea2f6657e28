// Stand-in for NGUI's ActiveAnimation: plays a clip of an Animation, forward or in reverse, in real
// time (so menus animate while the game is paused), and tells someone when it is done. Play adds
// (or reuses) this component on the animation's object and starts the clip through the Animation
// stand-in; each frame it moves the clip's AnimationState time on by the real time passed. When the
// clip has run to its end (on the next frame for a zero-length clip, which every clip is here unless
// a test adds one) it stops, sends callWhenFinished, with itself as the argument, to eventReceiver,
// and disables the object when the DisableCondition asks for it.
using AnimationOrTween;
using UnityEngine;

public class ActiveAnimation : IgnoreTimeScale
{
	/// Receives callWhenFinished when the clip is done. Play clears it, so set it after Play.
	public GameObject eventReceiver;
	public string callWhenFinished;

	private Animation mAnim;
	private string mClipName;
	private Direction mLastDirection = Direction.Toggle;
	private Direction mDisableDirection = Direction.Toggle;
	private float mTime;
	private float mLength;
	private bool mPlaying;

	/// Whether the clip is still running.
	public bool isPlaying { get { return mPlaying && enabled; } }

	/// Puts the clip back to the start of the way it plays.
	public void Reset()
	{
		if (mAnim == null)
			return;
		mTime = mLastDirection == Direction.Reverse ? mLength : 0f;
		vApplyTime();
	}

	private void vApplyTime()
	{
		AnimationState state = poGetState();
		if (state != null)
			state.time = mTime;
	}

	private AnimationState poGetState()
	{
		if (mAnim == null || string.IsNullOrEmpty(mClipName))
			return null;
		return mAnim[mClipName];
	}

	private void vPlay(string clipName, Direction playDirection)
	{
		if (playDirection == Direction.Toggle)
			playDirection = mLastDirection == Direction.Forward ? Direction.Reverse : Direction.Forward;

		AnimationState state = poGetState();
		bool bSameClip = mClipName == clipName && state != null;
		mClipName = clipName;
		state = poGetState();
		mLength = state != null ? Mathf.Max(0f, state.length) : 0f;

		// A clip that is not already running from the other way starts at its beginning.
		if (!(bSameClip && mPlaying))
			mTime = playDirection == Direction.Reverse ? mLength : 0f;
		mLastDirection = playDirection;
		mPlaying = true;
		// The state's own clock then runs the same way between frames.
		if (state != null)
			state.speed = playDirection == Direction.Reverse ? -1f : 1f;
		vApplyTime();
		enabled = true;
	}

	private void Update()
	{
		float fDelta = UpdateRealTimeDelta();
		if (!mPlaying)
			return;
		if (mAnim == null)
		{
			mPlaying = false;
			enabled = false;
			return;
		}
		mTime += mLastDirection == Direction.Reverse ? -fDelta : fDelta;
		bool bDone;
		if (mLastDirection == Direction.Reverse)
		{
			bDone = mTime <= 0f;
			if (bDone)
				mTime = 0f;
		}
		else
		{
			bDone = mTime >= mLength;
			if (bDone)
				mTime = mLength;
		}
		vApplyTime();
		if (!bDone)
			return;

		mPlaying = false;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		if (mDisableDirection != Direction.Toggle && mLastDirection == mDisableDirection)
			NGUITools.SetActive(gameObject, false);
	}

	/// Plays the animation's default clip.
	public static ActiveAnimation Play(Animation anim, Direction playDirection)
	{
		return Play(anim, null, playDirection, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
	}

	/// Plays the named clip (the default clip when the name is empty).
	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection)
	{
		return Play(anim, clipName, playDirection, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
	}

	/// Plays the clip, first activating an inactive object when enableBeforePlay says so (else an
	/// inactive object does not play), and deactivating it at the end when disableCondition
	/// matches the direction played. Returns null when nothing could be played.
	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection, EnableCondition enableBeforePlay, DisableCondition disableCondition)
	{
		if (anim == null)
			return null;
		GameObject go = anim.gameObject;
		if (!go.activeInHierarchy)
		{
			if (enableBeforePlay != EnableCondition.EnableThenPlay)
				return null;
			NGUITools.SetActive(go, true);
		}

		if (string.IsNullOrEmpty(clipName))
		{
			if (anim.clip == null || !anim.Play())
				return null;
			clipName = anim.clip.name;
		}
		else if (!anim.Play(clipName))
		{
			return null;
		}

		ActiveAnimation aa = go.GetComponent<ActiveAnimation>();
		if (aa == null)
			aa = go.AddComponent<ActiveAnimation>();
		aa.mAnim = anim;
		aa.mDisableDirection = (Direction)(int)disableCondition;
		aa.eventReceiver = null;
		aa.callWhenFinished = null;
		aa.vPlay(clipName, playDirection);
		return aa;
	}
}
