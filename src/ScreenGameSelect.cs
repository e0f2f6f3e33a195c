/*
 * Game select menu whose three buttons each raise one event (bowling, batting, codes) when a
 * listener is attached. Changing screens is left to whoever subscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenGameSelect : Screen
{
    public event System.Action SelectBowling;
    public event System.Action SelectBatting;
    public event System.Action SelectCode;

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

    public void ButtonCode_OnClick()
    {
        if(SelectCode != null)
        {
            SelectCode();
        }
    }
}
