// Stand-in for NGUI's TweenRotation: tweens its object's local rotation between two sets of Euler
// angles (`from` and `to`, in degrees; the angles are interpolated, so turns past 180 degrees work).
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion rotation
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		rotation = Quaternion.Euler(from * (1f - factor) + to * factor);
	}
}
