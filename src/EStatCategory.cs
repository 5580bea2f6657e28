/// <summary> Enumerators for the different categories.</summary>
public enum EStatCategory
{
  PersonalBests,
  PowerupUse,
  Totals,
  CharmsCurses,
  Deaths,
  /// <summary>
  /// Count is 5 and must stay last to equal the category total.
  /// </summary>
  Count
};
