/*
 * Applies named color variants to a model through its ColorSwap entries. ColorVariantList keeps
 * skin and clothes variants in separate arrays, each with its own static lookup. A lookup matches
 * a name exactly and resolves the owner from m_Object the same way the clothing lookup does, then
 * hands that owner to the variant. On the first vActivate or vDeactivate that has an owner, each
 * swap is initialized against that owner. After that, activation calls each swap's vActivate and
 * deactivation calls each swap's vRestore.
 */
using UnityEngine;

[System.Serializable]
public class ColorVariant 
{
	public string				m_Variant;			// Color Variant Name
	public ColorSwap[]			m_ColorSwap;		// List of material properties to modify

	GameObject					m_GameObject;		// Owner
	bool						m_Initialized;
	
	public void vSetGameObject(GameObject poGameObject)
	{
		m_GameObject = poGameObject;
	}
	
	void vInit()
	{
		if (!m_GameObject) { return; }
		
		m_Initialized = true;
		
		if (m_ColorSwap != null)
		{
			foreach (ColorSwap oSwap in m_ColorSwap)
			{
				oSwap.vInit(m_GameObject);
				// After each swap's vInit its color alpha is set to 1, so the stored color is
				// fully opaque from then on.
				oSwap.m_Color.a = 1.0f;
			}
		}
	}
	
	public void vActivate()
	{
		if (!m_Initialized) { vInit(); }
		
		if (m_ColorSwap != null)
		{
			foreach (ColorSwap oSwap in m_ColorSwap)
			{
				oSwap.vActivate();
			}
		}
	}
	
	public void vDeactivate()
	{
		if (!m_Initialized) { vInit(); }
		
		foreach (ColorSwap oSwap in m_ColorSwap)
		{
			oSwap.vRestore();
		}
	}
	
	/// <summary>
	/// Sets the active state of each non-null object in the array, and a null array does nothing.
	/// </summary>
	public void vEnableParts(GameObject[] paoObjects, bool bEnable)
	{
		if (paoObjects == null) { return; }
		
		foreach (GameObject oObject in paoObjects)
		{
			if (oObject) { oObject.SetActive(bEnable); }
		}
	}
	
	public override string ToString() { return m_Variant; }	
};

/////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////

public class ColorVariantList : CBaseComponent
{
	public string			m_Object;		// Object/Mesh to find color-variant(s) at
	public ColorVariant[]	m_SkinVariants;
	/// <summary>
	/// Skin and clothes variants are searched only by their own lookup, so the same name may appear
	/// in both arrays.
	/// </summary>
	public ColorVariant[]	m_ClothesVariants;
	
	void Awake()
	{
		enabled = false;
	}
	
	public static ColorVariant poGetSkinVariant(GameObject poGameObject, 
		string szName)
	{
		if (!poGameObject) { return null; }

		ColorVariantList oList = poGameObject.GetComponent<ColorVariantList>();
		if (!oList) { return null; }
		
		foreach (ColorVariant oVariant in oList.m_SkinVariants)
		{	
			if (oVariant.m_Variant != szName) { continue; }
			
			GameObject oVariantObject = oList.gameObject;
			// One m_Object setting resolves the owner for both skin and clothes lookups.
			if (oList.m_Object.Length > 0)
			{
				Transform oVariantTransform = oList.gameObject.transform.FindChild(oList.m_Object);
				if (!oVariantTransform) { return null; }
				
				oVariantObject = oVariantTransform.gameObject;
			}
			
			oVariant.vSetGameObject(oVariantObject);
			
			return oVariant;
		}
		
		return null;
	}
	
	public static ColorVariant poGetClothesVariant(GameObject poGameObject, 
		string szName)
	{
		if (!poGameObject) { return null; }

		ColorVariantList oList = poGameObject.GetComponent<ColorVariantList>();
		if (!oList) { return null; }
		
		foreach (ColorVariant oVariant in oList.m_ClothesVariants)
		{	
			if (oVariant.m_Variant != szName) { continue; }
			
			GameObject oVariantObject = oList.gameObject;
			if (oList.m_Object.Length > 0)
			{
				Transform oVariantTransform = oList.gameObject.transform.FindChild(oList.m_Object);
				if (!oVariantTransform) { return null; }
				
				oVariantObject = oVariantTransform.gameObject;
			}
			
			oVariant.vSetGameObject(oVariantObject);
			
			return oVariant;
		}
		
		return null;
	}
}
