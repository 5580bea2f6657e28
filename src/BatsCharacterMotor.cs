/*
 * Moves a character kinematically each frame. Velocity gains gravity, the transform steps by
 * velocity times frame time, and a downward raycast against the Environment layer finds the ground
 * under the new position. Callers set request flags through vSetMovementRequestFlags: 1 is the
 * ground test, 2 sticks to the ground, 4 blocks at walls, and 8 keeps vertical motion when no
 * ground is hit. Callers read the outcome through mGetMovementResult, where bit 1 means standing
 * on ground and the value 2 means a wall blocked the step. The computed ground fields hold this
 * frame's raycast and are cleared each Update, while the touched fields keep the last grounded
 * frame.
 */
using UnityEngine;

public class BatsCharacterMotor : CBaseComponent
{
    public float m_StickToGroundHeight = 0.0f;
    public float m_MinWallBlockingHeight = 0.0f;

    Transform m_Transform = null;

    /// <summary>
    /// Stays 0 when no layer named Environment exists, and a mask of 0 makes every ground raycast
    /// miss.
    /// </summary>
    int m_mEnvironmentLayerMask = 0;

    Vector3 m_vecGravity = Vector3.zero;
    Vector3 m_vecVelocity = Vector3.zero;

    int m_mMovementRequest = 0;
    int m_mMovementResult = 0;

    Vector3 m_vecLastPos = Vector3.zero;
    Vector3 m_vecLastComputedGroundPos = Vector3.zero;
    Vector3 m_vecLastTouchedGroundPos = Vector3.zero;
    Vector3 m_vecLastComputedGroundNormal = Vector3.zero;
    Vector3 m_vecLastTouchedGroundNormal = Vector3.zero;

    /// <summary>
    /// Counts frames since the motor last stood on ground. Stick-to-ground only applies while this
    /// is 0, meaning the previous frame ended grounded.
    /// </summary>
    int m_nFramesSinceTouchedGround = 0;

    Collider m_poLastComputedGroundCollider = null;
    PhysicMaterial m_poLastComputedGroundMaterial = null;
    Collider m_poLastTouchedGroundCollider = null;
    PhysicMaterial m_poLastTouchedGroundMaterial = null;

    /// <summary>
    /// Lower bound for z: each step clamps the new position's z to at least this value.
    /// </summary>
    float m_MinZ = float.NegativeInfinity;

    public void vSetGravity(Vector3 vecGravity)
    {
        m_vecGravity = vecGravity;
    }

    public Vector3 vecGetVelocity()
    {
        return m_vecVelocity;
    }

    public float fGetHorizontalSpeed()
    {
        Vector3 vecSpeed = m_vecVelocity;
        vecSpeed.y = 0.0f;
        return vecSpeed.magnitude;
    }

    public float fGetVerticalSpeed()
    {
        return m_vecVelocity.y;
    }

    public void vSetVelocity(Vector3 vecVelocity)
    {
        m_vecVelocity = vecVelocity;
    }

    public void vSetHorizontalVelocity(Vector3 vecHorizontalVelocity)
    {
        float verticalSpeed = m_vecVelocity.y;
        m_vecVelocity = vecHorizontalVelocity;
        m_vecVelocity.y = verticalSpeed;
    }

    public void vSetVerticalSpeed(float fSpeed)
    {
        m_vecVelocity.y = fSpeed;
    }

    public void vSetMovementRequestFlags(int mFlags)
    {
        m_mMovementRequest = mFlags;
    }

    public int mGetMovementResult()
    {
        return m_mMovementResult;
    }

    public Vector3 vecGetLastPos()
    {
        return m_vecLastPos;
    }

    public Vector3 vecGetLastComputedGroundPos()
    {
        return m_vecLastComputedGroundPos;
    }

    public Vector3 vecGetLastTouchedGroundPos()
    {
        return m_vecLastTouchedGroundPos;
    }

    public Vector3 vecGetLastComputedGroundNormal()
    {
        return m_vecLastComputedGroundNormal;
    }

    public Vector3 vecGetLastTouchedGroundNormal()
    {
        return m_vecLastTouchedGroundNormal;
    }

    public Collider poGetLastComputedGroundCollider()
    {
        return m_poLastComputedGroundCollider;
    }

    public PhysicMaterial poGetLastComputedGroundMaterial()
    {
        return m_poLastComputedGroundMaterial;
    }

    public Collider poGetLastTouchedGroundCollider()
    {
        return m_poLastTouchedGroundCollider;
    }

