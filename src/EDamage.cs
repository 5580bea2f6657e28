/// <summary> Enumerators for the different kinds of damage that can be dealt.</summary>
public enum EDamage
{
  /// <summary>
  /// Default is 0, so an unset EDamage value reads as Default.
  /// </summary>
  Default,
  Burn,
  GarlicPig,
  Water,
  Trip
};
