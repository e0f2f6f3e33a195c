// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup (Unity is not here): plain state.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    /// <summary>Shows, hides and blocks a group of UI elements; the scripts set and read these values.</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }
}
