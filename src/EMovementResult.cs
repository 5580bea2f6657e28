/// <summary> Enumerators for the different movement results that can be reported.</summary>
internal enum EMovementResult
{
  /// <summary>
  /// Both bits can be set together, so Ground | Wall gives 3.
  /// </summary>
  Ground    = 1 << 0,
  Wall      = 1 << 1
};
