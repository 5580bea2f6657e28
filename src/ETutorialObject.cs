/// <summary>
/// Identifies tutorial subjects; None is -1, so BloodPig starts at 0 and Count equals the 17 real
/// entries.
/// </summary>
public enum ETutorialObject
{
  None = -1,
  BloodPig,
  Clovis,
  LeWurst,
  LightShaft,
  PumpkinHazard,
  Spudzy,
  TreeBridge,
  Bat,
  CoinMultiplier,
  Hypnosis,
  Jitterbean,
  Sunblock,
  GarlicPig,
  Coin,
  SpudzySuper,
  LeWurstSuper,
  Store,
  Count
}
