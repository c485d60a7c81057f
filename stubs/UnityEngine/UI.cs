// Stand-in for the Unity engine's UI, event system and TextMeshPro (not the engine): buttons, texts and images.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call)
            {
                listeners.Add(call);
            }

            /// <summary>
            /// A click: calls the listeners in the order they were added.
            /// </summary>
            public void Invoke()
            {
                foreach (Action listener in listeners.ToArray())
                {
                    listener();
                }
            }
        }
    }

    public class Text : Component
    {
        public string text { get; set; }
    }

    public class Image : Component
    {
        public Sprite sprite { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace TMPro
{
    public class TextMeshPro : Component
    {
        public string text { get; set; }
    }
}
