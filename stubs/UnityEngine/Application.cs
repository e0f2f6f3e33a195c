// Stand-in for Unity's UnityEngine.Application (Unity is not here): the save folder the host sets; OpenURL prints.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; internal set; }
        public static int targetFrameRate { get; set; } = -1;
        public static bool isQuitting { get; internal set; }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            isQuitting = true;
            Console.WriteLine("Application.Quit");
        }
    }
}
