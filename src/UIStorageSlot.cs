using UnityEngine;

/// <summary>
/// Intermediary item used to extend a UI element and paste in a piece of equipment(a backpack slot, for example).
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot
{
	/// <summary>
	/// Equipment that should be observed.
	/// </summary>

	public UIItemStorage storage;

	/// <summary>
	/// What item slot to sync up with.
	/// </summary>

	public int slot;

	/// <summary>
	/// Item reference must be retrieved from the equipment.
	/// </summary>

	override protected InvGameItem observedItem { get { return (storage != null) ? storage.GetItem(slot) : null; } }

	/// <summary>
	/// Inform the equipment of the item change.
	/// </summary>

	override protected InvGameItem Replace (InvGameItem item) { return (storage != null) ? storage.Replace(slot, item) : item; }
}
