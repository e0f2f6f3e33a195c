// Stand-in for Unity's UnityEngine.Input (Unity is not here): no pointer; a key is down only in the frame after the
// host presses it (EngineHost.PressKey).

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, B = 98, C = 99, F = 102, G = 103, I = 105, M = 109, N = 110, P = 112, R = 114, V = 118
    }

    public static class Input
    {
        /// <summary>The key the host pressed, held down for one frame.</summary>
        internal static KeyCode? held;

        /// <summary>No pointer here: the host passes taps to the screens' handlers.</summary>
        public static Vector3 mousePosition { get; }

        public static bool GetKeyDown(KeyCode key)
        {
            return held == key;
        }

        public static bool GetKey(KeyCode key)
        {
            return held == key;
        }
    }
}
