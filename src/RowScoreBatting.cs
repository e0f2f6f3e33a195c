/*
 * Scorecard row for a batter who has not yet batted, shown or hidden by its CanvasGroup alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class RowScoreBatting : MonoBehaviour
{
    public Text Name;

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
