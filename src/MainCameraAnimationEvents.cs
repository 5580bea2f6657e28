using UnityEngine;

/** Attached to the main camera. Responds to animations events
 *  within the UI camera animations.
 */
public class MainCameraAnimationEvents : CBaseComponent
{
    // Used to communciate animation complete events.
    GameObject m_Listener;

    public void SetAnimationEventListener(GameObject listener)
    {
        m_Listener = listener;
    }

    public void Start()
    {
	
    }

    public void OnEnable()
    {
        // Enabling the camera always restarts the idle clip.
        animation.Play( "IdleUICamera" );
    }

    public void AnimTrigger_BeginGameplay()
    {	
		// Disable the frontend scene.
		SceneManager.DisableScene("Frontend");
    }

    public void AnimTrigger_ExitToGameplay()
    {
	   // Gameplay camera handover happens only when the startup root exists; the intro completes
	   // either way.
	   if( RootManager.bStartupExists() )
		{
            // Enable the gameplay camera.
            CameraManager.Instance().SetActiveCamera("Gameplay Camera");
			
			// If we have a gameplay camera, slow down the lag of the camera.
			BatsGameplayCamera gameplayCamera = CameraManager.Instance().GetActiveCamera().GetComponent< BatsGameplayCamera >();
			
			if ( gameplayCamera )
			{
				// 0.3 sets the gameplay camera's desired smoothing time right after the handover.
				gameplayCamera.vSetDesiredSmoothTime(0.3f);
			}	
		}
		
		// I AM AWAKE MOTHERFUCKER
		LeVamp.vIntroComplete();
    }

    public GameObject GetAnimationEventListener()
    {
        return m_Listener;
    }
}
