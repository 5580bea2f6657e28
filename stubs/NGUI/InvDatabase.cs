// Stand-in for InvDatabase of NGUI's inventory example: a list of item definitions (InvBaseItem)
// under a database id. An item's full id is the database id in the high 16 bits and the item's
// id16 in the low 16; FindByID looks it up across the databases present.
using System.Collections.Generic;
using UnityEngine;

public class InvDatabase : MonoBehaviour
{
	public int databaseID;
	public List<InvBaseItem> items = new List<InvBaseItem>();
	public UIAtlas iconAtlas;

	/// The databases of the active objects.
	public static InvDatabase[] list
	{
		get { return System.Array.ConvertAll(Object.FindObjectsOfType(typeof(InvDatabase)), o => (InvDatabase)o); }
	}

	public static InvBaseItem FindByID(int id32)
	{
		int nDatabaseID = (id32 >> 16) & 0xFFFF;
		int nItemID = id32 & 0xFFFF;
		foreach (InvDatabase db in list)
		{
			if (db.databaseID != nDatabaseID)
				continue;
			foreach (InvBaseItem item in db.items)
			{
				if (item != null && item.id16 == nItemID)
					return item;
			}
		}
		return null;
	}
}
