using UnityEngine;
using System.Collections;

/// <summary>
/// PowerUp class. This is the class that holds VFX, Animations, etc and responds to rays being fired onto it
/// </summary>
public class PowerUp : CBaseComponent, ITouchable
{
    public EPowerUp m_Type;				// Types of Powerups that are valid

    public Object m_VFXLooping;			//VFX looping 
    public AnimationClip m_AnimIdle;	// Idle animation
    public AnimationClip m_AnimCollect;	// Collectible animation
    public float m_CrossFadeTime = 0.1f;		// Cross fade time

    private Transform m_Transform;				
    private Animation m_Animation;
    private AnimationEventList m_AnimationEventList;
    private Transform m_VFXInstanceLooping;
    private Model m_Model;
    private bool m_Collected;


    /// <summary>
    /// initialize Powerup variables
    /// </summary>
    private void Awake()
    {
        m_Transform = _transform;
        m_Model = _gameobject.GetComponent<Model>();
        m_AnimationEventList = _gameobject.GetComponent<AnimationEventList>();
    }

    /// <summary>
    /// call the function to when enable animations and to set the correct state
    /// </summary>
    private void OnEnable()
    {
        // Cleared on every enable, so an instance that is enabled again after being recycled
        // accepts taps again.
        m_Collected = false;
        StartCoroutine(vGetReady());
    }

    /// <summary>
    /// set the loop animation prefab to null
    /// </summary>
    private void OnDisable()
    {
        // Dropping the reference stops a later tap from recycling a VFX instance that belonged to
        // an earlier enable.
        m_VFXInstanceLooping = null;
    }

    /// <summary>
    /// wait for the model to be ready then start the idle animation
    /// </summary>
    IEnumerator vGetReady()
    {
        // Wait for graphic to be ready
        while( !m_Model.bReady() )
        {
            // This polls once per frame. The Animation is looked up only after the model reports
            // ready, and the first one found is cached for later enables.
            yield return true;
        }

        if (!m_Animation)
        {
            m_Animation = _gameobject.GetComponentInChildren<Animation>();
        }

        //Only start idle animation if the game is ready
        if (SessionData.bGameReady())
        {
            // Play our animations
            AnimationFunctions.bPlay(m_Animation, m_AnimIdle, m_AnimationEventList, WrapMode.Loop);

            // Spawn VFX objects
            m_VFXInstanceLooping = VFXManager.poPlayAttached(m_VFXLooping, m_Transform, false);
        }

        yield return true;
    }
	
	
	/// <summary>
    /// Get Tap - if in the collect state then ignore
    /// </summary>
	public void vOnFingerPress(RaycastHit oRaycastHit)
    {
        if (m_Collected)
        {
            return;
        }

        // Set before anything else, so a second tap during the collect animation returns early and
        // the type is queued only once.
        m_Collected = true;

		// Add powerup to the players queue
        PowerUpManager.vAddPowerUp(m_Type);

		// Stop the looping VFX
		if (m_VFXInstanceLooping)
        {
            Recycler.vRecycle(m_VFXInstanceLooping);
            // Nulled so the same VFX instance is never recycled a second time.
            m_VFXInstanceLooping = null;
        }
		
		//Start the animtion
        AnimationFunctions.bPlay(m_Animation, m_AnimCollect, m_AnimationEventList, WrapMode.Once, m_CrossFadeTime);
        

        // Manage state
        StartCoroutine(vStateUpdateCollect());
    }
    /// <summary>
    /// The other touch callbacks do nothing. Only a press collects.
    /// </summary>
    public void vOnFingerEnter( RaycastHit oRaycastHit ) {}
    public void vOnFingerHold( RaycastHit oRaycastHit ) {}
    public void vOnFingerRelease() {}
    public void vOnFingerExit( Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity ) {}

	/// <summary>
	/// Manage the collection state for power ups
	/// </summary>
    IEnumerator vStateUpdateCollect()
    {
        // Wait for animation to finish
        if (m_AnimCollect)
        {
            // This polls once per frame. With no collect clip set, the power-up is recycled at
            // once.
            while (m_Animation.IsPlaying(m_AnimCollect.name))
            {
                yield return true;
            }
        }
		
		//Destroy or remove the power up
        Recycler.vRecycle(m_Transform);

        yield return true;
    }
}