    public PhysicMaterial poGetLastTouchedGroundMaterial()
    {
        return m_poLastTouchedGroundMaterial;
    }

    public void vSetMinZ(float fValue)
    {
        m_MinZ = fValue;
    }

    /// <summary>
    /// Places the character on the ground directly under it and marks it grounded in both the
    /// computed and touched fields. When the ray hits nothing, no state changes.
    /// </summary>
    public void vSnapToGround()
    {
        RaycastHit oRaycastHit;
        if(bGetGroundInfo(m_Transform.position, out oRaycastHit))
        {
            if(m_Transform.position != oRaycastHit.point)
            {
                m_Transform.position = oRaycastHit.point;
            }
            m_mMovementResult = 1;
            m_vecLastPos = m_Transform.position;
            m_vecLastComputedGroundPos = m_Transform.position;
            m_vecLastTouchedGroundPos = m_Transform.position;
            m_vecLastComputedGroundNormal = oRaycastHit.normal;
            m_vecLastTouchedGroundNormal = oRaycastHit.normal;
            m_nFramesSinceTouchedGround = 0;
            m_poLastComputedGroundCollider = oRaycastHit.collider;
            m_poLastComputedGroundMaterial = m_poLastComputedGroundCollider.material;
            m_poLastTouchedGroundCollider = m_poLastComputedGroundCollider;
            m_poLastTouchedGroundMaterial = m_poLastComputedGroundMaterial;
        }
    }

    public bool bGetGroundInfo(Vector3 vecPos, out RaycastHit oRaycastHit)
    {
        {
            Vector3 vecOrigin = vecPos;
            // Casting from 100 units above the query point lets the ray find ground that rises
            // above the character, such as a step, as well as ground below it.
            vecOrigin.y += 100.0f;
            Vector3 vecDir = Vector3.down;
            bool bRes = Physics.Raycast(vecOrigin, vecDir, out oRaycastHit, float.PositiveInfinity, m_mEnvironmentLayerMask);
            return bRes;
        }
    }
    void Awake()
    {
        m_Transform = _gameobject.transform;

        int nEnvironmentLayer = LayerMask.NameToLayer("Environment");
        if(nEnvironmentLayer >= 0)
        {
            m_mEnvironmentLayerMask = 1 << nEnvironmentLayer;
        }

        // vReset reads m_Transform, so the transform must be cached first.
        vReset();
    }

    void OnEnable()
    {
        // Gravity and request flags are cleared on every enable, so callers must set them again
        // afterwards.
        vReset();
    }

    public void vReset()
    {
        m_mMovementResult = 0;
        m_vecLastPos = m_Transform.position;
        m_vecLastComputedGroundPos = m_Transform.position;
        m_vecLastTouchedGroundPos = m_Transform.position;
        m_vecLastComputedGroundNormal = Vector3.up;
        m_vecLastTouchedGroundNormal = Vector3.up;
        m_nFramesSinceTouchedGround = 0;
        m_poLastComputedGroundCollider = null;
        m_poLastComputedGroundMaterial = null;
        m_poLastTouchedGroundCollider = null;
        m_poLastTouchedGroundMaterial = null;
        m_vecGravity = Vector3.zero;
        vSetVelocity(Vector3.zero);
        m_mMovementRequest = 0;
        m_MinZ = float.NegativeInfinity;
    }

