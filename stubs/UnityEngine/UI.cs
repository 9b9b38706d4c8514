// Stand-in of the Unity engine (the engine can't be had here): the UI parts that src/ uses.
using System;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private Action listeners;

            public void AddListener(Action call)
            {
                listeners += call;
            }

            public void Invoke()
            {
                listeners?.Invoke();
            }
        }
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1.0f;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }
}
