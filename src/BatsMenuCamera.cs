using UnityEngine;

/// <summary>
/// Menu camera that copies the target's x and y exactly each frame, keeping its own z.
/// </summary>
public class BatsMenuCamera : CBaseComponent
{   
    public Transform target; // target transform for the camera
    public float smoothTime = 0.3f; // for the camera dynamics
    public float xOffset;
    public float yOffset;

    private Transform thisTransform;            // cached transform of the camera

    private Vector2 velocity;                   // the velocity at which the camera moves


    // Use this for initialization
    void Start()
    {

        thisTransform = _transform;
        float z = thisTransform.position.z;
        thisTransform.position = new Vector3(xOffset, yOffset, z);   //position the camera on the target

        // Velocity is unused by Update, so these values have no effect on following.
        velocity.x = xOffset;
        velocity.y = yOffset;
    }

    public void SetFollowTarget(Transform newTarget)
    {
        target = newTarget;
    }

    void Update()
    {
        if (target != null)
        {
            Vector3 newPosition = thisTransform.position;

            newPosition.x = target.position.x;
            newPosition.y = target.position.y;

            thisTransform.position = newPosition;

        }
    }
}
