/*
 * Each frame this component turns active screen touches into finger records, sweeps a capsule
 * along each held finger's camera ray, and converts the hits into ITouchable callbacks. A first
 * contact gives enter, and press too if the finger has just gone down; continued contact gives
 * hold; lost contact gives exit, preceded by release when the finger has lifted. Update assigns
 * finger records and calls vUpdateFinger for each one. vUpdateFinger clears the per-frame collided
 * flags, sends capsule hits to vHandleTouchable, then calls it again for every slot left unhit so
 * those slots exit. Press and swipe effects are spawned through VFXManager, and a transform can
 * limit touches to one subtree.
 */
using UnityEngine;
using System;

public class TouchRaycast : CBaseComponent
{
  public enum ETouchCollisionMethod
  {
    Ray,
    Capsule,
  }
  public enum ECapsuleDirection
  {
    Forward,
    Up,
    Right,
  }

  /// <summary>
  /// Fixed number of finger records; touches with further new IDs are ignored once all of these are
  /// assigned.
  /// </summary>
  private const int c_nMaxFingers = 5;

  public Treadmill m_Treadmill;

  public ETouchCollisionMethod m_CollisionMethod = ETouchCollisionMethod.Ray;
  public ECapsuleDirection m_CapsuleDirection = ECapsuleDirection.Forward;
  public float m_CylinderLength = 0f;
  public float m_CapsuleRadius = 0f;
  public float m_CapsuleSweepDepth = 0f;
  public LayerMask m_LayerMask = 0;

  public GameObject m_VFXPress = null;
  public float m_VFXPressCameraDistance = 0f;
  public GameObject m_VFXSwipe = null;
  public float m_VFXSwipeCameraDistance = 0f;
  public int m_ExtraSteps = 0;
  public GameObject m_VFXParent;

  /// <summary>
  /// Count of finger records already bound to a finger ID; it only ever grows in this class.
  /// </summary>
  private int m_Fingers;

  private SFingerData[] m_FingerData = new SFingerData[c_nMaxFingers];

  private bool m_RunWhilePaused = false;
  public bool bRunWhilePaused
  {
    get { return m_RunWhilePaused; }
    set { m_RunWhilePaused = value; }
  }

  private bool m_AllowVFX = true;
  public bool bAllowVFX
  {
    get { return m_AllowVFX; }
    set { m_AllowVFX = value; }
  }

  /// <summary>
  /// When set, only hits on this transform or its descendants reach touchables, and only their
  /// slots have the collided flag cleared each frame; null lifts the limit. vReset sets it back to
  /// null on every enable, as it does for the two flags above.
  /// </summary>
  private Transform m_TheOnlyAllowedTransform = null;
  public Transform theOnlyAllowedTransform
  {
    get { return m_TheOnlyAllowedTransform; }
    set { m_TheOnlyAllowedTransform = value; }
  }

  private Transform m_VFXParentTransform;

  /// <summary>
  /// One object a finger is touching: m_EnterPosition is the finger's screen position at first
  /// contact, m_HoldTime sums deltaTime over the frames with contact, and m_CollidedThisFrame stops
  /// a second hold in the same frame.
  /// </summary>
  [Serializable]
  private class STouchableData
  {
      public GameObject m_GameObject;
      public Transform m_Transform;
      public ITouchable m_Touchable;

      public Vector2 m_EnterPosition;

      public float m_HoldTime;

      public bool m_CollidedThisFrame;

      public void vReset()
      {
        m_GameObject = null;
        m_Transform = null;
        m_Touchable = null;
        m_HoldTime = 0;
        m_CollidedThisFrame = false;
      }
  }

  /// <summary>
  /// Per-finger state kept across frames: the previous ray for sweep interpolation, up to ten
  /// touched objects, and the one swipe effect this finger reuses.
  /// </summary>
  private class SFingerData
  {
      private const int c_nMaxTouchables = 10;

