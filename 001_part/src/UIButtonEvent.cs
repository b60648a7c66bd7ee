using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Relays its Button's clicks to one listener chosen by paramType; intValue is a value the
/// listener reads back.
/// </summary>
[Serializable]
public class UIButtonEvent : MonoBehaviour
{
    public int intValue;
    public ButtonParamType paramType;

    [NonSerialized] public Action<UnityEngine.UI.Button> buttonListener;
    [NonSerialized] public Action<GameObject> gameObjectListener;

    UnityEngine.UI.Button button;

    public virtual void Awake()
    {
        button = GetComponent<UnityEngine.UI.Button>();
        if (button)
            button.onClick.AddListener(OnClick);
    }

    public virtual void OnClick()
    {
        if (paramType == ButtonParamType.GameObject)
        {
            if (gameObjectListener != null)
                gameObjectListener(gameObject);
        }
        else if (buttonListener != null)
            buttonListener(button);
    }
}
