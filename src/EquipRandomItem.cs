using UnityEngine;

/// <summary>
/// This simple script demonstrates how InvEquipment can be used to select a random item from the database.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Only the first database is used, and the list index doubles as the item ID.
		var items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		int highestQuality = 12;
		// The integer range excludes Count, so idx is 0..Count-1.
		int idx = Random.Range(0, items.Count);
		InvBaseItem bi = items[idx];
		InvGameItem gi = new InvGameItem(idx, bi);
		gi.quality = (InvGameItem.Quality)(Random.Range(0, highestQuality));
		gi.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
		equipment.Equip(gi);
	}
}
