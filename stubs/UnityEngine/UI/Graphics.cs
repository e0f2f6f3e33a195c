// Stand-in for Unity's UnityEngine.UI graphics (Unity is not here): plain state that the scripts set and read back.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of every drawn UI element.</summary>
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        public float fillAmount { get; set; } = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";

        public TextAnchor alignment { get; set; }
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, MiddleRight
    }
}
