// Stand-in for UnityEngine.UI (headless player): uGUI components as property bags; Button clicks come from the scripted input.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        // The object's RectTransform (a plain Transform is replaced by one, as UI objects always have one).
        public RectTransform rectTransform
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                if ((object)rt != null)
                    return rt;
                return gameObject.AddComponent<RectTransform>();
            }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;
        public int fontSize { get; set; } = 14;
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }

        // Plain metric: a line is fontSize + 4 high.
        public float preferredHeight
        {
            get
            {
                if (string.IsNullOrEmpty(text))
                    return 0f;
                // Only newline-separated lines count here, with no wrapping; Unity's Text measures
                // its text with the font and its layout settings.
                return text.Split('\n').Length * (fontSize + 4f);
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    /// <summary>
    /// Empty here; Unity's ColorBlock holds the colours a selectable shows in each of its states.
    /// </summary>
    public struct ColorBlock
    {
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public ColorBlock colors { get; set; }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        // Like the engine's, a selectable with no target graphic takes the graphic on its object.
        protected virtual void Awake()
        {
            if (targetGraphic == null)
                targetGraphic = (Graphic)GetComponent(typeof(Graphic));
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> m_Listeners = new List<Action>();

            public void AddListener(Action call)
            {
                if (call != null)
                    m_Listeners.Add(call);
            }

            public void Invoke()
            {
                foreach (Action a in m_Listeners.ToArray())
                    a();
            }
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The event data is not looked at here; Unity's Button answers only a left-button
            // click.
            if (IsUsable())
                onClick.Invoke();
        }

        bool IsUsable()
        {
            return enabled && interactable && gameObject.activeInHierarchy;
        }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent
        {
            readonly List<Action<string>> m_Listeners = new List<Action<string>>();

            public void AddListener(Action<string> call)
            {
                if (call != null)
                    m_Listeners.Add(call);
            }

            public void Invoke(string text)
            {
                foreach (Action<string> a in m_Listeners.ToArray())
                    a(text);
            }
        }

        bool m_Focused;

        public string text { get; set; } = string.Empty;
        public Graphic placeholder { get; set; }

        // Wired in the editor: what runs when editing ends.
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        // As a single-line field does, Return or Enter while focused ends the editing.
        void Update()
        {
            if (m_Focused && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
            {
                m_Focused = false;
                onEndEdit.Invoke(text);
            }
        }

        public bool isFocused
        {
            get { return m_Focused; }
        }

        bool m_ActivateNextUpdate;

        // As in the engine, the field takes the focus at the end of the frame, so the key that
        // opened it does not also end it.
        public void ActivateInputField()
        {
            m_ActivateNextUpdate = true;
        }

        public void DeactivateInputField()
        {
            m_ActivateNextUpdate = false;
            m_Focused = false;
        }

        void LateUpdate()
        {
            if (m_ActivateNextUpdate)
            {
                m_ActivateNextUpdate = false;
                m_Focused = true;
            }
        }

        /// <summary>
        /// Does nothing here; Unity's InputField moves the caret to the end of the text, extending
        /// the selection when shift is true.
        /// </summary>
        public void MoveTextEnd(bool shift)
        {
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
        public float scrollSensitivity { get; set; } = 1f;
    }

    public class LayoutElement : MonoBehaviour
    {
        public float minWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public class LayoutRebuilder
    {
        // There is no layout to rebuild here.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }

    public class GraphicRaycaster : MonoBehaviour
    {
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
    }
}