      public int m_FingerID = -1;
      public Vector2 m_ScreenPosition;

      public bool m_PreviousFingerDown;
      public Vector3 m_PreviousRayStart;
      public Vector3 m_PreviousRayEnd;

      public int m_MaxTouchables = c_nMaxTouchables;
      public STouchableData[] m_TouchableData = new STouchableData[ c_nMaxTouchables ];

      public Transform m_VFXSwipeTransform;

      public SFingerData()
      {
        for( int nTouchable=m_TouchableData.Length-1; nTouchable>=0; nTouchable-- )
        {
          m_TouchableData[ nTouchable ] = new STouchableData();
        }
      }

      public void vReset()
      {
        m_PreviousFingerDown = false;
        for( int nTouchable=m_TouchableData.Length-1; nTouchable>=0; nTouchable-- )
        {
          m_TouchableData[ nTouchable ].vReset();
        }
        m_VFXSwipeTransform = null;
      }
  }

  /// <summary>
  /// Finger records are created once here and reused for the component's lifetime; the VFX parent
  /// is cached if one is assigned.
  /// </summary>
  void Awake()
  {
    for( int nFingerData=0; nFingerData<c_nMaxFingers; nFingerData++ )
    {
      m_FingerData[ nFingerData ] = new SFingerData();
    }
    if ( m_VFXParent )
    {
      m_VFXParentTransform = m_VFXParent.transform;
    }
  }

  void OnEnable()
  {
    vReset();
  }

  /// <summary>
  /// Only records already bound to a finger ID are reset; their IDs are kept, so the slots stay
  /// assigned.
  /// </summary>
  private void vReset()
  {
    for( int nFinger=0; nFinger<m_Fingers; nFinger++ )
    {
      m_FingerData[ nFinger ].vReset();
    }
    m_RunWhilePaused = false;
    m_AllowVFX = true;
    m_TheOnlyAllowedTransform = null;
  }

  /// <summary>
  /// Linear search over the assigned records; null means this ID has no record yet.
  /// </summary>
  private SFingerData poGetFingerDataByID( int nFingerID )
  {
    for( int nFinger = 0; nFinger < m_Fingers; nFinger++ )
    {
      if ( m_FingerData[ nFinger ].m_FingerID == nFingerID )
      {
        return m_FingerData[ nFinger ];
      }
    }
    return null;
  }

  /// <summary>
  /// Returns the index of the touch with this finger ID in this frame's touch list, or -1 when that
  /// finger is no longer reported.
  /// </summary>
  private int nGetTouchIndexByID( int nFingerID )
  {
    if ( Input.touchCount > 0 )
    {
      for( int nTouchIndex = Input.touchCount-1; nTouchIndex>=0; nTouchIndex-- )
      {
        if ( Input.GetTouch( nTouchIndex ).fingerId == nFingerID )
        {
          return nTouchIndex;
        }
      }
    }
    return -1;
  }

  public static int nGetFingersDown()
  {
    return Input.touchCount;
  }

