/*
 * Scorecard row for a batter at the crease. The batting screen writes its text fields, and Show
 * and Hide change visibility only through the CanvasGroup alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class RowScoreBattingCurrent : MonoBehaviour
{
    public Text Name;
    public Text NotOut;
    public Text Score;
    public Text Balls;
    public Text Fours;
    public Text Sixes;

    CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup> ();
    }

    public void Show()
    {
        canvasGroup.alpha = 1.0f;
    }

    public void Hide()
    {
        canvasGroup.alpha = 0.0f;
    }
}
