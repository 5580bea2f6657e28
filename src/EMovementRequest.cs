/// <summary> Enumerators for the different movement directives that can be requested.</summary>
internal enum EMovementRequest
{
  /// <summary>
  /// Each member is a separate bit, so requests combine with bitwise OR.
  /// </summary>
  DetectGround        = 1 << 0,
  StickToGround       = 1 << 1,
  DetectWall          = 1 << 2,
  AllowDownwardIfNoGround = 1 << 3
};
