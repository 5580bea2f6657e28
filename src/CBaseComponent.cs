using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This base class caches common component lookups. Each cache is filled on first access and
/// refetched whenever Unity reports the cached object as missing or destroyed.
/// </summary>
public abstract class CBaseComponent : MonoBehaviour
{
    #region Use to save on GetComponent calls
    private Transform m_BCTransform = null;
    /// <summary>
    /// Direct access to improve performance over GetComponent<Transform>() as this occurs often within the engine also
    /// </summary>
    public new Transform _transform
    {
        get
        {
            try
            {
                // Unity's bool conversion is false for destroyed objects as well as null, so a
                // destroyed component is looked up again. A component that is absent is looked up
                // on every access.
                if (!m_BCTransform)
                    m_BCTransform = GetComponent<Transform>();

                return m_BCTransform;
            }
            catch { return null; }
        }
    }

    private Rigidbody m_BCRigidBody = null;
    /// <summary>
    /// Direct access to improve performance over GetComponent<Rigidbody>() as this occurs often within the engine
    /// </summary>
    public Rigidbody _rigidbody
    {
        get
        {
            try
            {
                if (!m_BCRigidBody)
                    m_BCRigidBody = GetComponent<Rigidbody>();

                return m_BCRigidBody;
            }
            catch { return null; }
        }
    }

    private Camera m_BCCamera = null;
    /// <summary>
    /// Direct access to improve performance over GetComponent<Camera>() as this occurs often within the engine
    /// </summary>
    public Camera _camera
    {
        get
        {
            try
            {
                if (!m_BCCamera)
                    m_BCCamera = GetComponent<Camera>();

                return m_BCCamera;
            }
            catch { return null; }
        }
    }

    private Light m_BCLight = null;
    /// <summary>
    /// Direct access to improve performance over GetComponent<Light>() as this occurs often within the engine
    /// </summary>
    public Light _light
    {
        get
        {
            try
            {
                if (!m_BCLight)
                    m_BCLight = GetComponent<Light>();

                return m_BCLight;
            }
            catch { return null; }
        }
    }

    private Animation m_BCAnimation = null;
    /// <summary>
    /// Direct access to improve performance over GetComponent<Animation>() as this occurs often within the engine
    /// </summary>
    public Animation _animation
    {
        get
        {
            try
            {
                if (!m_BCAnimation)
                    m_BCAnimation = GetComponent<Animation>();

                return m_BCAnimation;
            }
            catch { return null; }
        }
    }

    /// <summary>
    /// Direct access to improve performance over GetComponent<Renderer>() as this occurs often within the engine
    /// </summary>
    private Renderer m_BCRenderer = null;
    public Renderer _renderer
    {
        get
        {
            try 
            {
                if (!m_BCRenderer)
                    m_BCRenderer = GetComponent<Renderer>();

                return m_BCRenderer;
            }
            catch { return null; }
        }
    }

    /// <summary>
    /// Direct access to improve performance over GetComponent<AudioSource>() as this occurs often within the engine
    /// </summary>
    private AudioSource m_BCAudio = null;
    public AudioSource _audio
    {
        get
        {
            try
            {
                if (!m_BCAudio)
                    m_BCAudio = GetComponent<AudioSource>();

                return m_BCAudio;
            }
            catch { return null; }
        }
    }

    /// <summary>
    /// Direct access to improve performance over GetComponent<NetworkView>() as this occurs often within the engine
    /// </summary>
    private NetworkView m_BCNetworkView = null;
    public NetworkView _networkview
    {
        get
        {
            try
            {
                if (!m_BCNetworkView)
                    m_BCNetworkView = GetComponent<NetworkView>();

                return m_BCNetworkView;
            }
            catch { return null; }
        }
    }

    /// <summary>
    /// Direct access to improve performance over GetComponent<Collider>() as this occurs often within the engine
    /// </summary>
    private Collider m_BCCollider = null;
    public Collider _collider
    {
        get
        {
            try
            {
                if (!m_BCCollider)
                    m_BCCollider = GetComponent<Collider>();

                return m_BCCollider;
            }
            catch { return null; }
        }
    }

    /// <summary>
    /// Direct access to improve performance over GetComponent<BoxCollider>() as this occurs often within the engine
    /// </summary>
    public BoxCollider _boxcollider
    {
        get
        {
            try
            {
                // This shares the cache with _collider. GetComponent<Collider> returns a single
                // collider, so this is null whenever that collider is not a BoxCollider, even if a
                // BoxCollider also exists.
                if (!m_BCCollider)
                    m_BCCollider = GetComponent<Collider>();

                if(m_BCCollider != null)
                    return m_BCCollider as BoxCollider;

                return null;
            }
            catch { return null; }
        }
    }

    /// <summary>
    /// Direct access to improve performance over GetComponent<SphereCollider>() as this occurs often within the engine
    /// </summary>
    public SphereCollider _spherecollider
    {
        get
        {
            try
            {
                // As with _boxcollider, the result depends on which collider the shared cache
                // holds.
                if (!m_BCCollider)
                    m_BCCollider = GetComponent<Collider>();

                if (m_BCCollider != null)
                    return m_BCCollider as SphereCollider;

                return null;
            }
            catch { return null; }
        }
    }

    /// <summary>
    /// Direct access to improve performance over GetComponent<MeshCollider>() as this occurs often within the engine
    /// </summary>
    public MeshCollider _meshcollider
    {
        get
        {
            try
            {
                // As with _boxcollider, this is null unless the cached collider is a MeshCollider.
                if (!m_BCCollider)
                    m_BCCollider = GetComponent<Collider>();

                if (m_BCCollider != null)
                    return m_BCCollider as MeshCollider;

                return null;
            }
            catch { return null; }
        }
    }

    /// <summary>
    /// Direct access to improve performance over gameObject as this occurs often within the engine
    /// </summary>
    private GameObject m_BCGameObject = null;
    public GameObject _gameobject
    {
        get
        {
            try
            {
                if (!m_BCGameObject)
                    m_BCGameObject = gameObject;

                return m_BCGameObject;
            }
            catch { return null; }
        }
    }
    #endregion

    public bool InLayerMask(LayerMask p_Mask)
    {
        // The object's layer is tested as a bit in the mask, e.g. layer 8 checks bit value 256.
        return (p_Mask.value & (1 << _gameobject.layer)) > 0;
    }
	
	public T GetComponentInParents<T>() where T : Component
	{
		// The search starts at the parent, so a component on this object itself is never returned.
		Transform current = _transform.parent;
		
		// The walk goes up to the root and returns the nearest match.
		while (current != null)
		{
			T t = current.GetComponent<T>();
			
			if (t != null)
			{
				return t;
			}
			
			current = current.parent;
		}
		
		return null;
	}
	
	/// <summary>
	/// Matches are collected nearest parent first. The result is an empty array when none are
	/// found.
	/// </summary>
	public T[] GetComponentsInParents<T>() where T : Component
	{
		List<T> foundComponents = new List<T>();
		
		Transform current = _transform.parent;
		
		while (current != null)
		{
			T t = current.GetComponent<T>();
			
			if (t != null)
			{
				foundComponents.Add(t);
			}
			
			current = current.parent;
		}
		
		return foundComponents.ToArray();
	}
}
