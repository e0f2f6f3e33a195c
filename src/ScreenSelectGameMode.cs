/*
 * Turns each game-mode button click into its own event: quick match, tournament, the continue
 * variants of both, code, back, batting and bowling. Each handler raises its event only when
 * something has subscribed, so a click with no listener is dropped. The screen holds no state and
 * leaves every decision to the subscribers.
 */
using System;
using UnityEngine.UI;

public class ScreenSelectGameMode : Screen
{
    public event Action SelectQuickMatch;
    public event Action SelectTournament;
    public event Action SelectQuickMatchContinue;
    public event Action SelectTournamentContinue;
    public event Action SelectCode;
    public event Action SelectBack;
    public event Action SelectBatting;
    public event Action SelectBowling;

    /// <summary>
    /// The null check keeps an event with no subscribers from throwing a NullReferenceException.
    /// </summary>
    public void ButtonQuickMatchContinue_OnClick()
    {
        if (SelectQuickMatchContinue != null)
        {
            SelectQuickMatchContinue();
        }
    }

    public void ButtonTournamentContinue_OnClick()
    {
        if (SelectTournamentContinue != null)
        {
            SelectTournamentContinue();
        }
    }

    public void ButtonQuickMatch_OnClick()
    {
        if (SelectQuickMatch != null)
        {
            SelectQuickMatch();
        }
    }

    public void ButtonTournament_OnClick()
    {
        if (SelectTournament != null)
        {
            SelectTournament();
        }
    }
    public void ButtonCode_OnClick()
    {
        if (SelectCode != null)
        {
            SelectCode();
        }
    }
    public void ButtonBack_OnClick()
    {
        if (SelectBack != null)
        {
            SelectBack();
        }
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
}
