/// <summary> Enumerators for the different motion states of LeVamp.</summary>
public enum ELeVampMotionState
{
  /// <summary>
  /// None is 0, so an unset motion state reads as no motion.
  /// </summary>
  None,
  Idle,
  Walk,
  Glide,
  Trip
};
