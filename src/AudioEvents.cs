/*
 * Plays the front-end touch and release sounds on the "SFX" channel through AudioManager.Instance;
 * the instance methods wrap the static ones so they can be wired up as component callbacks.
 */
using UnityEngine;

public class AudioEvents : MonoBehaviour
{
    public static void ButtonPress()
    {
        var audioManager = AudioManager.Instance;
        audioManager.PlaySound("sfx_frontend_touch_01", "SFX");
    }

    public static void ButtonRelease()
    {
        var audioManager = AudioManager.Instance;
        audioManager.PlaySound("sfx_frontend_touchrelease_01", "SFX");
    }

    public void ButtonPressEvent()
    {
        AudioEvents.ButtonPress();
    }

    public void ButtonReleaseEvent()
    {
        AudioEvents.ButtonRelease();
    }
}