  void Update()
  {
    // With time stopped and no override, or with the HUD object inactive, every swipe effect is
    // removed and no touches are processed this frame.
    if ( ( Time.deltaTime <= 0 && m_RunWhilePaused == false ) || LeVamp.poGetHUDObject().activeInHierarchy == false )
    {
      foreach( SFingerData oFingerData in m_FingerData )
      {
        vKillSwipeVFX( oFingerData );
      }
      return;
    }
    else if ( Time.deltaTime <= 0 )
    {
      // Kill the swipe VFX when we pause, not when we detect no fingers down.
      foreach( SFingerData oFingerData in m_FingerData )
      {
        vKillSwipeVFX( oFingerData );
      }
    }

    // Create fingers.
    for( int nFinger=Input.touchCount-1; nFinger>=0; nFinger-- )
    {
      Touch oTouch = Input.GetTouch( nFinger );
      int nFingerID = oTouch.fingerId;
      SFingerData oFingerData = poGetFingerDataByID( nFingerID );
      if ( oFingerData == null )
      {
        // All five records are taken, so this new ID and any later touch in this loop are dropped
        // for this frame.
        if ( m_Fingers >= c_nMaxFingers )
        {
          break;
        }
        oFingerData = m_FingerData[ m_Fingers++ ];
        oFingerData.m_FingerID = nFingerID;
      }
    }

    // Test fingers.
    for( int nFinger=0; nFinger<m_Fingers; nFinger++ )
    {
      // A finger missing from this frame's touches counts as up at its last known position, so its
      // touchables still get exit and release.
      Vector2 vecScreenPosition = m_FingerData[ nFinger ].m_ScreenPosition;

      bool bFingerDown = false;

      int nFingerID = m_FingerData[ nFinger ].m_FingerID;
      int nTouchIndex = nGetTouchIndexByID( nFingerID );
      if ( nTouchIndex >= 0 )
      {
        Touch oTouch = Input.GetTouch( nTouchIndex );
        vecScreenPosition = oTouch.position;
        // Ended and Canceled leave bFingerDown false, so a lifting finger takes the release path
        // in vUpdateFinger.
        switch( oTouch.phase )
        {
          case TouchPhase.Began:
          case TouchPhase.Moved:
          case TouchPhase.Stationary:
          {
            bFingerDown = true;
          }
          break;
        }
      }

      vUpdateFinger( m_FingerData[ nFinger ], bFingerDown, vecScreenPosition );
    }
  }

