/// <summary>
/// Rewired action ids (see RewiredConsts.Action), for calls that take the id as an int.
/// </summary>
public enum PlayerAction
{
    Interact = 4
}
