/*
 * Steps through a three-page batting or bowling tutorial, chosen by whether the human is batting
 * in the current match. Pages are CanvasGroups shown and hidden by alpha. TutorialCount tracks the
 * visible page. Enable resets it to the first page. Each continue click advances it until the last
 * page, then raises SelectContinue.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScreenTutorial : Screen
{
    public CanvasGroup[] BattingTutorials;
    public CanvasGroup[] BowlingTutorials;
    public Text TutorialTitle;
    public Text NextButtonText;
    /// <summary>
    /// Index of the visible page, from 0 to 2. Both arrays need at least three entries.
    /// </summary>
    private int TutorialCount;

    public event Action SelectContinue;
    public override void Enable()
    {
        base.Enable();
        NextButtonText.text = "NEXT";
        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        MatchData matchData = profile.GetCurrentMatchData();

        //if human players up to bat
       if(matchData.HumanBatting)
        {
            TutorialTitle.text = "BATTING TUTORIAL";
            BowlingTutorials[0].alpha = 0;
            BowlingTutorials[1].alpha = 0;
            BowlingTutorials[2].alpha = 0;
            BattingTutorials[0].alpha = 1;
            BattingTutorials[1].alpha = 0;
            BattingTutorials[2].alpha = 0;
            TutorialCount = 0;
        }
        else
        {
            TutorialTitle.text = "BOWLING TUTORIAL";
            BowlingTutorials[0].alpha = 1;
            BowlingTutorials[1].alpha = 0;
            BowlingTutorials[2].alpha = 0;
            BattingTutorials[0].alpha = 0;
            BattingTutorials[1].alpha = 0;
            BattingTutorials[2].alpha = 0;
            TutorialCount = 0;
        }
    }

    public void ButtonContinue_OnClick()
    {
        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        MatchData matchData = profile.GetCurrentMatchData();

        // Clicks at page 0 or 1 hide the current page and show the next. On page 2 the click
        // raises SelectContinue instead.
        if (TutorialCount < 2)
        {
            if (matchData.HumanBatting)
            {
                BattingTutorials[TutorialCount].alpha = 0;
                TutorialCount = TutorialCount + 1;
                BattingTutorials[TutorialCount].alpha = 1;
            }
            else
            {
                BowlingTutorials[TutorialCount].alpha = 0;
                TutorialCount = TutorialCount + 1;
                BowlingTutorials[TutorialCount].alpha = 1;
            }
            // Reaching the last page relabels the button so the following click exits.
            if (TutorialCount == 2)
                NextButtonText.text = "EXIT";
        }
        else if (TutorialCount == 2)
            SelectContinue();
    }
}
