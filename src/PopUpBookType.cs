/// <summary>
/// The kind of a pop-up book (PopUpBook.type, PopUpBookInput combinations). No code names a value
/// yet.
/// </summary>
public enum PopUpBookType
{
}
