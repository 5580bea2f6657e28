/*
 * Moves a camera rig to follow a target horizontally at xOffset while easing its height toward the
 * fixed yOffset, both through SmoothDamp. Awake records the original poses of the rig and its
 * child camera, and OnDisable puts them back. OnEnable plays the ResetCamera animation and snaps
 * to any assigned target. The smoothing time can glide toward a requested value and be restored to
 * its starting value.
 */
using UnityEngine;

public class BatsGameplayCamera : CBaseComponent
{   
	public Transform target; // target transform for the camera
    public float smoothTime = 0.3f; // for the camera dynamics
    public float xOffset;
    public float yOffset;

    float m_DesiredSmoothTime = -1.0f;

	private Transform thisTransform;			// cached transform of the camera
	
    Transform m_CameraTransform = null;

    Vector3 m_OriginalCameraPosition = Vector3.zero;
    Quaternion m_OriginalCameraRotation;
    Vector3 m_OriginalThisPosition = Vector3.zero;
    Quaternion m_OriginalThisRotation;
    float m_OriginalSmoothTime;

    Animation m_Animation = null;

	/// <summary>
	/// Holds SmoothDamp's per-axis speed between frames, with x and y damped separately.
	/// </summary>
	private Vector2 velocity;					// the velocity at which the camera moves
    bool bInitialized = false;

    bool m_GameplayActive = false;


	void Awake()
	{
		thisTransform = _transform;
        Camera poCamera = thisTransform.GetComponentInChildren<Camera>();
        if(poCamera)
        {
            m_CameraTransform = poCamera.transform;
            m_OriginalCameraPosition = m_CameraTransform.position;
            m_OriginalCameraRotation = m_CameraTransform.rotation;
        }
        m_OriginalThisPosition = thisTransform.position;
        m_OriginalThisRotation = thisTransform.rotation;
        m_OriginalSmoothTime = smoothTime;

        m_Animation = thisTransform.GetComponentInChildren<Animation>();
	}

    void OnEnable()
    {
        bInitialized = true;
        if(target != null)
        {
            SetFollowTarget(target);
        }
        // Expects an Animation component among the children holding a clip named ResetCamera.
        m_Animation.Play("ResetCamera");
    }

    void OnDisable()
    {
        thisTransform.position = m_OriginalThisPosition;
        thisTransform.rotation = m_OriginalThisRotation;

        if(m_CameraTransform)
        {
            m_CameraTransform.position = m_OriginalCameraPosition;
            m_CameraTransform.rotation = m_OriginalCameraRotation;
        }
    }

    public void vBeginGameplay()
    {
        m_GameplayActive = true;
    }
    public bool bGetGameplayActive()
    {
        return m_GameplayActive;
    }

    public void SetFollowTarget(Transform newTarget)
    {
        if(newTarget)
        {
            if(bInitialized == false)
            {
                OnEnable();
            }
            // Switching targets snaps the rig straight to the target's x plus xOffset and to
            // yOffset, so no smoothing plays on the switch. A null target only stops following.
            Vector3 newPosition = thisTransform.position;
            newPosition.x = newTarget.position.x + xOffset;
            newPosition.y = yOffset;
            thisTransform.position = newPosition;
        }
        target = newTarget;
    }

    void Update()
    {
        if (target != null)
        {
            if (m_DesiredSmoothTime >= 0)
            {
                // A negative desired time, including the default -1, turns this blend off.
                // Example: 0.3 blending toward 0.1 at a frame time of 0.02 becomes 0.292.
                smoothTime = Mathf.Lerp(smoothTime, m_DesiredSmoothTime, Time.deltaTime * 2);
            }

            Vector3 newPosition = thisTransform.position;
            newPosition.x = Mathf.SmoothDamp(thisTransform.position.x, target.position.x + xOffset, ref velocity.x, smoothTime);
            newPosition.y = Mathf.SmoothDamp(thisTransform.position.y, yOffset, ref velocity.y, smoothTime);
            thisTransform.position = newPosition;
        }
    }

    public void vRestoreSmoothTime()
    {
        // Leaves m_DesiredSmoothTime as it is, so a non-negative desired time keeps pulling
        // smoothTime away again in Update.
        smoothTime = m_OriginalSmoothTime;
    }

    public void vSetDesiredSmoothTime(float fDesiredSmoothTime)
    {
        m_DesiredSmoothTime = fDesiredSmoothTime;
    }
}
