using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Relays a click on its object's Button to one listener chosen by paramType; intValue is a value
/// the listener reads back.
/// </summary>
[Serializable]
public class UIButtonEvent : MonoBehaviour, IPointerClickHandler
{
    public int intValue;
    public ButtonParamType paramType;

    [NonSerialized] public Action<UnityEngine.UI.Button> buttonListener;
    [NonSerialized] public Action<GameObject> gameObjectListener;

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (paramType == ButtonParamType.GameObject)
        {
            if (gameObjectListener != null)
                gameObjectListener(gameObject);
        }
        else if (buttonListener != null)
            buttonListener(GetComponent<UnityEngine.UI.Button>());
    }
}
