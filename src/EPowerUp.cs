/// <summary> Enumerators for the different powerups that are available.</summary>
public enum EPowerUp
{
  None = -1,
  Bat,
  Sunblock,
  Jitterbean,
  CoinMultiplier,
  Hypnosis,
  /// <summary>
  /// Count is 5, and None at -1 is not included in it.
  /// </summary>
  Count
};
