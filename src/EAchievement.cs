/// <summary> Enumerators for the achievements.</summary>
public enum EAchievement
{
  /// <summary>
  /// Values are implicit and sequential, so SidePork is 0 and Vamp4Life is 19; inserting or
  /// reordering members renumbers every later one.
  /// </summary>
  SidePork,
  ImNotWalkingOnSunshine,
  FlockBlockNFeral,
  LeisurelyStroll,
  LumberJaques,
  UnderYourThumb,
  LetsBeFranc,
  ButCanYouMakeHimDrink,
  MixedGreens,
  BobbingForGarlic,
  SecondWind,
  FranclyMyDear,
  PumpkinPiledriver,
  ThisSpudzForYou,
  WhippingBoy,
  FathersFootsteps,
  WhenPigsFly,
  InTheGroove,
  TreatYoSelf,
  Vamp4Life
}; // EAchievement
