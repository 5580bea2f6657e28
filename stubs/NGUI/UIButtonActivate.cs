// Stand-in for NGUI's UIButtonActivate: on click, sets its target object active (or inactive, when
// state is false).
using UnityEngine;

public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	private void OnClick()
	{
		if (enabled && target != null)
			NGUITools.SetActive(target, state);
	}
}
