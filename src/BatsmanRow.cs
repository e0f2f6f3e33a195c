/*
 * Row view for one batsman's scorecard line, holding references to its background and six text
 * fields. Highlight swaps the whole palette at once: a highlighted row gets a white background
 * with near-black text, and any other row gets the reverse.
 */
using UnityEngine;
using UnityEngine.UI;

public class BatsmanRow : MonoBehaviour {
    public Image Background;
	public Text Name;
    public Text Bowled;
    public Text Score;
    public Text BallsFaced;
    public Text Fours;
    public Text Sixes;

    private static readonly Color DarkColor = new Color(28f / 255f, 28f / 255f, 28f / 255f);
    private static readonly Color LightColor = new Color(1f, 1f, 1f);

    /// <summary>
    /// Every call overwrites all six text colours, so a caller that wants a special colour on one
    /// field must set it after calling this.
    /// </summary>
    public void Highlight(bool highlight) {
        if (highlight) {
            Background.color = LightColor;
            Name.color = DarkColor;
            Bowled.color = DarkColor;
            Score.color = DarkColor;
            BallsFaced.color = DarkColor;
            Fours.color = DarkColor;
            Sixes.color = DarkColor;
        } else {
            Background.color = DarkColor;
            Name.color = LightColor;
            Bowled.color = LightColor;
            Score.color = LightColor;
            BallsFaced.color = LightColor;
            Fours.color = LightColor;
            Sixes.color = LightColor;
        }
    }
}