  /// <summary>
  /// Sweeps capsules from the previous ray to the current one while the finger is down, then exits
  /// every touchable slot that no sweep hit this frame. m_PreviousFingerDown is written last
  /// because both the press checks and the interpolation read the value from the previous frame.
  /// </summary>
  void vUpdateFinger( SFingerData poFingerData, bool bFingerDown, Vector2 vecPixelFingerPosition )
  {
    if ( poFingerData == null )
    {
      return;
    }

    poFingerData.m_ScreenPosition = vecPixelFingerPosition;

    // Set all as not collided - these will later be updated in vUpdateTouchable.

    for( int nTouchable=0; nTouchable<poFingerData.m_MaxTouchables; nTouchable++ )
    {
      // Slots outside the allowed transform keep their flag, so if it is still true the exit pass
      // below skips them.
      if ( m_TheOnlyAllowedTransform == null || bIsInHierarchy( m_TheOnlyAllowedTransform, poFingerData.m_TouchableData[ nTouchable ].m_Transform ) )
      {
        poFingerData.m_TouchableData[ nTouchable ].m_CollidedThisFrame = false;
      }
    }

    if ( bFingerDown )
    {
      Ray oRay = Camera.main.ScreenPointToRay( vecPixelFingerPosition );

      // Do the press effect at the correct distance.

      if ( poFingerData.m_PreviousFingerDown == false && bFingerDown == true )
      {
        // The press effect plays once, on the frame the finger goes from up to down.
        vPlayPressVFX( oRay );
      }

      // Do the swipe effect at the correct distance.

      vPlaySwipeVFX( oRay, poFingerData );

      Vector3 vecRayStart = oRay.origin;
      if ( m_Treadmill != null )
      {
        // The ray start is shifted by the treadmill's last movement.
        vecRayStart += m_Treadmill.vecGetLastMovement();
      }
      // The ray end is the start pushed m_CapsuleSweepDepth along the ray direction.
      Vector3 vecRayEnd = vecRayStart + oRay.direction * m_CapsuleSweepDepth;

      int nSteps = 1;

      Vector3 vecPreviousRayStart = vecRayStart;
      Vector3 vecPreviousRayEnd = vecRayEnd;

      if ( poFingerData.m_PreviousFingerDown == true )
      {
        vecPreviousRayStart = poFingerData.m_PreviousRayStart;
        vecPreviousRayEnd = poFingerData.m_PreviousRayEnd;
        // On the first down frame the previous ray equals the current one and a single step is
        // used; afterwards 1 + m_ExtraSteps steps fill the gap a fast swipe leaves between frames.
        nSteps += m_ExtraSteps;
      }

      // Handle all touchables that have been hit.

      for( int nStep=0; nStep<nSteps; nStep++ )
      {
        // With m_ExtraSteps = 3 there are 4 steps and fLerp takes 0.25, 0.5, 0.75 and 1.0, so the
        // last step always sits exactly on the current ray.
        float fLerp = ((float)(nStep + 1)) / nSteps;
        Vector3 vecStepRayStart = Vector3.Lerp( vecPreviousRayStart, vecRayStart, fLerp );
        Vector3 vecStepRayEnd = Vector3.Lerp( vecPreviousRayEnd, vecRayEnd, fLerp );

        Vector3 vecDirection = vecStepRayEnd - vecStepRayStart;

        // Handle all standard colliders.

        Vector3 vecCapsuleDirection;
        // The capsule's long axis follows one axis of the main camera; any value other than
        // Forward or Up falls back to Right.
        switch( m_CapsuleDirection )
        {
          case ECapsuleDirection.Forward:
            vecCapsuleDirection = Camera.main.transform.forward;
            break;
          case ECapsuleDirection.Up:
            vecCapsuleDirection = Camera.main.transform.up;
            break;
          default:
          case ECapsuleDirection.Right:
            vecCapsuleDirection = Camera.main.transform.right;
            break;
        }
        // The capsule is centred on the step's ray start and reaches half of m_CylinderLength each
        // way along that axis.
        Vector3 vecCylinderPoint1 = vecStepRayStart - vecCapsuleDirection * 0.5f * m_CylinderLength;
        Vector3 vecCylinderPoint2 = vecStepRayStart + vecCapsuleDirection * 0.5f * m_CylinderLength;

        RaycastHit[] aoRaycastHits = Physics.CapsuleCastAll( vecCylinderPoint1, vecCylinderPoint2, m_CapsuleRadius, vecDirection, m_CapsuleSweepDepth, m_LayerMask );
        int nRaycastHits = aoRaycastHits.Length;
        for( int nRaycastHit=0; nRaycastHit<nRaycastHits; nRaycastHit++ )
        {
          Collider oCollider = aoRaycastHits[ nRaycastHit ].collider;
          if ( oCollider != null )
          {
            Transform oCollidedTransform = aoRaycastHits[ nRaycastHit ].transform;
            // A hit on a child collider is passed with the child's transform; vHandleTouchable
            // walks up from it to find the ITouchable.
            if ( m_TheOnlyAllowedTransform == null || bIsInHierarchy( m_TheOnlyAllowedTransform, oCollidedTransform ) )
            {
              vHandleTouchable( poFingerData, -1, oCollidedTransform, bFingerDown, true, aoRaycastHits[ nRaycastHit ], vecPixelFingerPosition );
            }
          }
        }
      }

      // The unshifted current ray is stored as the next frame's interpolation start.
      poFingerData.m_PreviousRayStart = vecRayStart;
      poFingerData.m_PreviousRayEnd = vecRayEnd;
    }
    else
    {
      // A lifted finger loses its swipe effect immediately; the press effect is not touched.
      vKillSwipeVFX( poFingerData );
    }

    RaycastHit oNoRaycastHit = new RaycastHit();

    for( int nTouchable=0; nTouchable<poFingerData.m_MaxTouchables; nTouchable++ )
    {
      if ( poFingerData.m_TouchableData[ nTouchable ].m_CollidedThisFrame == false )
      {
        // Slot mode, with index and no hit: each slot not hit this frame gets exit, and release
        // too if the finger is up. Empty slots return inside vHandleTouchable without doing
        // anything.
        vHandleTouchable( poFingerData, nTouchable, null, bFingerDown, false, oNoRaycastHit, vecPixelFingerPosition );
      }
    }

    // Update state.

    poFingerData.m_PreviousFingerDown = bFingerDown;
  }

