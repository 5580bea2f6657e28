using UnityEngine;

/// <summary>
///   Provides the interface used to report touches.
///   One of each message will be sent where appropriate for a single touch.
/// </summary>
public interface ITouchable
{
  //
  // Methods
  //
  
  /// <summary>
  ///   Called when the finger enters a collider.
  /// </summary>
  void vOnFingerEnter( RaycastHit oRaycastHit );
  
  /// <summary>
  ///   Called when a finger presses down on a collider.
  /// </summary>
  void vOnFingerPress( RaycastHit oRaycastHit );
  
  /// <summary>
  ///   Called when a finger hold down on a collider.
  /// </summary>
  void vOnFingerHold( RaycastHit oRaycastHit );
  
  /// <summary>
  ///   Called when a finger lifts from a collider.
  /// </summary>
  void vOnFingerRelease();
  
  /// <summary>
  ///   Called when the finger exits a collider.
  /// </summary>
  void vOnFingerExit( Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity );
} // ITouchable
