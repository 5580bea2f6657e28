using UnityEngine;
using System.Collections;

/** Sunbeam with logic.
 */
public class LightShaft : CBaseComponent, ITouchable, ITriggerListener
{
    public float m_Length;              // light shaft length; along local +Y axis
    public float m_BottomOffsetY;       // relative to transform; along local +Y axis
    public float m_Damage;              // damage per second
    public AnimationClip m_Anim;        // shrinking animation to use as a sort of vertical scale of the red beams
    public float m_LerpExtend = 1f;     // lerp speed to extend
    public float m_SoundGlideTime;      // lerp speed to glide the sound volume
    public float m_Points;              // gained when Le Vam escapes the damange with this stream of light
    public Vector3 m_FloatingTextOffset;// amount the floating text is offset from the beam

    private Transform m_Transform;      // cached for convenience
    private Animation m_Animation;      // cached animation for shrinking the sunbeam
    private AnimationState m_AnimState; // cached animation for shrinking the sunbeam
    private Transform m_LeVampTransform;// cached for convenience
    private AudioSource m_AudioSource;  // cached for convenience
    private float m_LeVampHeight;       // cached distance from Le Vampire's transform to his top
    private bool m_bUpdateAudioVolume;  // whether to evaluate the audio volume (for performance)
    private float m_SoundTargetVolume;  // volume the sound is gliding towards
    private float m_SoundMaxVolume;     // max sound volume
    public GameObject m_VFXBlock;       // blocking sunbeam VFX instance
    public string m_VFXBlockBone;       // name of bone for VFX block position
    private bool m_Fingered;            // whether the light has been fingered (for performance)
	private SDamageInfo m_DamageInfo = new SDamageInfo();		// cached for convenience
    private bool m_LeVampHurt;          // whether Le Vampire has been hurt this activation
    private float m_LengthPercent = 1f;             // current visible portion of the beam
    private float m_LastFingeredLengthPercent = 1f; // portion of the beam at the last finger position
    private float m_Offset;
	
	private TriggerDirect m_TriggerBurn;		// burn loner behind the sunbeam
	private TriggerDirect m_TriggerEscape;		// casual behind the sunbeam
	private TriggerDirect m_TriggerUnspawnCoin; // cached for convenience
    private Transform m_VFXBlockTransform;      // point to block from
    private Transform m_VFXInstanceBlock;       // VFX instance block
    private static Challenge m_ChallengeShadeNSunbeams;
    private static Mission m_MissionShadeNSunbeams = null;
    private static Stat m_StatMostSunbeamEscaped;
    private Model m_Model = null;
    private bool m_BeenSunblocked;	        // flag to prevent double counting sunblocks

    /** @see CBaseComponent */
    void Awake()
    {
		// The burn and escape triggers take true and the coin trigger takes false as the last
		// argument to poSetListener.
		m_Transform = _transform;

        m_DamageInfo.m_eType = EDamage.Burn;
        m_DamageInfo.m_poAttackerComponent = this;
        m_DamageInfo.m_poAttackerObject = _gameobject;
		
		m_TriggerBurn = TriggerDirect.poSetListener("Trigger_Burn", m_Transform, this, true);
		m_TriggerEscape = TriggerDirect.poSetListener("Trigger_Escape", m_Transform, this, true);
        m_TriggerUnspawnCoin = TriggerDirect.poSetListener("Trigger_UnspawnCoin", m_Transform, this, false);

        m_AudioSource = _audio;
        AudioManager.vRegisterAudioSource( m_AudioSource );
        // The inspector volume becomes the ceiling for gliding, and the source starts silent.
        m_SoundMaxVolume = m_AudioSource.volume;
        m_AudioSource.volume = 0f;

	    if(m_Model == null)
	    {
		    m_Model = _gameobject.GetComponent<Model>();
	    }
    }

    /** @see CBaseComponent */
    void OnEnable()
    {
        vReset();

        StartCoroutine(vGetReady());
    }
    
    /** Variables that should reset upon pooling.
     */
    private void vReset()
    {
        m_Fingered = false;
        m_LeVampHurt = false;

        m_LengthPercent = 1f;
        m_LastFingeredLengthPercent = 1f;

        m_DamageInfo.m_fDamage = m_Damage;

        m_VFXInstanceBlock = null;

	    m_BeenSunblocked = false;
    }

