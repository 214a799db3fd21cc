/// <summary>
/// The shape of a path an emblem piece is dragged along.
/// </summary>
public enum DraggableEmblemPathShape
{
    Line,
    Circle
}
