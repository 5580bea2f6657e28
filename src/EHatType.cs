/// <summary> Enumerators for the different hat types.</summary>
public enum EHatType
{
  Nil = -1,
  Normal,
  Beret,
  Chef,
  TopHat,
  WitchHat,
  Aristocrat,
  Discotheque,
  Napoleon,
  Frit,
  Musketeer,
  /// <summary>
  /// Max is 10, the hat count, and Nil at -1 lies outside the range.
  /// </summary>
  Max,
  _Size = Max
};
