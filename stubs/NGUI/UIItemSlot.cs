// Stand-in for UIItemSlot of NGUI's inventory example: the base of the game's UIEquipmentSlot and
// UIStorageSlot, one place on screen that shows an item and lets the player move it. The
// subclass says which item it shows (observedItem) and puts an item in its place (Replace). A
// click picks the item up, or puts down the one being carried (swapping with what was there); each
// frame the slot shows its item's icon, name and colour.
using UnityEngine;

public abstract class UIItemSlot : MonoBehaviour
{
	public UISprite icon;
	public UIWidget background;
	public UILabel label;
	public AudioClip grabSound;
	public AudioClip placeSound;
	public AudioClip errorSound;

	/// The item being carried between slots, or null.
	private static InvGameItem mDraggedItem;

	private InvGameItem mItem;
	private string mText = "";

	/// The item this slot shows.
	protected abstract InvGameItem observedItem { get; }

	/// Puts the item in this slot's place; returns what was there (or the item itself when it
	/// can't go there).
	protected abstract InvGameItem Replace(InvGameItem item);

	private void OnClick()
	{
		if (!enabled)
			return;
		if (mDraggedItem != null)
		{
			OnDrop(null);
		}
		else if (observedItem != null)
		{
			mDraggedItem = Replace(null);
			if (mDraggedItem != null)
				NGUITools.PlaySound(grabSound);
		}
	}

	private void OnDrop(GameObject go)
	{
		InvGameItem item = Replace(mDraggedItem);
		if (item == mDraggedItem)
			NGUITools.PlaySound(errorSound);
		else if (item != null)
			NGUITools.PlaySound(grabSound);
		else
			NGUITools.PlaySound(placeSound);
		mDraggedItem = item;
	}

	private void Start()
	{
		if (label != null)
			mText = label.text;
	}

	private void Update()
	{
		InvGameItem item = observedItem;
		if (mItem == item)
			return;
		mItem = item;
		InvBaseItem bi = item != null ? item.baseItem : null;

		if (label != null)
			label.text = item != null ? item.name : mText;

		if (icon != null)
		{
			if (bi == null || bi.iconAtlas == null)
			{
				icon.enabled = false;
			}
			else
			{
				icon.atlas = bi.iconAtlas;
				icon.spriteName = bi.iconName;
				icon.enabled = true;
				icon.MakePixelPerfect();
			}
		}

		if (background != null)
			background.color = bi != null ? bi.color : Color.white;
	}
}
