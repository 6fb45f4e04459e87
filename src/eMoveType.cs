/// <summary>
/// The ways a piece can move; each has its own neighbour list in a Node.
/// </summary>
public enum eMoveType
{
    Pawn,
    Rook,
    Knight,
    King
}
