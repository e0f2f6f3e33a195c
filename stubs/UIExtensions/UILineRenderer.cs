// Stand-in for Unity UI Extensions' UILineRenderer (not here): holds its points; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// A UI graphic drawing a line through its points.
    /// </summary>
    public class UILineRenderer : MaskableGraphic
    {
        public Vector2[] Points;
    }
}
