/// <summary>
/// A State bundles optional enter, update and exit callbacks, each given the machine that runs
/// them. ChangeState exits the old state before entering the new one, and Update forwards only to
/// the current state.
/// </summary>
public class State
{
	public State(EnterState enter, UpdateState update, ExitState exit)
	{
		Enter = enter;
		Update = update;
		Exit = exit;
	}

	public EnterState Enter { get; private set; }
	public UpdateState Update { get; private set; }
	public ExitState Exit { get; private set; }
}

public class StateMachine
{
	public StateMachine()
	{
	}

	public StateMachine(State initialState)
	{
		ChangeState(initialState);
	}

	public State CurrentState { get; private set; }

	public void Update()
	{
		if (CurrentState != null && CurrentState.Update != null)
		{
			CurrentState.Update(this);
		}
	}

	public void ChangeState(State state, bool transitionToSelf = true)
	{
		// By default, changing to the current state runs its Exit and then Enter again; passing
		// false for transitionToSelf makes the call do nothing.
		if (CurrentState == state && !transitionToSelf)
		{
			return;
		}

		if (CurrentState != null && CurrentState.Exit != null)
		{
			CurrentState.Exit(this);
		}

		// A null state is allowed; Update then does nothing until another state is set.
		CurrentState = state;

		if (CurrentState != null && CurrentState.Enter != null)
		{
			CurrentState.Enter(this);
		}
	}
}
