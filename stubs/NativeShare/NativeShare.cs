// Stand-in for the NativeShare plug-in (the phone's share sheet is not here): prints what would be shared.
using System;
using UnityEngine;

/// <summary>
/// Component on the share screens; shares a screenshot with a text.
/// </summary>
public class NativeShare : MonoBehaviour
{
    /// <summary>
    /// Prints the text that would be shared with the screenshot, then calls the callback as the
    /// share sheet does when it closes.
    /// </summary>
    public void ShareScreenshotWithText(string text, Action callback)
    {
        Console.WriteLine("Share screenshot with text: " + text);
        if (callback != null)
        {
            callback();
        }
    }
}
