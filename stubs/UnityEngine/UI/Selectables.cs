// Stand-in for Unity's UnityEngine.UI controls (Unity is not here): plain state; Button.onClick holds working listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        /// <summary>Raised when the button is tapped; the host invokes it for a tap.</summary>
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class ToggleGroup : UIBehaviour
    {
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";

        public TouchScreenKeyboardType keyboardType { get; set; }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
        }

        /// <summary>A public field, so a placeholder Dropdown gets its options (see Placeholders).</summary>
        public List<OptionData> options = new List<OptionData>();

        public int value { get; set; }

        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();
    }
}

namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default, NumberPad
    }
}
