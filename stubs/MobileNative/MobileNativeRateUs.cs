// Stand-in for the Mobile Native plug-in's rate prompt (no phone dialog here): prints it and closes it.
using System;

/// <summary>
/// The native "rate this app" prompt.
/// </summary>
public class MobileNativeRateUs
{
    private string title;
    private string message;
    private string appleId;
    private string androidAppUrl;

    /// <summary>
    /// Raised with the player's choice when the prompt closes.
    /// </summary>
    public event Action<MNDialogResult> OnComplete;

    public MobileNativeRateUs(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void SetAppleId(string appleId)
    {
        this.appleId = appleId;
    }

    public void SetAndroidAppUrl(string androidAppUrl)
    {
        this.androidAppUrl = androidAppUrl;
    }

    /// <summary>
    /// Prints the prompt and completes with REMIND, as a player who closes it.
    /// </summary>
    public void Start()
    {
        Console.WriteLine("Rate prompt: " + title + " / " + message + " (" + appleId + ", " + androidAppUrl + ") -> REMIND");
        if (OnComplete != null)
        {
            OnComplete(MNDialogResult.REMIND);
        }
    }
}
