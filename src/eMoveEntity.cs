/// <summary>
/// Who is moving, since the player and enemies may step on different tiles.
/// </summary>
public enum eMoveEntity
{
    Player,
    Enemy
}
