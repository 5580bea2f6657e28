/// <summary> Enumerators for the charms and curses.</summary>
public enum ECharmCurse
{
  Nil = -1,
  ArmoredHeart,
  Rejuvenation,
  LivreFree,
  Truffle,
  MaxCharm,
  /// <summary>
  /// HolyWater shares MaxCharm's value of 4; TinyBladder is then 5, and Count is 7.
  /// </summary>
  HolyWater = MaxCharm,
  TinyBladder,
  BaconExplosion,
  Count,
  BabyMonsters = MaxCharm,
  /// <summary>
  /// The "Life" gift grants a Rejuvenation potion, the item that buys another life in RejuvDialog.
  /// </summary>
  PowerUpDoubler = Rejuvenation
};
