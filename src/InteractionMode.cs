/// <summary>
/// How a tape scene takes the player's answer: on its own, typed, clicked, or by getting up and
/// showing a prop.
/// </summary>
public enum InteractionMode
{
    Auto,
    Type,
    Click,
    GetUp
}
