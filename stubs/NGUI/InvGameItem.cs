// Stand-in for InvGameItem of NGUI's inventory example: one item the player has, made from an
// InvBaseItem (found by id in the databases when not given), with its own quality and level.
using System;
using UnityEngine;

[Serializable]
public class InvGameItem
{
	public enum Quality
	{
		Broken,
		Cursed,
		Damaged,
		Worn,
		Sturdy,
		Polished,
		Improved,
		Crafted,
		Superior,
		Enchanted,
		Epic,
		Legendary,
		_LastDoNotUse,
	}

	[SerializeField] private int mBaseItemID;
	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;

	private InvBaseItem mBaseItem;

	public InvGameItem(int id)
	{
		mBaseItemID = id;
	}

	public InvGameItem(int id, InvBaseItem bi)
	{
		mBaseItemID = id;
		mBaseItem = bi;
	}

	public int baseItemID { get { return mBaseItemID; } }

	/// The item's definition, looked up by id when it was not given.
	public InvBaseItem baseItem
	{
		get
		{
			if (mBaseItem == null)
				mBaseItem = InvDatabase.FindByID(mBaseItemID);
			return mBaseItem;
		}
	}

	/// The quality and the base item's name, e.g. "Sturdy Sword".
	public string name
	{
		get
		{
			InvBaseItem bi = baseItem;
			return bi != null ? quality.ToString() + " " + bi.name : null;
		}
	}
}
