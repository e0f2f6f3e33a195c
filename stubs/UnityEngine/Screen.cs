// Stand-in for Unity's UnityEngine.Screen, QualitySettings and SystemInfo (Unity is not here): a fixed portrait
// phone screen and a headless device.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; } = 1080;

        public static int height { get; } = 1920;

        public static float dpi { get; } = 400f;

        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>Seven levels, since the menu scene selects level 6.</summary>
    public static class QualitySettings
    {
        private static int level;

        public static string[] names { get; } = { "Level 0", "Level 1", "Level 2", "Level 3", "Level 4", "Level 5", "Level 6" };

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = index;
        }
    }

    public enum DeviceType
    {
        Desktop
    }

    /// <summary>The machine running the stand-in, with no graphics device.</summary>
    public static class SystemInfo
    {
        public static DeviceType deviceType => DeviceType.Desktop;

        public static string graphicsDeviceName => "Null Device";

        public static string graphicsDeviceType => "Null";

        public static string graphicsDeviceVersion => "NULL 1.0";

        public static int graphicsMemorySize => 0;

        public static bool graphicsMultiThreaded => false;

        public static int maxTextureSize => 8192;

        public static int processorCount => Environment.ProcessorCount;

        public static int processorFrequency => 0;

        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
    }
}
