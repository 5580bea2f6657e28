// Stand-in for UIItemStorage of NGUI's inventory example: a bag of maxItemCount places, each holding
// one item or nothing, that UIStorageSlot shows and changes by index.
using System.Collections.Generic;
using UnityEngine;

public class UIItemStorage : MonoBehaviour
{
	public int maxItemCount = 8;

	private readonly List<InvGameItem> mItems = new List<InvGameItem>();

	/// The places, null where empty.
	public List<InvGameItem> items
	{
		get
		{
			while (mItems.Count < maxItemCount)
				mItems.Add(null);
			return mItems;
		}
	}

	/// The item at the place, or null.
	public InvGameItem GetItem(int slot)
	{
		List<InvGameItem> list = items;
		return slot >= 0 && slot < list.Count ? list[slot] : null;
	}

	/// Puts the item at the place and returns what was there; a place out of range keeps nothing,
	/// and the item itself is returned.
	public InvGameItem Replace(int slot, InvGameItem item)
	{
		if (slot < 0 || slot >= maxItemCount)
			return item;
		List<InvGameItem> list = items;
		InvGameItem prev = list[slot];
		list[slot] = item;
		return prev;
	}
}
