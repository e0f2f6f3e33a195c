/// <summary>
/// A State's Enter handler; StateMachine passes itself.
/// </summary>
public delegate void EnterState(StateMachine stateMachine);
