/*
 * Row view for one bowler's scorecard line, holding references to its background, seven text
 * fields and a CanvasGroup that callers use for visibility. Highlight recolours the background and
 * every text field together, white behind dark text or the reverse, and leaves the CanvasGroup
 * alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class BowlerRow : MonoBehaviour {
    public CanvasGroup CanvasGroup;
    public Image Background;
    public Text Name;
    public Text Overs;
    public Text Maidens;
    public Text Dots;
    public Text Runs;
    public Text Wickets;
    public Text RunRate;

    private static readonly Color DarkColor = new Color(28f / 255f, 28f / 255f, 28f / 255f);
    private static readonly Color LightColor = new Color(1f, 1f, 1f);

    /// <summary>
    /// All text colours are overwritten on each call, so a later change to a single field must come
    /// after this.
    /// </summary>
    public void Highlight(bool highlight) {
        if (highlight) {
            Background.color = LightColor;
            Name.color = DarkColor;
            Overs.color = DarkColor;
            Maidens.color = DarkColor;
            Dots.color = DarkColor;
            Runs.color = DarkColor;
            RunRate.color = DarkColor;
            Wickets.color = DarkColor;
        } else {
            Background.color = DarkColor;
            Name.color = LightColor;
            Overs.color = LightColor;
            Maidens.color = LightColor;
            Dots.color = LightColor;
            Runs.color = LightColor;
            RunRate.color = LightColor;
            Wickets.color = LightColor;
        }
    }
}
