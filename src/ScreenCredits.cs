/*
 * Credits screen. Each Enable sets the nav bar title, shows its home button and scrolls the
 * credits back to the top (normalized position 1). The back button raises SelectBack when it has a
 * listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenCredits : Screen 
{
    public ScrollRect ScrollRectCredits;

    public event System.Action SelectBack;

    public override void Enable ()
    {
        base.Enable ();

        SceneStructure sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
        sceneStructure.ScreenNavBar.Title.text = "BIG BASH 2016\nDesigned and Developed by Northwind Games";
        sceneStructure.ScreenNavBar.ShowHomeButton();

        ScrollRectCredits.verticalNormalizedPosition = 1.0f;
    }
    
    public void ButtonBack_OnClick()
    {
        if (SelectBack != null)
        {
            SelectBack();
        }
    }
}
