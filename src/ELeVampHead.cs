/// <summary> Enumerators for head and facial textures.</summary>
public enum ELeVampHead
{
  /// <summary>
  /// Normal is 0, so an unset head value selects the normal face.
  /// </summary>
  Normal,
  Bite,
  Gape,
  Grind,
  GRR,
  GRRBrow,
  HalfSmile,
  Joy,
  Laugh,
  LongFace,
  Jitterbean,
  O
};