  private void vPlayPressVFX( Ray oRay )
  {
    // The press effect also needs DeviceManager.m_UsingHDObjects, a condition the swipe effect
    // does not check.
    if ( m_VFXPress == null || !m_AllowVFX || !DeviceManager.m_UsingHDObjects )
    {
      return;
    }
    Vector3 vecPosition = oRay.origin + oRay.direction * m_VFXPressCameraDistance;
    Quaternion oRotation = Quaternion.identity;
    Transform oTransform = VFXManager.poPlayAtPosition( m_VFXPress, vecPosition, oRotation );
    if ( oTransform != null )
    {
      // If no VFX parent is assigned, VFXManager's transform is fetched on first use and cached
      // for later presses.
      if ( m_VFXParentTransform == null )
      {
        m_VFXParentTransform = VFXManager.poGetTransform();
      }
      oTransform.parent = m_VFXParentTransform;
    }
  }

  private void vPlaySwipeVFX( Ray oRay, SFingerData poFingerData )
  {
    if ( poFingerData == null || m_VFXSwipe == null || !m_AllowVFX )
    {
      return;
    }
    // A swipe effect that became inactive is dropped so a new one is spawned in its place.
    if ( poFingerData.m_VFXSwipeTransform && !poFingerData.m_VFXSwipeTransform.gameObject.activeInHierarchy )
    {
      poFingerData.m_VFXSwipeTransform = null;
    }
    if ( poFingerData.m_VFXSwipeTransform == null )
    {
      poFingerData.m_VFXSwipeTransform = VFXManager.poPlayAtPosition( m_VFXSwipe, VFXManager.poGetTransform() );
    }
    if ( poFingerData.m_VFXSwipeTransform != null )
    {
      Vector3 vecPosition = oRay.origin + oRay.direction * m_VFXSwipeCameraDistance;
      // The position is written only when it differs, so a still finger leaves the effect's
      // transform untouched.
      if ( poFingerData.m_VFXSwipeTransform.position != vecPosition )
      {
        poFingerData.m_VFXSwipeTransform.position = vecPosition;
      }
    }
  }

  /// <summary>
  /// Hands the swipe effect back to the Recycler and clears the reference so the next swipe spawns
  /// a fresh one.
  /// </summary>
  private void vKillSwipeVFX( SFingerData poFingerData )
  {
    if ( poFingerData != null && poFingerData.m_VFXSwipeTransform != null )
    {
      Recycler.vRecycle( poFingerData.m_VFXSwipeTransform );
      poFingerData.m_VFXSwipeTransform = null;
    }
  }

