using UnityEngine;
using UnityEngine.UI;

public class SceneMain : Scene
{
    public Ball Ball;
    public Batsman Batsman;

    public StateMachine GameState;
    State stateBowling;

    public SceneMain()
    {
        
    }

    protected override void Load()
    {
        // Base load runs first, before states and events are set up.
        base.Load();
        
        //--------------------------
        //  States
        //--------------------------
        stateBowling = new State(
            StateBowling_Enter, 
            StateBowling_Update, 
            StateBowling_Exit);
        
        //--------------------------    
        //  GameState (state machine)
        //--------------------------
        GameState = new StateMachine(stateBowling);

        //--------------------------
        //  Events
        //--------------------------
        Ball.TrajectoryComplete += BallComplete;
    }

    public override void SceneUpdate()
    {
        base.SceneUpdate();

        GameState.Update();
    }

    private void StateBowling_Enter(StateMachine stateMachine)
    {

    }

    private void StateBowling_Update(StateMachine stateMachine)
    {

    }

    private void StateBowling_Exit(StateMachine stateMachine)
    {

    }

    private void BallComplete()
    {
        // Re-enters bowling even when already bowling; the true flag (transitionToSelf) makes Exit
        // and Enter run again, so each finished ball starts a fresh delivery.
        GameState.ChangeState(stateBowling, true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribe so the ball no longer calls back into a destroyed scene.
        Ball.TrajectoryComplete -= BallComplete;
    }
}
