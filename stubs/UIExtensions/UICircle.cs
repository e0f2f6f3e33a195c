// Stand-in for Unity UI Extensions' UICircle (not here): a UI graphic with no members of its own that the scripts call.
namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// A UI graphic drawing a circle.
    /// </summary>
    public class UICircle : MaskableGraphic
    {
    }
}
