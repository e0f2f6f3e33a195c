/// <summary>
/// A State's Exit handler; StateMachine passes itself.
/// </summary>
public delegate void ExitState(StateMachine stateMachine);
