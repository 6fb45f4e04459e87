// Stand-in for the enemy pieces, which are not in this code: only the kind of unit is named, and the
// code names no member of it.
public class Enemy
{
    public enum eEnemyUnit
    {
    }
}
