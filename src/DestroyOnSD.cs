/*
 * When DeviceManager.m_UsingHDObjects is false, this removes content from the object, then removes
 * itself. It either destroys the whole object or destroys listed objects, all children of listed
 * objects, and components on this object found by type name.
 */
using UnityEngine;

public class DestroyOnSD : CBaseComponent 
{
	public bool				m_DestroyThisObject;
	public GameObject[]		m_DestroyObjects;
	public GameObject[]		m_DestroyChildren;
	public string[]			m_DestroyComponent;
	
	void Awake()
	{
		if (!DeviceManager.m_UsingHDObjects)
		{
			if (m_DestroyThisObject)
			{
				Destroy(gameObject);
				return;
			}
			else
			{
				foreach (GameObject oObject in m_DestroyObjects)
				{
					if (oObject) { Destroy(oObject); }
				}
	
				foreach (GameObject oObject in m_DestroyChildren)
				{
					if (!oObject) { continue; }
					
					Transform oTransform = oObject.transform;
					for (int index = oTransform.childCount - 1; index >= 0; --index)
					{
						Destroy(oTransform.GetChild(index).gameObject);
					}
				}
				
				foreach (string szComponent in m_DestroyComponent)
				{
					// Components with the same type name are removed one at a time until none
					// remain. The loop stops if one survives DestroyImmediate so it does not spin.
					while (true)
					{
						Component oComponent = _gameobject.GetComponent(szComponent);
						if (!oComponent) { break; }
					
						DestroyImmediate(oComponent);
						if (oComponent) { break; }
					}
				}
			}
		}
		
		// Reached on the HD path and after selective removal, while the whole-object path returns
		// early because the object goes anyway.
		Destroy(this);
	}
}