    /** Get references and play animation.
     */
    private IEnumerator vGetReady()
    {
	    // The model must be ready before its child Animation component can be found.
	    while(!m_Model.bReady())
	    {
		    yield return true;
	    }

	    // The animation, state and block bone are looked up only once and kept across pooled
	    // reuse.
	    if(!m_Animation)
	    {
		    m_Animation = _gameobject.GetComponentInChildren<Animation>();
		    m_AnimState = m_Animation[ m_Anim.name ];

            m_VFXBlockTransform = m_Transform.Find(m_VFXBlockBone);

            // When the named bone is missing, the block VFX attaches to the beam itself.
            if(!m_VFXBlockTransform)
            {
                m_VFXBlockTransform = m_Transform;
            }
	    }
	    
        AnimationFunctions.bPlay(m_Animation, m_Anim, null, WrapMode.Once, 0f);

        m_AnimState.speed = 0f;

        // cache Le Vampire
        while( !LeVamp.poGetInstance() )
        {
            yield return true;
        }

        if( !m_LeVampTransform )
        {
            m_LeVampTransform = LeVamp.poGetTransform();
            m_LeVampHeight = LeVamp.poGetInstance().fGetHeight();
        } 

        // Only in a ready game does the coin trigger turn on and the update loop start; otherwise
        // the beam stays static.
        if( SessionData.bGameReady() )
        {
            if ( m_TriggerUnspawnCoin )
	        {
                m_TriggerUnspawnCoin.gameObject.SetActive( true );
	        }
        
            StartCoroutine( vUpdate() );
        }
        
        yield return true;
    }

    /** @see CBaseComponent */
    void Start()
    {
	    
    }

    /** @see ITouchable */
    public void vOnFingerPress(RaycastHit oRaycastHit)
    {
        vOnFingerHold( oRaycastHit );
    }

    /** @see ITouchable */
    public void vOnFingerEnter(RaycastHit oRaycastHit)
    {
        vOnFingerHold( oRaycastHit );
        
        // Until the LightShaft tutorial is complete, the shortening still runs but no sound or
        // block VFX starts.
        if( !TutorialManager.bTutorialComplete( ETutorialObject.LightShaft ) ) { return; }
        
        m_AudioSource.Play();
        m_bUpdateAudioVolume = true;

        m_VFXInstanceBlock = VFXManager.poPlayAttached( m_VFXBlock, m_VFXBlockTransform, false );
    }

    /** @see ITouchable */
    public void vOnFingerHold(RaycastHit oRaycastHit)
    {
        if( !TutorialManager.bExitTutorial( gameObject, ETutorialObject.LightShaft ) ) { return; }
        
        m_Fingered = true;

        float fBottom = m_Transform.position.y + m_BottomOffsetY;
        float fTop = fBottom + m_Length;
        float fLengthPercent = 0f;

        // When the beam's bottom and top coincide the ratio would divide by zero, so the percent
        // stays 0.
        if( fBottom != fTop )
        {
            // Percent is measured from the top down, so a touch at the top gives 0 and at the
            // bottom gives 1; for example, top 10, bottom 0 and a touch at 7.5 gives 0.25.
            fLengthPercent = Mathf.Clamp( (fTop - oRaycastHit.point.y) / (fTop - fBottom), 0f, 1f ); 
        }
        // Touching only ever shortens the beam here; growing back is left to the lerp in vUpdate.
        if(fLengthPercent < m_LengthPercent)
        {
            // it can only be non-zero, because the MeshCollider will have zero volume
            m_LengthPercent = fLengthPercent;
        }

        // Volume is held between half and 90% of the inspector volume whatever the beam length, so
        // the block sound never falls silent or plays at full level while held.
        m_SoundTargetVolume = Mathf.Clamp( m_LengthPercent, 0.5f, 0.9f ) * m_SoundMaxVolume;
        // This is stored even when it is longer than the current length, so vUpdate can lerp the
        // beam back up towards the finger.
        m_LastFingeredLengthPercent = fLengthPercent;
    }

    /** @see ITouchable */
    public void vOnFingerExit(Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity)
    {
        vOnFingerRelease();
    }

    /** @see ITouchable */
    public void vOnFingerRelease()
    {
        m_Fingered = false;
        m_SoundTargetVolume = 0f;

        Recycler.vRecycle( m_VFXInstanceBlock );
        m_VFXInstanceBlock = null;
    }

    /** @see ITriggerListener */
    public void vOnTriggerEnter( TriggerDirect poTrigger, Transform poTransform )
    {
        if( !poTrigger || !poTransform ) { return; }

        if( poTrigger == m_TriggerBurn )
        {
            vOnTriggerStay( poTrigger, poTransform );
        }
        else
        if ( poTrigger == m_TriggerUnspawnCoin )
        {
            if(poTransform.name.StartsWith("Coin"))
            {
                poTransform.gameObject.SetActive( false );
            }
        }
    }
    
