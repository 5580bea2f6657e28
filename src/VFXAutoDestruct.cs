/*
 * Watches every particle system and trail renderer under its object and recycles the object once
 * all of them have finished. Awake records each trail's original color, widths and time, and the
 * longest particle run as start delay plus duration plus start lifetime. The component removes
 * itself when there is nothing to track or when any particle system loops; otherwise it registers
 * in a static lookup keyed by its GameObject. Each enable starts vCheckParticleSystems, which
 * restores the trails, counts them down with optional alpha and width fades, and recycles the
 * object when no trail or particle system is still alive. Disabling zeroes the trails and restores
 * their colors so the next run starts from the recorded values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VFXAutoDestruct : CBaseComponent
{
  private const string c_szFadeColor = "_TintColor";

  /// <summary>
  /// Filled in Awake only when the component stays, so lookups return null for objects whose
  /// component removed itself.
  /// </summary>
  private static Dictionary< GameObject, VFXAutoDestruct > m_Dictionary = new Dictionary< GameObject, VFXAutoDestruct >();
  public static VFXAutoDestruct poGetVFXAutoDestruct( GameObject poGameObject )
  {
    if ( poGameObject == null )
    {
      return null;
    }

    VFXAutoDestruct oVAFXAutoDestruct = null;

    if ( m_Dictionary.TryGetValue( poGameObject, out oVAFXAutoDestruct ) )
    {
      return oVAFXAutoDestruct;
    }
    return null;
  }

  public float m_TrailRendererFadeTime = 0f;
  public bool m_TrailRendererFadeAlpha = false;
  public bool m_TrailRendererFadeWidth = false;

  private Transform m_Transform;

  private ParticleSystem[] m_apoParticleSystem;
  private int m_nParticleSystems = 0;
  private float m_ParticleSystemMaxTime = 0f;

  private float m_LifeTime = 0f;

  public class TrailRendererData
  {
    public TrailRenderer m_TrailRenderer;
    public Material m_Material;
    public Color m_OriginalMaterialColor;
    public float m_OriginalStartWidth;
    public float m_OriginalEndWidth;
    public float m_OriginalTime;

    public float m_TimeRemaining;

    public bool m_Fading;
  }
  private TrailRendererData[] m_apoTrailRendererData;
  private int m_nTrailRenderers = 0;

  private bool m_AutoDestruct = true;

  void Awake()
  {
    m_Transform = _transform;

    // Inactive children are included, so trails under disabled children are tracked too.
    TrailRenderer[] apoTrailRenderer = m_Transform.GetComponentsInChildren< TrailRenderer >( true );
    if ( apoTrailRenderer != null )
    {
      m_nTrailRenderers = apoTrailRenderer.Length;
      m_apoTrailRendererData = new TrailRendererData[ m_nTrailRenderers ];
      for( int nTrailRenderer = 0; nTrailRenderer < m_nTrailRenderers; nTrailRenderer++ )
      {
        TrailRenderer oTrailRenderer = apoTrailRenderer[ nTrailRenderer ];
        TrailRendererData oTrailRendererData = new TrailRendererData();
        m_apoTrailRendererData[ nTrailRenderer ] = oTrailRendererData;
        oTrailRendererData.m_TrailRenderer = oTrailRenderer;
        oTrailRendererData.m_Material = oTrailRenderer.material;
        oTrailRendererData.m_OriginalMaterialColor = oTrailRendererData.m_Material.GetColor( c_szFadeColor );
        oTrailRendererData.m_OriginalStartWidth = oTrailRenderer.startWidth;
        oTrailRendererData.m_OriginalEndWidth = oTrailRenderer.endWidth;
        oTrailRendererData.m_OriginalTime = oTrailRenderer.time;
        oTrailRendererData.m_TimeRemaining = oTrailRendererData.m_OriginalTime;
        // The trail is kept after it fades, so this component decides when it ends.
        oTrailRenderer.autodestruct = false;
      }
    }

    m_apoParticleSystem = m_Transform.GetComponentsInChildren<ParticleSystem>();
    if ( m_apoParticleSystem != null )
    {
      m_nParticleSystems = m_apoParticleSystem.Length;
      foreach( ParticleSystem oParticleSystem in m_apoParticleSystem )
      {
        if ( oParticleSystem.loop == true )
        {
          // Loop particle systems can not be used as VFXAutoDestruct particle systems.
          Destroy( this );
          return;
        }

        // For example, a start delay of 0.5, a duration of 1 and a start lifetime of 2 give 3.5
        // seconds, and the largest such sum over all systems is kept.
        m_ParticleSystemMaxTime = Mathf.Max( m_ParticleSystemMaxTime, oParticleSystem.startDelay + oParticleSystem.duration + oParticleSystem.startLifetime );
      }
    }

    if ( m_nTrailRenderers <= 0 && m_nParticleSystems <= 0 )
    {
      // We don't have any particle systems to handle.
      Destroy( this );
      return;
    }

    m_Dictionary.Add( gameObject, this );
  }

  /// <summary>
  /// OnEnable sets this back to true, so turning auto-destruct off only sticks if done after the
  /// object is enabled.
  /// </summary>
  public void vSetAutoDestruct( bool bAutoDestruct )
  {
    m_AutoDestruct = bAutoDestruct;
  }

  void OnEnable()
  {
    m_AutoDestruct = true;

    StartCoroutine( "vCheckParticleSystems" );
  }

  void OnDisable()
  {
    if ( m_apoTrailRendererData != null )
    {
      foreach( TrailRendererData oTrailRendererData in m_apoTrailRendererData )
      {
        TrailRenderer oTrailRenderer = oTrailRendererData.m_TrailRenderer;
        oTrailRendererData.m_Material.SetColor( c_szFadeColor, oTrailRendererData.m_OriginalMaterialColor );
        oTrailRendererData.m_TimeRemaining = oTrailRendererData.m_OriginalTime;
        oTrailRendererData.m_Fading = false;
        // Width and time are zeroed here and only restored two frames into the next enable, so a
        // reused trail draws nothing in its first frames.
        oTrailRenderer.startWidth = 0;
        oTrailRenderer.endWidth = 0;
        oTrailRenderer.time = 0;
      }
    }

    m_LifeTime = 0f;
  }

  IEnumerator vCheckParticleSystems()
  {
    // Each yield waits one frame; the trail settings are restored after the second.
    yield return true;
    yield return true;

    foreach( TrailRendererData poTrailRendererData in m_apoTrailRendererData )
    {
      poTrailRendererData.m_TrailRenderer.startWidth = poTrailRendererData.m_OriginalStartWidth;
      poTrailRendererData.m_TrailRenderer.endWidth = poTrailRendererData.m_OriginalEndWidth;
      poTrailRendererData.m_TrailRenderer.time = poTrailRendererData.m_OriginalTime;
    }

    while( true )
    {
      if ( m_AutoDestruct == false )
      {
        break;  // This will allow us to recycle it with trailing trails.
      }

      bool bTrailAlive = false;
      foreach( TrailRendererData poTrailRendererData in m_apoTrailRendererData )
      {
        // A trail with infinite time never counts down and keeps the object alive for good.
        if ( poTrailRendererData.m_OriginalTime == Mathf.Infinity )
        {
          // Test for eternal trails.
          bTrailAlive = true;
          continue;
        }

        poTrailRendererData.m_TimeRemaining -= Time.deltaTime;

        if ( poTrailRendererData.m_Fading == false && poTrailRendererData.m_TimeRemaining <= 0f )
        {
          if ( m_TrailRendererFadeAlpha || m_TrailRendererFadeWidth )
          {
            poTrailRendererData.m_Fading = true;
            // With a time of 2 and a fade time of 0.5, fading starts after 2 seconds with about
            // 0.5 seconds left; at 0.25 left fFadePercent is 0.5, so alpha and widths are halved.
            poTrailRendererData.m_TimeRemaining += m_TrailRendererFadeTime;
          }
        }
        if ( poTrailRendererData.m_TimeRemaining > 0f )
        {
          bTrailAlive = true;
          if ( poTrailRendererData.m_Fading )
          {
            float fFadePercent = m_TrailRendererFadeTime > 0f ? ( poTrailRendererData.m_TimeRemaining / m_TrailRendererFadeTime ) : 0f;

            if ( m_TrailRendererFadeAlpha )
            {
              Color oColor = poTrailRendererData.m_Material.GetColor( c_szFadeColor );
              oColor.a = poTrailRendererData.m_OriginalMaterialColor.a * fFadePercent;
              poTrailRendererData.m_Material.SetColor( c_szFadeColor, oColor );
            }

            if ( m_TrailRendererFadeWidth )
            {
              poTrailRendererData.m_TrailRenderer.startWidth = poTrailRendererData.m_OriginalStartWidth * fFadePercent;
              poTrailRendererData.m_TrailRenderer.endWidth = poTrailRendererData.m_OriginalEndWidth * fFadePercent;
            }
          }
        }
        else
        {
          // An expired trail is collapsed to zero width rather than removed.
          poTrailRendererData.m_TrailRenderer.startWidth = 0;
          poTrailRendererData.m_TrailRenderer.endWidth = 0;
        }
      }

      bool bParticleSystemAlive = false;
      // Compared before m_LifeTime grows, so particles count as alive up to the frame their total
      // time is reached.
      bParticleSystemAlive = m_nParticleSystems > 0 && ( m_LifeTime <= m_ParticleSystemMaxTime );

      m_LifeTime += Time.deltaTime;

      if ( !bTrailAlive && !bParticleSystemAlive )
      {
        // Nothing is left alive, so the whole object goes back to the Recycler and the loop ends.
        Recycler.vRecycle( m_Transform );
        break;
      }
      {
        yield return true;
      }
    }

    yield return true;
  }
}
