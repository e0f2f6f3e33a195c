/*
 * Coin-toss screen driven by a small state machine that Update advances every frame. A heads or
 * tails click moves it into a flipping animation that alternates the coin text with shrinking
 * delays. The animation then picks a random face and enters a win or loss state, which after 0.75
 * seconds leads to the bat-or-bowl choice. In that final state the bat and bowl buttons raise
 * their events whichever side won the toss.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenCoinToss : Screen
{
    public event System.Action SelectBowling;
    public event System.Action SelectBatting;
    public CanvasGroup ButtonGroupCoin;
    public CanvasGroup ButtonGroupBatBowl;
    public Text Coin;
    public Text Winner;
    public Button Tails;
    public Button Heads;
    public Button Bat;
    public Button Bowl;

    StateMachine stateMachine;
    State stateSelectHeadsOrTails;
    State stateFlipping;
    State stateHumanWon;
    State stateAIWon;
    State stateSelectBatOrBowl;
    CoinSelection coinSelection;

    // StateFlipping
    float timer;
    float waitTime;
    int counter;
    bool heads;

    void Awake()
    {
        Coin.enabled = false;
        Winner.enabled = false;

        // Each state bundles enter, update and exit handlers from this class.
        stateSelectHeadsOrTails = new State(new EnterState(StateSelectHeadsOrTails_Enter),
                                            new UpdateState(StateSelectHeadsOrTails_Update),
                                            new ExitState(StateSelectHeadsOrTails_Exit));

        stateFlipping = new State(new EnterState(StateFlipping_Enter),
                                  new UpdateState(StateFlipping_Update),
                                  new ExitState(StateFlipping_Exit));

        stateHumanWon = new State(new EnterState(StateHumanWon_Enter),
                                  new UpdateState(StateHumanWon_Update),
                                  new ExitState(StateHumanWon_Exit));

        stateAIWon = new State(new EnterState(StateAIWon_Enter),
                               new UpdateState(StateAIWon_Update),
                               new ExitState(StateAIWon_Exit));

        stateSelectBatOrBowl = new State(new EnterState(StateSelectBatOrBowl_Enter),
                                         new UpdateState(StateSelectBatOrBowl_Update),
                                         new ExitState(StateSelectBatOrBowl_Exit));

        // The machine starts by waiting for the player's heads or tails call.
        stateMachine = new StateMachine(stateSelectHeadsOrTails);
    }

	public void Update ()
    {
        stateMachine.Update();
	}

    public void ButtonHeads_OnClick()
    {
        // The click only records the call. The next Update in the select state sees it and starts
        // flipping.
        coinSelection = CoinSelection.Heads;
    }

    public void ButtonTails_OnClick()
    {
        coinSelection = CoinSelection.Tails;
    }

    public void ButtonBowling_OnClick()
    {
        if (SelectBowling != null)
        {
            SelectBowling();
        }
    }

    public void ButtonBatting_OnClick()
    {
        if (SelectBatting != null)
        {
            SelectBatting();
        }
    }

    public override void Enable()
    {
        base.Enable();
    }

    void StateSelectHeadsOrTails_Enter(StateMachine stateMachine)
    {
        // Reset on entry, so a call left over from an earlier toss is discarded.
        coinSelection = CoinSelection.None;

        Coin.enabled = false;
        Winner.enabled = false;

        Screen.EnableGroup(ButtonGroupCoin);
        Screen.DisableGroup(ButtonGroupBatBowl);
    }

    void StateSelectHeadsOrTails_Update(StateMachine stateMachine)
    {
        if (coinSelection != CoinSelection.None)
        {
            stateMachine.ChangeState(stateFlipping, true);
        }
    }

    void StateSelectHeadsOrTails_Exit(StateMachine stateMachine)
    {

    }

    void StateFlipping_Enter(StateMachine stateMachine)
    {
        // Flipping starts at a 0.2 s delay, and each change multiplies the delay by 0.9 so the
        // coin speeds up: 0.2, 0.18, 0.162 and so on.
        waitTime = 0.2f;
        timer = 0.0f;
        counter = 0;
        heads = true;

        Coin.text = "Heads";
        Coin.enabled = true;
        Screen.DisableGroup(ButtonGroupCoin);
    }

    void StateFlipping_Update(StateMachine stateMachine)
    {
        timer += Time.deltaTime;
        if(timer >= waitTime)
        {
            waitTime *= 0.9f;
            timer = 0.0f;
            ++counter;

            // The 21st timeout ends the flip, after about 1.78 s in total. The faces shown before
            // it are a fixed alternating sequence, and only the last face is random.
            if (counter > 20)
            {
                // The final face is random, and the player wins when it matches the call.
                heads = Random.Range(0, 2) == 0;
                if(heads)
                {
                    Coin.text = "Heads";
                }
                else
                {
                    Coin.text = "Tails";
                }
                // For a Tails call the left side is false, so the result is a win only when heads
                // came out false.
                stateMachine.ChangeState((coinSelection == CoinSelection.Heads) == heads ? stateHumanWon : stateAIWon, true);
            }
            else
            {
                // Shows the current face and then flips it for the next step. Counter 1 therefore
                // repeats the Heads set on entry, counter 2 shows Tails, and so on.
                if (heads)
                {
                    Coin.text = "Heads";
                }
                else
                {
                    Coin.text = "Tails";
                }
                heads = !heads;
            }
        }
    }

    void StateFlipping_Exit(StateMachine stateMachine)
    {
    }

    void StateHumanWon_Enter(StateMachine stateMachine)
    {
        Winner.text = "You won";
        Winner.enabled = true;
        timer = 0.0f;
    }

    /// <summary>
    /// Both result states hold the message for 0.75 s on the shared timer before moving to the
    /// bat-or-bowl buttons. Their exits hide the coin and the message.
    /// </summary>
    void StateHumanWon_Update(StateMachine stateMachine)
    {
        timer += Time.deltaTime;
        if(timer >= 0.75f)
        {
            stateMachine.ChangeState(stateSelectBatOrBowl, true);
        }
    }

    void StateHumanWon_Exit(StateMachine stateMachine)
    {
        Coin.enabled = false;
        Winner.enabled = false;
    }

    void StateSelectBatOrBowl_Enter(StateMachine stateMachine)
    {
        Screen.EnableGroup(ButtonGroupBatBowl);
    }

    /// <summary>
    /// Nothing advances the machine from here. The screen waits for a Bat or Bowl click to raise an
    /// event.
    /// </summary>
    void StateSelectBatOrBowl_Update(StateMachine stateMachine)
    {

    }

    void StateSelectBatOrBowl_Exit(StateMachine stateMachine)
    {

    }

    void StateAIWon_Enter(StateMachine stateMachine)
    {
        Winner.text = "AI won";
        Winner.enabled = true;
        timer = 0.0f;
    }

    void StateAIWon_Update(StateMachine stateMachine)
    {
        timer += Time.deltaTime;
        if (timer >= 0.75f)
        {
            stateMachine.ChangeState(stateSelectBatOrBowl, true);
        }
    }

    void StateAIWon_Exit(StateMachine stateMachine)
    {
        Coin.enabled = false;
        Winner.enabled = false;
    }

    enum CoinSelection
    {
        None,
        Heads,
        Tails
    }
}
