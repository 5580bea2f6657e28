// Stand-in for InvEquipment of NGUI's inventory example: what a character wears, one item per
// InvBaseItem.Slot. Equip puts an item in the slot its definition names and returns the item it
// replaced; Replace does the same for a given slot (refusing an item made for another slot). Each
// change is shown on the InvAttachmentPoint of that slot under this object, which copies the item's
// attachment.
using UnityEngine;

public class InvEquipment : MonoBehaviour
{
	private InvGameItem[] mItems;

	/// The items worn, by slot (index 0 is the first slot after None).
	public InvGameItem[] equippedItems { get { return mItems; } }

	/// Puts the item in the slot its definition names; returns the item that was there (the item
	/// itself when it can't be worn).
	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null)
			return null;
		InvBaseItem bi = item.baseItem;
		if (bi == null)
		{
			Debug.LogWarning("Can't resolve the item's base item (id " + item.baseItemID + ")");
			return item;
		}
		return Replace(bi.slot, item);
	}

	/// Puts the item (or nothing, for null) in the slot; returns what was there, or the item itself
	/// when it belongs in another slot.
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		InvBaseItem bi = item != null ? item.baseItem : null;
		if (slot == InvBaseItem.Slot.None || slot >= InvBaseItem.Slot._LastDoNotUse)
		{
			if (item != null)
				Debug.LogWarning("Can't equip \"" + item.name + "\": it has no slot");
			return item;
		}
		if (bi != null && bi.slot != slot)
			return item;

		if (mItems == null)
			mItems = new InvGameItem[(int)InvBaseItem.Slot._LastDoNotUse - 1];
		int index = (int)slot - 1;
		InvGameItem prev = mItems[index];
		mItems[index] = item;
		vAttach(slot, bi != null ? bi.attachment : null);
		return prev;
	}

	/// The item in the slot, or null.
	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		int index = (int)slot - 1;
		if (mItems == null || index < 0 || index >= mItems.Length)
			return null;
		return mItems[index];
	}

	/// Tells each InvAttachmentPoint of the slot under this object to show the attachment.
	private void vAttach(InvBaseItem.Slot slot, GameObject attachment)
	{
		foreach (InvAttachmentPoint point in GetComponentsInChildren<InvAttachmentPoint>(true))
		{
			if (point.slot == slot)
				point.Attach(attachment);
		}
	}
}
