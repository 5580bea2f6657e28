/// <summary>
///   Provides the interface for visiting states defined in a state machine.
/// </summary>
public interface IStateMachineOwner
{

  //
  // Methods
  //

  /// <summary>
  ///   Visits the specified state, upon initialization.
  /// </summary>
  void vStateInit(EStateMachineState eState);

  /// <summary>
  ///   Visits the specified state, upon shutdown.
  /// </summary>
  void vStateExit(EStateMachineState eState);

} // IStateMachineOwner