  /// <summary>
  /// Works in two modes. In hit mode, called with nTouchable = -1 and a collided transform, it
  /// finds the ITouchable and searches all slots for it, filling the first free slot if it is new.
  /// In slot mode, called with an index and no transform, it checks only that slot and issues exit.
  /// Each touchable gets at most one hold per finger per frame, however many steps or colliders hit
  /// it.
  /// </summary>
  void vHandleTouchable( SFingerData poFingerData, int nTouchable, Transform poCollidedTransform, bool bFingerDown, bool bCollided, RaycastHit poRaycastHit, Vector2 vecPixelFingerPosition )
  {
    Vector2 vecNormalizedFingerPosition = new Vector2( vecPixelFingerPosition.x / Screen.width, vecPixelFingerPosition.y / Screen.height );

    GameObject oGameObject = null;
    Transform oTransform = null;
    ITouchable oTouchable = null;
    // An out-of-range or empty slot leaves oTouchable null; in slot mode poCollidedTransform is
    // null, so the search below finds nothing and the call returns.
    if ( nTouchable >= 0 && nTouchable < poFingerData.m_MaxTouchables )
    {
      oGameObject = poFingerData.m_TouchableData[ nTouchable ].m_GameObject;
      oTransform = poFingerData.m_TouchableData[ nTouchable ].m_Transform;
      oTouchable = poFingerData.m_TouchableData[ nTouchable ].m_Touchable;
    }

    if ( oTouchable == null )
    {
      nTouchable = -1;
      oTransform = poCollidedTransform;
      // Walks from the hit transform up through its parents; for example a hit on a child mesh is
      // credited to the nearest ancestor that implements ITouchable.
      while( oTransform != null )
      {

        oTouchable = oTransform.GetComponent( typeof( ITouchable ) ) as ITouchable;
        if ( oTouchable != null )
        {
          break;
        }
        oTransform = oTransform.parent;
      }
      if ( oTouchable == null )
      {
        return;
      }
      oGameObject = oTransform.gameObject;
    }

    // Slot mode narrows the scan to its own index; hit mode scans every slot from 0 to
    // m_MaxTouchables - 1.
    int nMin = nTouchable >= 0 ? nTouchable : 0;
    int nMax = nTouchable >= 0 ? nTouchable : poFingerData.m_MaxTouchables-1;
    int nFreeTouchableSlot = -1;

    for( int n=nMin; n<=nMax; n++ )
    {
      STouchableData oTouchableData= poFingerData.m_TouchableData[ n ];

      // The first empty slot is remembered in case no slot already holds this touchable.
      if ( nFreeTouchableSlot < 0 && oTouchableData.m_Touchable == null )
      {
        nFreeTouchableSlot = n;
      }

      if ( oTouchableData.m_Touchable != oTouchable )
      {
        continue;
      }
      // Already hit this frame by another step or collider, so no second hold is sent.
      if ( oTouchableData.m_CollidedThisFrame == true )
      {
        return;
      }

      if ( bCollided )
      {
        if ( oTouchableData.m_CollidedThisFrame == false )
        {
          oTouchableData.m_CollidedThisFrame = true;
          oTouchableData.m_HoldTime += Time.deltaTime;
          oTouchableData.m_Touchable.vOnFingerHold( poRaycastHit );
        }
      }
      else
      {
        if ( bFingerDown == false )
        {
          oTouchableData.m_Touchable.vOnFingerRelease();
        }

        Vector2 vecPixelVelocity = poFingerData.m_ScreenPosition - oTouchableData.m_EnterPosition;
        // Velocity is pixels moved since entering divided by hold time, floored at 1/60 s.
        // Entering at (100,200) and leaving at (400,200) after 0.5 s gives (600,0) px/s, or 0.3125
        // screen widths per second on a 1920-wide screen.
        vecPixelVelocity /= Mathf.Max( oTouchableData.m_HoldTime, 1/60f );

        Vector2 vecNormalizedVelocity = vecPixelVelocity;
        vecNormalizedVelocity.x /= Screen.width;
        vecNormalizedVelocity.y /= Screen.height;

        oTouchableData.m_Touchable.vOnFingerExit( vecNormalizedFingerPosition, vecNormalizedVelocity );
        oTouchableData.m_HoldTime = 0;
        // Resetting the slot frees it for the next touchable this finger reaches.
        poFingerData.m_TouchableData[ n ].vReset();
      }
      return;
    }

    // A lifted finger never starts a new contact.
    if ( bFingerDown == false )
    {
      return;
    }

    if ( nFreeTouchableSlot < 0 )
    {
      // All ten slots are in use, so this touchable gets no callbacks from this finger.
      return;
    }

    STouchableData oNewTouchableData = new STouchableData();
    poFingerData.m_TouchableData[ nFreeTouchableSlot ] = oNewTouchableData;
    oNewTouchableData.m_GameObject = oGameObject;
    oNewTouchableData.m_Transform = oTransform;
    oNewTouchableData.m_Touchable = oTouchable;
    oNewTouchableData.m_EnterPosition = poFingerData.m_ScreenPosition;
    // The entering frame's deltaTime counts toward hold time, so a contact that lasts one frame
    // still has a non-zero hold time.
    oNewTouchableData.m_HoldTime += Time.deltaTime;
    oNewTouchableData.m_CollidedThisFrame = true;
    oTouchable.vOnFingerEnter( poRaycastHit );
    // Press is sent only when the contact begins on the frame the finger goes down; sliding onto a
    // touchable gives enter alone.
    if ( poFingerData.m_PreviousFingerDown == false )
    {
      oTouchable.vOnFingerPress( poRaycastHit );
    }
  }

