/// <summary>
/// The kind of a train set piece: track pieces, then stations (Paris, Mexico and London in the
/// order the engine must visit them), then the end stations.
/// </summary>
public enum TrainPieceType
{
    Start,
    Right,
    Station,
    Paris,
    Mexico,
    London,
    EndStation,
    SecretEndStation
}
