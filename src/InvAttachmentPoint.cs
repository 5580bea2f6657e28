using UnityEngine;

/// <summary>
/// Add this script to objects where you want to add items equipped by the player.
/// When you equip items, it will create a copy of their attached game object and parent it to this transform.
/// </summary>

[AddComponentMenu("NGUI/Examples/Item Attachment Point")]
public class InvAttachmentPoint : MonoBehaviour
{
	public InvBaseItem.Slot slot;

	GameObject mPrefab;
	GameObject mChild;

	/// <summary>
	/// Attach the specified game object, creating a copy if it includes children.
	/// </summary>

	public GameObject Attach (GameObject prefab)
	{
		// The same prefab keeps the existing copy. A new prefab or null destroys the old copy
		// first.
		if (mPrefab != prefab)
		{
			mPrefab = prefab;
			if (mChild != null) Destroy(mChild);

			if (mPrefab != null)
			{
				Transform t = transform;
				mChild = Instantiate(mPrefab, t.position, t.rotation) as GameObject;
				Transform ct = mChild.transform;
				// The local transform is reset after parenting, so the copy sits exactly on this
				// point at unit scale.
				ct.parent = t;
				ct.localPosition = Vector3.zero;
				ct.localRotation = Quaternion.identity;
				ct.localScale = Vector3.one;
			}
		}
		return mChild;
	}
}
