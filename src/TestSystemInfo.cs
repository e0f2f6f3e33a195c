/*
 * Prints device and graphics information to a Text and lets buttons step Unity's quality level.
 * Start reads the current level. QualityClicked changes and clamps it, then refreshes the display.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestSystemInfo : MonoBehaviour
{

    public Text output;

    public Button ButtonQup;
    public Button ButtonQdown;

    /// <summary>
    /// Index into QualitySettings.names, kept within its bounds by QualityClicked.
    /// </summary>
    int qualitySetting;

    // Use this for initialization
    void Start()
    {
        qualitySetting = QualitySettings.GetQualityLevel();
        DisplayInfo();
    }

    void DisplayInfo()
    {
        // Each entry starts with "\r\n", so the output begins with an empty line.
        string str = string.Empty;

        str += "\r\nSystemInfo.deviceType = " + SystemInfo.deviceType;
        str += "\r\nSystemInfo.graphicsDeviceName = " + SystemInfo.graphicsDeviceName;
        str += "\r\nSystemInfo.graphicsDeviceType = " + SystemInfo.graphicsDeviceType;
        str += "\r\nSystemInfo.graphicsDeviceVersion = " + SystemInfo.graphicsDeviceVersion;
        str += "\r\nSystemInfo.graphicsMemorySize = " + SystemInfo.graphicsMemorySize;
        str += "\r\nSystemInfo.graphicsMultiThreaded = " + SystemInfo.graphicsMultiThreaded; //  Is graphics device multi-threaded.
        str += "\r\nSystemInfo.maxTextureSize = " + SystemInfo.maxTextureSize;
        str += "\r\nSystemInfo.processorCount = " + SystemInfo.processorCount;
        str += "\r\nSystemInfo.processorFrequency = " + SystemInfo.processorFrequency; //  Processor frequency in MHz.
        str += "\r\nSystemInfo.systemMemorySize = " + SystemInfo.systemMemorySize;

        str += "\r\nQualitySettings = " + qualitySetting + " " + QualitySettings.names[qualitySetting];

        output.text = str;

        QualitySettings.names[qualitySetting].ToString();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void QualityClicked(int delta)
    {
        qualitySetting += delta;
        // The level is clamped to the names list: at level 0, a delta of -1 gives -1, which
        // becomes 0.
        qualitySetting = Mathf.Clamp(qualitySetting, 0, QualitySettings.names.Length - 1);
        // Passing true also applies the level's expensive changes, such as anti-aliasing.
        QualitySettings.SetQualityLevel(qualitySetting, true);

        DisplayInfo();
    }
}
