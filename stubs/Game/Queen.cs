// Stand-in for the queen's 3D model, which the soul camera films; nothing is called on it.
using UnityEngine;

public class Queen : MonoBehaviour
{
}
