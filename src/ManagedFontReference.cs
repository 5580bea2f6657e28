/*
 * Serializable pairing of a reference font with an HD font, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class ManagedFontReference
{
	public UIFont ReferenceFont;
	public UIFont HDFont;
}