    public void Update()
    {
        // A zero frame time, as when paused, or a game that is not ready leaves all state
        // untouched.
        if(Time.deltaTime <= 0.0f || !SessionData.bGameReady())
        {
            return;
        }

        int mPreviousMovementResult = m_mMovementResult;
        m_mMovementResult = 0;
        m_poLastComputedGroundCollider = null;
        m_poLastComputedGroundMaterial = null;

        m_vecLastPos = m_Transform.position;

        // Velocity is updated before it is used for the position step. Example: with gravity -20
        // on y and a frame time of 0.02, a vertical speed of 0 becomes -0.4 and the step moves
        // down 0.008.
        m_vecVelocity = m_vecVelocity + m_vecGravity * Time.deltaTime;

        Vector3 vecOrigPos = m_Transform.position;
        Vector3 vecSpeed = m_vecVelocity * Time.deltaTime;
        Vector3 vecPos = vecOrigPos + vecSpeed;
        vecPos.z = Mathf.Max(vecPos.z, m_MinZ);

        Vector3 vecUnadjustedPos = vecPos;

        if((m_mMovementRequest & 1) != 0)
        {
            Vector3 vecComputedPos;
            RaycastHit oRaycastHit;
            bool bHasGroundInfo = bGetGroundInfo(vecUnadjustedPos, out oRaycastHit);
            if(bHasGroundInfo)
            {
                vecComputedPos = oRaycastHit.point;
                m_vecLastComputedGroundNormal = oRaycastHit.normal;
                m_poLastComputedGroundCollider = oRaycastHit.collider;
                m_poLastComputedGroundMaterial = m_poLastComputedGroundCollider.material;
            }
            else
            {
                vecComputedPos = vecUnadjustedPos;

                if((m_mMovementRequest & 8) == 0)  // ignore change in y... probably not the smartest thing to do
                {
                    vecComputedPos.y = vecOrigPos.y;
                }
            }
            m_vecLastComputedGroundPos = vecComputedPos;

            if((m_mMovementRequest & 2) != 0)  // test for stick to ground
            {
                bool bApplyStickToGround = false;
                // Example: with a stick height of 0.3, a candidate y of 1.2 and ground at 1.0, the
                // distance is 0.2, which is under 0.3, so the character is pulled down to 1.0. A
                // candidate below the ground gives a negative distance and sticks as well.
                if(m_nFramesSinceTouchedGround <= 0)
                {
                    float distanceToGround = vecUnadjustedPos.y - vecComputedPos.y;
                    if(distanceToGround < m_StickToGroundHeight)
                    {
                        bApplyStickToGround = true;
                    }
                }

                if(bApplyStickToGround)
                {
                    vecPos.y = vecComputedPos.y;
                }
            }

            if(vecPos.y <= vecComputedPos.y)
            {
                bool bLeavingGround = false;
                // Upward velocity lets the character leave the ground when wall blocking is off,
                // or when the rise to the ground ahead is below MinWallBlockingHeight. The
                // character is still lifted to ground height this frame but is not counted as
                // grounded.
                if(((m_mMovementRequest & 4) == 0) || ((vecComputedPos.y - vecOrigPos.y) < m_MinWallBlockingHeight))  // no wall blocking or completly ignoring this wall
                {
                    if(m_vecVelocity.y > 0.0f)
                    {
                        bLeavingGround = true;
                    }
                }

                vecPos.y = vecComputedPos.y;

                if(!bLeavingGround)
                {
                    if(bHasGroundInfo)
                    {
                        m_vecLastTouchedGroundPos = vecPos;
                        m_mMovementResult |= 1;
                        m_vecLastTouchedGroundNormal = oRaycastHit.normal;
                        m_poLastTouchedGroundCollider = m_poLastComputedGroundCollider;
                        m_poLastTouchedGroundMaterial = m_poLastComputedGroundMaterial;
                        m_nFramesSinceTouchedGround = 0;
                        // Vertical speed is zeroed on landing, so gravity does not keep
                        // accumulating while grounded.
                        m_vecVelocity.y = 0.0f;
                    }
                    else
                    {   
                        // Without a ray hit, contact only continues a grounding from the previous
                        // frame, so a character in the air cannot land on nothing.
                        if((mPreviousMovementResult & 1) != 0) // only allow touching ground onGround if not leaving ground behavior
                        {
                            m_vecLastTouchedGroundPos = vecPos;
                            m_mMovementResult |= 1;
                            m_nFramesSinceTouchedGround = 0;
                        }
                    }
                }
            }
        }

        if((m_mMovementResult & 1) == 0)
        {
            m_nFramesSinceTouchedGround ++;
        }
        
        if((m_mMovementRequest & 4) != 0)  // test for wall blocking
        {
            // The rise is measured from the start of the frame. Example: with
            // MinWallBlockingHeight 0.5, a start y of 1.0 and ground ahead at 1.8, the rise is
            // 0.8. The result becomes 2, replacing any grounded bit, and the character stays on
            // the ground under its start, or at the start if no ground is found. Velocity is kept.
            float heightAboveGround = vecPos.y - vecOrigPos.y;

            if(heightAboveGround >= m_MinWallBlockingHeight)
            {
                m_mMovementResult = 2;
                RaycastHit oRaycastHit;
                vecPos = bGetGroundInfo(vecOrigPos, out oRaycastHit) ? oRaycastHit.point : vecOrigPos;
            }
        }

        if(m_Transform.position != vecPos)
        {
            m_Transform.position = vecPos;
        }
    }
}
