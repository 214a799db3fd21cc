/// <summary>
/// One value per library puzzle (Puzzle.Id, Printer clues, furniture setup).
/// </summary>
public enum PuzzleId
{
    Database,
    PiggyBank,
    TrainSet,
    ActivityBlock,
    PopUpBook,
    TreasureHunt,
    Frog,
    Microfiche
}
