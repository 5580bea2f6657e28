using UnityEngine;

/// <summary>
/// Plays the specified sound on click.
/// </summary>

public class UIButtonCustomSound : MonoBehaviour
{
	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1f;
	public float pitch = 1f;

	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}

	// Play the sound on hover (mouse events come from UICamera)
	void OnHover (bool isOver)
	{
		if (enabled)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))
				AudioManager.vPlayUISound(audioClip, volume, pitch);
		}
	}

	// Play the sound on press
	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			// On and Off fire on the two edges of one press, so a single press plays at most one
			// of them.
			if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))
				AudioManager.vPlayUISound(audioClip, volume, pitch);
		}
	}

	// We could have used this instead of OnHover+OnPress, but this would have resulted
	// in the sound playing after the drag operation finished, which was unwanted
	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
			AudioManager.vPlayUISound(audioClip, volume, pitch);
	}
}
