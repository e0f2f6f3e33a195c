/*
 * Scorecard row for a dismissed batter, with dismissal and bowler fields. Awake caches the sibling
 * CanvasGroup, which Show and Hide need to be present.
 */
using UnityEngine;
using UnityEngine.UI;

public class RowScoreBattingOut : MonoBehaviour
{
    public Text Name;
    public Text OutCause;
    public Text Bowler;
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
