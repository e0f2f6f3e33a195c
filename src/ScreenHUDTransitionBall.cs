/*
 * Animation callbacks that pass transition signals to the HUD screen by setting its flags, which
 * the HUD reads elsewhere.
 */
using UnityEngine;

public class ScreenHUDTransitionBall : MonoBehaviour
{
    public void TransitionOver()
    {
        // The HUD is looked up by hashed name on each call. If that screen is not a ScreenHUD, the
        // cast yields null.
        ScreenHUD hud = ScreenManager.Instance.GetScreen("ScreenHUD".ToHash()) as ScreenHUD;
        hud.PlayingTransition = false;
    }

    public void TransitionStartFadeOut()
    {
        ScreenHUD hud = ScreenManager.Instance.GetScreen("ScreenHUD".ToHash()) as ScreenHUD;
        hud.TransitionStartFadeOut = true;
    }

    public void TransitionPause()
    {
        ScreenHUD hud = ScreenManager.Instance.GetScreen("ScreenHUD".ToHash()) as ScreenHUD;
        hud.TransitionPause = true;
    }
}
