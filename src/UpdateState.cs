/// <summary>
/// A State's Update handler; StateMachine passes itself.
/// </summary>
public delegate void UpdateState(StateMachine stateMachine);
