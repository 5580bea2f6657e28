/// <summary> Enumerators for the different formats.</summary>
public enum EProfileFormat
{
  None = -1,
  /// <summary>
  /// Int is 0, so an unset format value reads as Int.
  /// </summary>
  Int,
  Float,
  Time
};
