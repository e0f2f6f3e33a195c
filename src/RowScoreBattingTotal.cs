/*
 * Totals row under the batting card, showing extras, overs and the overall score. Its visibility
 * is switched by the CanvasGroup alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class RowScoreBattingTotal : MonoBehaviour
{
    public Text ExtrasAmount;
    public Text OversAmount;
    public Text Score;
    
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
