/*
 * Title row placed once above the bowling rows. It has the same Text fields as a bowler row except
 * Dots, and Show and Hide set its CanvasGroup alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class RowScoreBowlingTitle : MonoBehaviour
{
    public Text Name;
    public Text Overs;
    public Text Maidens;
    public Text Runs;
    public Text Wickets;
    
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
