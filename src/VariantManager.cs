/*
 * Defines named looks for a model: a Variant hides and shows child objects, swaps textures through
 * MaterialSwap and overrides colors through ColorSwap, and deactivating undoes each step.
 * VariantList stores the variants; poGetVariant picks one by name, binds it to the list's object
 * or a named child, and returns it. A Variant initializes lazily on its first activate or
 * deactivate, so vSetGameObject has to be called before then.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class MaterialSwap
{
    public String	m_Property;
    public Texture	m_FromTexture;
    public Texture	m_ToTexture;

    private SkinnedMeshRenderer[]	m_SkinnedMeshRenderers;

	public MaterialSwap()
	{
	}

	/// <summary>
	/// Renderers, inactive ones included, are cached only when the parent and both textures are
	/// set; otherwise the array stays null and every swap does nothing.
	/// </summary>
	public void vInit( GameObject poParentObject )
	{
		if( !poParentObject ||
		    !m_FromTexture ||
			!m_ToTexture )
		{
			return;
		}

		m_SkinnedMeshRenderers = poParentObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
	}

	public void vActivate()
	{
		vSwap( m_FromTexture, m_ToTexture );
	}

	public void vRestore()
	{
		vSwap( m_ToTexture, m_FromTexture );
	}

	/// <summary>
	/// On each material, the named property is swapped when it holds the source texture; failing
	/// that, the main texture is swapped when it matches. vRestore passes the textures reversed, so
	/// a material holding neither texture is left as it is.
	/// </summary>
	private void vSwap( Texture poFromTexture, Texture poToTexture )
	{
		if( m_SkinnedMeshRenderers == null ||
			!poFromTexture ||
			!poToTexture )
		{
			return;
		}

		foreach( SkinnedMeshRenderer poSkinnedMeshRenderer in m_SkinnedMeshRenderers )
		{
			Material[] poMaterials = poSkinnedMeshRenderer.materials;
			if( poMaterials == null )
			{
				return;
			}

			foreach( Material poMaterial in poMaterials )
			{
				if( poMaterial.HasProperty( m_Property ) &&
				    (poMaterial.GetTexture( m_Property ) == poFromTexture) )
				{
					poMaterial.SetTexture( m_Property, poToTexture );
				}
				else if( (poMaterial.mainTexture == poFromTexture) )
				{
					poMaterial.mainTexture = poToTexture;
				}
			}
		}
	}
}

[Serializable]
public class ColorSwap
{
	public string m_Property;
	public Color  m_Color;
	
	/// <summary>
	/// One entry per material having the property; each vInit call appends, so calling it again
	/// records the materials a second time.
	/// </summary>
	List<MaterialColorData>	m_MaterialColorData = new List<MaterialColorData>();
	
	public class MaterialColorData
	{
		public Material m_Material;
		public Color    m_OriginalColor = new Color();
	}
	
	public ColorSwap()
	{        
	}
	
	/// <summary>
	/// Colors are captured at this moment, so vRestore returns materials to their colors as of
	/// initialization, not as of activation.
	/// </summary>
	public void vInit( GameObject poParentObject )
	{
		if( !poParentObject )
		{
			return;
		}
		
		SkinnedMeshRenderer[] paoSkinnedMeshRenderers = poParentObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		if( paoSkinnedMeshRenderers == null )
		{
			return;
		}
		
		foreach( SkinnedMeshRenderer poSkinnedMeshRenderer in paoSkinnedMeshRenderers )
		{
			Material[] paoMaterials = poSkinnedMeshRenderer.materials;
			if( paoMaterials == null )
			{
				continue;
			}
			
			foreach( Material poMaterial in paoMaterials )
			{
				if( poMaterial.HasProperty( m_Property ) )
				{				
					MaterialColorData poMaterialColorData = new MaterialColorData();
					poMaterialColorData.m_Material = poMaterial;
					poMaterialColorData.m_OriginalColor = poMaterial.GetColor( m_Property );
					
					m_MaterialColorData.Add( poMaterialColorData );
				}
			}
		}		
	}
	
	public void vActivate()
	{
		foreach( MaterialColorData poMaterialColorData in m_MaterialColorData )
		{
			poMaterialColorData.m_Material.SetColor( m_Property, m_Color );
		}
	}
	
	public void vRestore()
	{
		foreach( MaterialColorData poMaterialColorData in m_MaterialColorData )
		{
			poMaterialColorData.m_Material.SetColor( m_Property, poMaterialColorData.m_OriginalColor );
		}		
	}
}

[Serializable]
public class Variant
{
	public String	 	m_Variant;
	public UnityEngine.Object[]	m_PartsToDisable;
	public UnityEngine.Object[]	m_PartsToEnable;
	public MaterialSwap[]		m_MaterialSwap;
	public ColorSwap[]			m_ColorSwap;
	
	/// <summary>
	/// Entries line up by index with the configured part arrays; a slot stays null when its part is
	/// null or no child of that name exists.
	/// </summary>
	GameObject					m_GameObject;
	GameObject[]				m_MyDisableChildren;
	GameObject[]				m_MyEnableChildren;
	
	bool						m_Initialized;
	
	public void vSetGameObject( GameObject poGameObject )
	{
		m_GameObject = poGameObject;
	}

	/// <summary>
	/// With no bound object this returns before marking itself initialized, so the next activate or
	/// deactivate tries again. Configured parts are used only for their names, looked up under the
	/// bound object's transform.
	/// </summary>
	void vInit()
	{
		if( !m_GameObject )
		{
			return;
		}

		m_Initialized = true;

		Transform poParentTransform = m_GameObject.transform;
		
		int iArraySize = m_PartsToDisable.Length;
		if( iArraySize > 0 )
		{
			m_MyDisableChildren = new GameObject[iArraySize];
			
			for( int iPartIndex = 0; iPartIndex < iArraySize; ++iPartIndex )
			{
				if( !m_PartsToDisable[iPartIndex] )
				{
					continue;
				}
				
				Transform poTransform = poParentTransform.FindChild( m_PartsToDisable[iPartIndex].name );
				if( poTransform )
				{
					m_MyDisableChildren[iPartIndex] = poTransform.gameObject;
				}
			}
		}
		
		iArraySize = m_PartsToEnable.Length;
		if( iArraySize > 0 )
		{
			m_MyEnableChildren = new GameObject[iArraySize];
			
			for( int iPartIndex = 0; iPartIndex < iArraySize; ++iPartIndex )
			{
				if( !m_PartsToEnable[iPartIndex] )
				{
					continue;
				}
				
				Transform poTransform = poParentTransform.FindChild( m_PartsToEnable[iPartIndex].name );
				if( poTransform )
				{
					m_MyEnableChildren[iPartIndex] = poTransform.gameObject;
				}
			}
		}
		
		if( m_MaterialSwap != null )
		{
			foreach( MaterialSwap poMaterialSwap in m_MaterialSwap )
			{
				poMaterialSwap.vInit( m_GameObject );
			}
		}
		
		if( m_ColorSwap != null )
		{
			foreach( ColorSwap poColorSwap in m_ColorSwap )
			{
				poColorSwap.vInit( m_GameObject );
			}
		}
	}

	/// <summary>
	/// Parts are disabled before enabling, so a part listed in both arrays ends up active.
	/// </summary>
	public void vActivate()
	{
		if( !m_Initialized )
		{
			vInit();
		}
		
		vEnableParts( m_MyDisableChildren, false );
		vEnableParts( m_MyEnableChildren, true );
		
		if( m_MaterialSwap != null )
		{
			foreach( MaterialSwap poMaterialSwap in m_MaterialSwap )
			{
				poMaterialSwap.vActivate();
			}
		}
		
		if( m_ColorSwap != null )
		{
			foreach( ColorSwap poColorSwap in m_ColorSwap )
			{
				poColorSwap.vActivate();
			}
		}
	}
	
	/// <summary>
	/// The order mirrors vActivate: enable-list parts are hidden first, then disable-list parts are
	/// shown, so a part in both lists again ends up active.
	/// </summary>
	public void vDeactivate()
	{
		if( !m_Initialized )
		{
			vInit();
		}
		
		vEnableParts( m_MyEnableChildren, false );
		vEnableParts( m_MyDisableChildren, true );

		if( m_MaterialSwap != null )
		{
			foreach( MaterialSwap poMaterialSwap in m_MaterialSwap )
			{
				poMaterialSwap.vRestore();
			}
		}
		
		if( m_ColorSwap != null )
		{
			foreach( ColorSwap poColorSwap in m_ColorSwap )
			{
				poColorSwap.vRestore();
			}
		}
	}

	/// <summary>
	/// A null array or null entries are skipped.
	/// </summary>
	public void vEnableParts( GameObject[] paoObjects, bool bEnable )
	{
		if( paoObjects == null )
		{
			return;
		}
		
		foreach( GameObject poGameObject in paoObjects )
		{
			if( poGameObject )
			{
				poGameObject.SetActive( bEnable );
			}
		}
	}
}

public class VariantList: CBaseComponent
{
	public String 	m_Object;
	public Variant[] m_Variants;
    
    /// <summary>
    /// Disabled at once, as the component only holds data read through poGetVariant.
    /// </summary>
    void Awake()
    {
        enabled = false;
    }
    
    /// <summary>
    /// Returns the first variant whose name matches exactly, or null when the object, the
    /// component, a match, or the named child is missing. The variant is rebound to its target
    /// object on every lookup.
    /// </summary>
    public static Variant poGetVariant( GameObject poGameObject, String szName )
	{
		if( !poGameObject )
		{
			return null;
		}
		
		VariantList poVariantList = poGameObject.GetComponent<VariantList>();
		if( !poVariantList )
		{
			return null;
		}
		
		foreach( Variant poVariant in poVariantList.m_Variants )
		{
			if( poVariant.m_Variant != szName )
			{
				continue;
			}
			
			GameObject poVariantGameObject = poVariantList.gameObject;

			// A non-empty name redirects the variant to that child instead of the list's own
			// object.
			if( poVariantList.m_Object.Length > 0 )
			{
				Transform poVariantTransform = poVariantList.gameObject.transform.FindChild( poVariantList.m_Object );
				if( !poVariantTransform )
				{
					return null;
				}

				poVariantGameObject = poVariantTransform.gameObject;
			}
						
			poVariant.vSetGameObject( poVariantGameObject );
			return poVariant;
		}
		
		return null;
	}
}
