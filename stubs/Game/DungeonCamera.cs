// Stand-in for the dungeon's camera control, which is not in this code: it only hands out its Camera.
using UnityEngine;

public class DungeonCamera : MonoBehaviour
{
    private static DungeonCamera _instance = null;

    private Camera _camera;

    public static Camera ActiveCamera
    {
        get { return _instance._camera; }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            _camera = GetComponent<Camera>();
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
