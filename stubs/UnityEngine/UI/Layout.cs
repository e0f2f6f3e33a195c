// Stand-in for Unity's UnityEngine.UI scroll and layout components (Unity is not here): plain state, no layout is done.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        /// <summary>A public field, so a placeholder ScrollRect gets a content child (see Placeholders).</summary>
        public RectTransform content;

        public float verticalNormalizedPosition { get; set; }
    }

    public class VerticalLayoutGroup : UIBehaviour
    {
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }
}
