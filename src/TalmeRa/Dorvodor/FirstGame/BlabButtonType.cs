namespace TalmeRa.Dorvodor.FirstGame {
    /// <summary>
    /// A Blabbot keypad button. The digits run in keypad order, One to Nine then Zero, so each
    /// shows as its value plus 1, with 10 shown as 0.
    /// </summary>
    public enum BlabButtonType
    {
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Zero,
        Clear,
        Enter
    }
}
