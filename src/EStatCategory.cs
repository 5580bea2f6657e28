/// <summary> Enumerators for the different categories.</summary>
public enum EStatCategory
{
  None = -1,
  PersonalBests,
  PowerupUse,
  Totals,
  CharmsCurses,
  Deaths,
  /// <summary>
  /// Count is 5 and must stay last to equal the category total.
  /// </summary>
  Count,
  Num = Count
};