  /// <summary>
  /// Projects the point onto the segment and clamps the result to its ends. With A=(0,0,0),
  /// B=(10,0,0) and the point (4,3,0) the projection is 4, giving (4,0,0); the point (-2,1,0)
  /// projects to -2 and returns A.
  /// </summary>
  Vector3 vecGetClosestPointOnLineSegment( Vector3 vecLinePosA, Vector3 vecLinePosB, Vector3 vecTestPos )
  {
    // Get the vector of the line segment.

    Vector3 vecLine = vecLinePosB - vecLinePosA;

    float fLineLength = vecLine.magnitude;

    // If we have a negative vector or no vector then the line is zero length, return object pos as being nearest
    // Also avoids divide by zero errors later.

    if ( fLineLength <= 0 )
    {
      return vecLinePosA;
    }

    // Scale vector by 1/linelength, this is the same as unitising it but uses the length we already have.
    // Unitising will also work fine, just slower.

    vecLine /= fLineLength;

    // Get the dot product of the line vector and the point vector.
    // This tells you the amount of the projection of the point vector onto the line vector.

    float fProjectionDot = Vector3.Dot( vecTestPos, vecLine ) - Vector3.Dot( vecLinePosA, vecLine );

    // Check the line segment bounds.

    // If on the infinitsimal line it's beyond the first end of the segment
    // then the nearest point is that vertex.

    if ( fProjectionDot <= 0 )
    {
      return vecLinePosA;
    }

    // If on the infinitsimal line it's beyond the second end of the segment
    // then the nearest point is that vertex.

    if ( fProjectionDot >= fLineLength )
    {
      return vecLinePosB;
    }

    // The nearest point must be on the segment, so calculate it...

    return vecLinePosA + fProjectionDot * vecLine;
  }

  /// <summary>
  /// Using the segment above, the point (4,3,0) is at distance 3 from (4,0,0).
  /// </summary>
  float fGetDistanceToLineSegment( Vector3 vecLinePosA, Vector3 vecLinePosB, Vector3 vecTestPos )
  {
    Vector3 vecNearestPoint = vecGetClosestPointOnLineSegment( vecLinePosA, vecLinePosB, vecTestPos );

    return Vector3.Distance( vecTestPos, vecNearestPoint );
  }

  /// <summary>
  /// True when the other transform is the given one or lies anywhere below it; either being null
  /// gives false.
  /// </summary>
  private static bool bIsInHierarchy( Transform poParentTransform, Transform poOtherTransform )
  {
    if ( poParentTransform == null || poOtherTransform == null )
    {
      return false;
    }
    if ( poParentTransform == poOtherTransform )
    {
      return true;
    }
    // Find ourselves in the hierarchy and go upwards.
    for (;poOtherTransform != null; poOtherTransform = poOtherTransform.parent )
    { 
      // For the chain C under B under P, testing C checks C's parent B first, then B's parent P,
      // which matches.
      Transform poOtherTransformParent = poOtherTransform.parent;
      if ( poOtherTransformParent == poParentTransform )
      {
        // We found it.
        return true;
      }
    }
    return false;
  }
}
