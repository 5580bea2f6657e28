// Stand-in for InvBaseItem of NGUI's inventory example: the definition of an item kind, kept in an
// InvDatabase: its id within the database, name, the equipment slot it goes in, the level range of
// the items made from it, the object shown when it is equipped, and its icon.
using System;
using UnityEngine;

[Serializable]
public class InvBaseItem
{
	public enum Slot
	{
		None,
		Weapon,
		Shield,
		Body,
		Shoulders,
		Bracers,
		Boots,
		Trinket,
		_LastDoNotUse,
	}

	public int id16;
	public string name;
	public string description;
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
	/// Copied onto the InvAttachmentPoint of the same slot when the item is equipped.
	public GameObject attachment;
	public Color color = Color.white;
	public UIAtlas iconAtlas;
	public string iconName = "";
}
