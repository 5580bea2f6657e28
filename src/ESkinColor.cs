/// <summary> Enumerators for indexes into the skin color pallet.</summary>
public enum ESkinColor
{
  Nil = -1,
  Normal,
  BloodRed,
  Pink,
  Grey,
  LightBlue,
  Teal,
  Green,
  LimeGreen,
  Gold,
  Orange,
  Fuschia,
  ChocolateBrown,
  Beige,
  OliveGreen,
  PaleGrey,
  DarkRed,
  DarkPurple,
  Turquoise,
  LightYellow,
  /// <summary>
  /// Black takes index 19, where the clothes palette has Purple; earlier indexes match.
  /// </summary>
  Black,
  Max,
  _Size = Max
};
