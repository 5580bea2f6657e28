// Stand-in for NGUI's UIPanelAlpha: fades every widget under its object at once. The widgets keep
// their own colour; the panel's alpha multiplies into each one's UIWidget.finalAlpha.
using UnityEngine;

public class UIPanelAlpha : MonoBehaviour
{
	public float alpha = 1f;
}
