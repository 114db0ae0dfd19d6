// Stand-in for the Unity engine: UI events, buttons, navigation, images and TextMesh Pro text.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A list of listeners that Invoke calls in order.</summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> _Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _Listeners.Add(call);
        public void RemoveListener(UnityAction call) => _Listeners.Remove(call);
        public void RemoveAllListeners() => _Listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in _Listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The data passed with a UI event such as OnSelect.</summary>
    public class BaseEventData { }

    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    /// <summary>How keyboard or pad input moves between selectables.</summary>
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
    }

    /// <summary>A UI element that can be selected.</summary>
    public class Selectable : UIBehaviour
    {
        public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };
        public bool interactable = true;

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void Select() => OnSelect(null);
    }

    /// <summary>A clickable button; host/ presses it with onClick.Invoke().</summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        // Runtime listeners are not copied by Instantiate, as in Unity, so each copy gets its own event.
        [NonSerialized] private ButtonClickedEvent _OnClick;

        public ButtonClickedEvent onClick { get => _OnClick ??= new ButtonClickedEvent(); set => _OnClick = value; }
    }

    /// <summary>A UI element drawn with a colour.</summary>
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    /// <summary>Shows a texture, sampled through uvRect.</summary>
    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    /// <summary>Shows a sprite.</summary>
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    /// <summary>A text element.</summary>
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text = "";

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
