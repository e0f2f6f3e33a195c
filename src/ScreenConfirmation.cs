/*
 * Two-button confirmation dialog. Initialise sets the message and the first two button labels and
 * stores a callback, which Button_Click calls with the clicked button's id. A click before
 * Initialise does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenConfirmation : Screen
{
    public Text MessageText;
    public Text[] ButtonText;

    System.Action<int> selectedCallback;

    public void Initialise(string messageText, string[] buttonText, System.Action<int> selectedCallback)
    {
        MessageText.text = messageText;
        ButtonText[0].text = buttonText[0];
        ButtonText[1].text = buttonText[1];

        this.selectedCallback = selectedCallback;
    }

    public void Button_Click(int buttonId)
    {
        if (selectedCallback != null)
        {
            selectedCallback(buttonId);
        }
    }
}
