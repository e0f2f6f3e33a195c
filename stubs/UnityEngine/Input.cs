// Stand-in for Unity's UnityEngine.Input (Unity is not here): static state that the host or a test sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, B = 98, C = 99, F = 102, G = 103, I = 105, M = 109, N = 110, P = 112, R = 114, V = 118
    }

    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> downFrames = new Dictionary<KeyCode, int>();

        /// <summary>The pointer in screen pixels; the setter is host-facing, not Unity's API.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Host-facing, not Unity's API: the key goes down (and is held) during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            downFrames[key] = Time.frameCount + 1;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return downFrames.TryGetValue(key, out int frame) && frame == Time.frameCount;
        }

        public static bool GetKey(KeyCode key)
        {
            return GetKeyDown(key);
        }
    }
}
