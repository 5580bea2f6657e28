/*
 * Serializable pairing of a reference atlas with an HD atlas, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class ManagedAtlasReference
{
	public UIAtlas ReferenceAtlas;
	public UIAtlas HDAtlas;
}
