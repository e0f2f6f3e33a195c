using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the average frame rate over a time window and colours the text by how high it is.
/// </summary>
public class FPSCounter : MonoBehaviour
{

    /// <summary>
    /// Length of the averaging window in seconds. A 0.5 window at a steady 60 FPS averages about 30
    /// samples.
    /// </summary>
    public float updateInterval = 0.5f;
    private float accum = 0;
    private int frames = 0;
    private float timeleft;

    public Text Label;

    /// <summary>
    /// Any Label assigned in the inspector is replaced here by the Text on this same object, and it
    /// becomes null if there is none.
    /// </summary>
    void Start()
    {
        timeleft = updateInterval;
        Label = GetComponent<Text>();
    }

    public void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds the instantaneous rate for this frame, scaled by timeScale, so slow motion lowers
        // the reading and a paused game, whose deltaTime is zero, adds zero.
        accum += Time.deltaTime > 0f ? Time.timeScale / Time.deltaTime : 0f;
        ++frames;

        if (timeleft <= 0.0)
        {
            // This is the mean of the per-frame rates, not frames divided by elapsed time. For
            // example, frames of 0.01 and 0.03 seconds give (100 + 33.3) / 2 = 66.7.
            float fps = accum / frames;
            string format = string.Format("{0:F2} FPS", fps);
            if (Label != null)
            {
                Label.text = format;
                // Below 10 shows red, from 10 up to 25 shows yellow, and 25 or more shows green.
                if (fps < 10f)
                {
                    Label.color = Color.red;
                }
                else if (fps < 25f)
                {
                    Label.color = Color.yellow;
                }
                else
                {
                    Label.color = Color.green;
                }

                // The reset only happens while a Label exists. Without one, the sums keep growing
                // and the timer stays negative.
                timeleft = updateInterval;
                accum = 0.0f;
                frames = 0;
            }
        }
    }
}
