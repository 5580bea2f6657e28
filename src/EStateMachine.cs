/// <summary> Enumerators for the different states that objects can be in.</summary>
public enum EStateMachineState
{
  /// <summary>
  /// None is 0, so an unset state value means no state.
  /// </summary>
  None = 0,
  ChooseMovement,
  Idle,
  Walk,
  Glide,
  Fly,
  Burn,
  Drown,
  HurtByLeWurst,
  HurtBySpudzy,
  AttackLeWurst,
  AttackSpudzy,
  Eat,
  Dead,
  IdleDown,
  Warn,
  Attack,
  IdleUp,
  Yank,
  Stun,
  Die,
  Disable,
  Flee,
  Flick,
  Explode,
  Done,
  Pinned,
  WaitForDie,
  Collect,
  Bump,
  Run,
  IdleBelow,
  IdleAbove,
  Hurt,
  Success,
  Fail,
  HitOne,
  HitTwo,
  TripLeVamp,
  Hypnosis,
  Trip,
  Land,
  Magnet,
  Swing,
  Teeter
};

/// <summary> State machine phases.</summary>
internal enum EStateMachinePhase
{
  Init,
  Update,
  Exit
}; // EStateMachinePhase

/// <summary> State machine events.</summary>
public enum EStateMachineEvent
{
  /// <summary>
  /// Events number separately from states: Done is event 0 but state 25, so casting between the two
  /// enums mismatches.
  /// </summary>
  Done,
  Idle,
  Walk,
  Glide,
  Fly,
  Burn,
  Drown,
  HurtByLeWurst,
  HurtBySpudzy,
  AttackLeWurst,
  AttackSpudzy,
  Die,
  Eat,
  Warn,
  Attack,
  Yank,
  Flee,
  Flick,
  Pinned,
  WaitForDie,
  Collect,
  Bump,
  Hurt,
  Success,
  Fail,
  HitOne,
  HitTwo,
  TripLeVamp,
  Hypnosis,
  Trip,
  Magnet,
  Swing,
  Teeter
}; // EStateMachineEvent
