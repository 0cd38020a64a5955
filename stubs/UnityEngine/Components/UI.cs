// Stand-in for Unity's UI (UnityEngine.UI Button/Selectable, Graphic, Text, Image; UnityEngine.Canvas;
// UnityEngine.Events UnityEvent/UnityAction) (engine not available here): data holders that keep what is set,
// and buttons whose onClick runs its listeners when clicked (UnityHost.Engine.Click).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>Runs the listeners added so far, in order (changes made while running apply next time).</summary>
        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public bool raycastTarget = true;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string _text = "";
        public Font font;
        public int fontSize = 14;

        public virtual string text
        {
            get => _text;
            set => _text = value ?? "";
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] float _fillAmount = 1f;
        public Sprite sprite;

        /// <summary>Kept between 0 and 1, as Unity does.</summary>
        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Math.Max(0f, Math.Min(1f, value));
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        public virtual bool IsInteractable() => interactable;

        /// <summary>Makes this the current event system's selected object.</summary>
        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => _onClick;
            set => _onClick = value;
        }
    }
}
