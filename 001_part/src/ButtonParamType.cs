/// <summary>
/// What a UIButtonEvent hands its listener on a click: the Button itself or its GameObject.
/// </summary>
public enum ButtonParamType
{
    Button,
    GameObject
}
