/// <summary> Enumerators for indexes into the clothes color pallet.</summary>
public enum EClothesColor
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
  Purple,
  /// <summary>
  /// Max is 20, the palette size, because Normal starts at 0 and Nil lies outside.
  /// </summary>
  Max,
  _Size = Max
};
