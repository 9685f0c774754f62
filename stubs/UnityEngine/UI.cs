// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events) and TextMeshPro (TMPro): only the
// members the game, the example and the new classes call.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                call();
            }
        }

        internal UnityEvent Copy(Func<UnityAction, UnityAction> rebind)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var call in listeners)
            {
                copy.listeners.Add(rebind(call));
            }
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
    }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// A plain field in this stub, so setting it moves nothing, unlike Unity, where setting
        /// normalizedPosition scrolls the content.
        /// </summary>
        public Vector2 normalizedPosition;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }
}
