/*
 * Switches a model between clothing variants by turning child objects on or off.
 * ClothingVariantList.poGetVariant finds a variant by exact name on the list component and hands
 * it an owner object. The owner is the list's own object, or its child named by m_Object. On the
 * first vActivate or vDeactivate that has an owner, the variant maps each referenced part by name
 * to a child of that owner and caches the result. vActivate hides the disable set and shows the
 * enable set, and vDeactivate reverses both.
 */
using UnityEngine;

[System.Serializable]
public class ClothingVariant
{
	public string			m_Variant;			// Clothing variant name
	public Object[]			m_PartsToDisable;	// Objects to disable for this variant
	public Object[]			m_PartsToEnable;	// Objects to enable for this variant
	
	GameObject				m_GameObject;		// Owner
	/// <summary>
	/// These cached arrays keep the inspector arrays' indices, with null left where a source entry
	/// is null or no child has its name.
	/// </summary>
	GameObject[]			m_MyDisableChildren;	// Valid Objects to disable
	GameObject[]			m_MyEnableChildren;		// Valid Objects to enable
	bool					m_Initialized;
	
	public void vSetGameObject(GameObject poGameObject)
	{
		m_GameObject = poGameObject;
	}
	
	void vInit()
	{
		// With no owner set the variant stays uninitialized, so the next call tries again.
		if (!m_GameObject) { return; }
		
		m_Initialized = true;
		
		Transform Tform = m_GameObject.transform;
		Transform ChildTform;
		int index;
		
		int len = m_PartsToDisable.Length;
		if (len > 0)
		{
			m_MyDisableChildren = new GameObject[len];
			
			for (index=0; index<len; index++)
			{
				if (!m_PartsToDisable[index]) { continue; }
				
				// Only the referenced object's name is used, looked up under the owner, and the
				// found child is what later gets toggled.
				ChildTform = Tform.FindChild(m_PartsToDisable[index].name);
				
				if (ChildTform) 
				{
					m_MyDisableChildren[index] = ChildTform.gameObject;
				}
			}
		}
		
		len = m_PartsToEnable.Length;
		if (len > 0)
		{
			m_MyEnableChildren = new GameObject[len];
			
			for (index=0; index<len; index++)
			{
				if (!m_PartsToEnable[index]) { continue; }
				
				ChildTform = Tform.FindChild(m_PartsToEnable[index].name);
				
				if (ChildTform) 
				{
					m_MyEnableChildren[index] = ChildTform.gameObject;
				}
			}
		}
	}
	
	public void vActivate()
	{
		if (!m_Initialized) { vInit(); }
		
		// Disabling comes before enabling, so a part listed in both arrays ends up active.
		vEnableParts(m_MyDisableChildren, false);
		vEnableParts(m_MyEnableChildren, true);
	}
	
	public void vDeactivate()
	{
		if (!m_Initialized) { vInit(); }
		
		// Same order rule in reverse: a part in both arrays ends up active here too.
		vEnableParts(m_MyEnableChildren, false);
		vEnableParts(m_MyDisableChildren, true);
	}
	
	public void vEnableParts(GameObject[] paoObjects, bool bEnable)
	{
		if (paoObjects == null) { return; }
		
		foreach (GameObject oObject in paoObjects)
		{
			if (oObject) { oObject.SetActive(bEnable); }
		}
	}
	
	public override string ToString() { return m_Variant; }
}

/////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////

public class ClothingVariantList : CBaseComponent
{
	public string				m_Object;		// Object to find anchor-point at
	public ClothingVariant[]	m_Variants;
	
	void Awake()
	{
		enabled = false;
	}
	
	public static ClothingVariant poGetVariant(GameObject poGameObject, 
		string szName)
	{
		if (!poGameObject) { return null; }

		ClothingVariantList oList = poGameObject.GetComponent<ClothingVariantList>();
		if (!oList) { return null; }
		
		// The first variant whose name matches exactly wins, and later duplicates are never
		// reached.
		foreach (ClothingVariant oVariant in oList.m_Variants)
		{	
			if (oVariant.m_Variant != szName) { continue; }
			
			GameObject oVariantObject = oList.gameObject;
			// An empty m_Object keeps the list's own object as owner, and a named child that is
			// missing makes the lookup return null.
			if (oList.m_Object.Length > 0)
			{
				Transform oVariantTransform = oList.gameObject.transform.FindChild(oList.m_Object);
				if (!oVariantTransform) { return null; }
				
				oVariantObject = oVariantTransform.gameObject;
			}
			
			// Setting a new owner does not clear an earlier initialization, so children cached for
			// a previous owner stay in use.
			oVariant.vSetGameObject(oVariantObject);
			
			return oVariant;
		}
		
		return null;
	}
}
