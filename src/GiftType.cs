/// <summary>
/// Gift kinds with explicit values, so None stays 0 and each number survives reordering.
/// </summary>
public enum GiftType
{
  None            = 0,

  Life            = 1,
  LeFranc         = 2,
  PowerUp         = 3
}
