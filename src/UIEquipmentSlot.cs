using UnityEngine;

/// <summary>
/// Intermediary item used to extend a UI element and paste in a piece of equipment(a backpack slot, for example).
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	/// <summary>
	/// Equipment that should be observed.
	/// </summary>

	public InvEquipment equipment;

	/// <summary>
	/// What item slot to sync up with.
	/// </summary>

	public InvBaseItem.Slot slot;

	/// <summary>
	/// Item reference must be retrieved from the equipment.
	/// </summary>

	override protected InvGameItem observedItem { get { return (equipment != null) ? equipment.GetItem(slot) : null; } }

	/// <summary>
	/// Inform the equipment of the item change.
	/// </summary>

	override protected InvGameItem Replace (InvGameItem item) { return (equipment != null) ? equipment.Replace(slot, item) : item; }
}
