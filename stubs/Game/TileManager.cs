// Stand-in for the board's tiles, which are not in this code: tiles stand one unit apart on x and y.
using UnityEngine;

public class TileManager : MonoBehaviour
{
    public Vector3 GetTileTransformPosition(int inX, int inY)
    {
        return new Vector3(inX, inY, 0f);
    }
}
