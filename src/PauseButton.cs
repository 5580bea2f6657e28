/*
 * Button component that requires a checkbox and collider; its click handler is empty.
 */
using UnityEngine;

[RequireComponent(typeof(UICheckbox))]
[RequireComponent(typeof(Collider))]
public class PauseButton : CBaseComponent {

	const float m_TimeScalePaused = 0.0f;
	const float m_TimeScalePlaying = 1.0f;

	void OnClick()
	{
	}
}