    /** @see ITriggerListener */
    public void vOnTriggerStay( TriggerDirect poTrigger, Transform poTransform )
	{
		if(poTrigger != m_TriggerBurn || !LeVamp.poGetHealth()) { return; }

        // The visible beam starts this far up: the hidden lower part is (1 - m_LengthPercent) of
        // m_Length.
        float fBoundBottom = m_Transform.position.y + m_BottomOffsetY + (1f - m_LengthPercent)*m_Length;
        
        // When the visible bottom is above the top of Le Vampire's head, the beam cannot reach
        // him.
        if( fBoundBottom > m_LeVampTransform.position.y + m_LeVampHeight ) { return; }
        
        // burn
        if( LeVamp.poGetHealth().bGetHurt(m_DamageInfo) )
		{
            // only once
            m_DamageInfo.m_fDamage = 0f;
            // This marks the activation as hurt, so leaving through the escape trigger scores
            // nothing.
            m_LeVampHurt = true;
		}
        else
        if( PowerUpManager.bPowerUpActive(EPowerUp.Sunblock) )
        {
            // Trigger stay fires every frame, so the flag keeps one beam activation to a single
            // sunblock count.
            if( !m_BeenSunblocked )
            {
	            SessionData.vIncSunblocks();
	            m_BeenSunblocked = true;
            }

            fBoundBottom = m_Transform.position.y + m_BottomOffsetY;
            float fBoundTop = fBoundBottom + m_Length;

            // With the sunblock power-up, the beam is cut off at the top of Le Vampire's head
            // rather than at a finger.
            float fCoveredBottom = m_LeVampTransform.position.y + m_LeVampHeight;
            float fLengthPercent = 0f;

            if( fBoundBottom != fBoundTop )
            {
                fLengthPercent = Mathf.Clamp( (fBoundTop - fCoveredBottom) / (fBoundTop - fBoundBottom), 0f, 1f ); 

                if(fLengthPercent < m_LengthPercent)
                {
                    // it can only be non-zero, because the MeshCollider will have zero volume
                    m_LengthPercent = fLengthPercent;
                }
            }            
        }
	}

    /** @see ITriggerListener */
    public void vOnTriggerExit( TriggerDirect poTrigger, Transform poTransform )
    {
        if( poTrigger == m_TriggerBurn )
        {
            LeVamp.poGetInstance().vStopBurn( this );
        } else
        if( poTrigger == m_TriggerEscape )
        {
           // Only a beam that never hurt Le Vampire this activation gives points, multiplier,
           // mission, challenge and stat progress.
           if(!m_LeVampHurt)
           {
            SessionData.vEntitySetScore( m_Points, m_Transform.position + m_FloatingTextOffset );
		    SessionData.vIncreaseMultiplier();

            MissionManager.vAdjustProgress(ref m_MissionShadeNSunbeams, "MissionShadeNSunbeams", 1f);
            // The challenge uses the same lookup key as the mission.
            ChallengeManager.vAdjustProgress(ref m_ChallengeShadeNSunbeams, "MissionShadeNSunbeams", 1f);
            StatManager.vAdjustStat(ref m_StatMostSunbeamEscaped, EStat.SunbeamEscaped, 1f);
           }
        }
    }

    /** Per-frame routine updating the beam length and sound.
     */
    private IEnumerator vUpdate()
    {
        while(true)
        {
            // This is called on every frame while the beam is alive.
            TutorialManager.vInitTutorial( m_Transform, ETutorialObject.LightShaft ); 
            
            // Without a finger, the beam grows back towards full length; while held, it tracks the
            // last touch point.
            float fMaxPercent = m_Fingered ? m_LastFingeredLengthPercent : 1f;
            m_LengthPercent = Mathf.Lerp( m_LengthPercent, fMaxPercent, m_LerpExtend * Time.deltaTime );

            if(m_AnimState)
            {
                // The animation is paused with speed 0 in vGetReady and scrubbed by time, so its
                // clip acts as the beam's vertical scale.
                m_AnimState.time = m_LengthPercent * m_AnimState.length;
            }

            vUpdateSound();

            yield return true;
        }
    }

    /** @see CBaseComponent */
    void OnDisable()
    {
        if( LeVamp.poGetInstance() )
        {
            LeVamp.poGetInstance().vStopBurn( this );
        }
        
        if ( m_TriggerUnspawnCoin )
	    {
            m_TriggerUnspawnCoin.gameObject.SetActive( false );
	    }
    }
    
    /** Evaluate the audio volume.
     */
    private void vUpdateSound()
    {
        if(m_bUpdateAudioVolume) // performance
        {
            // The lerp factor is a fixed fraction per frame and is not scaled by deltaTime.
            if(m_AudioSource.volume != m_SoundTargetVolume)
            {
                m_AudioSource.volume = Mathf.Lerp( m_AudioSource.volume, m_SoundTargetVolume, m_SoundGlideTime );
            }
            else
            if(m_AudioSource.volume == 0f)
            {
                m_AudioSource.Stop();
                m_bUpdateAudioVolume = false;
            }
        }
    }
}
